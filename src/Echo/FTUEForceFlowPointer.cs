using UnityEngine;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Tutorial arrow dialog ("FTUEForceFlowPointer"): placed at its target plus an offset, turned
	/// by the given rotation.
	/// </summary>
	public class FTUEForceFlowPointer : UIDialogBase
	{
		public class PointerParameters
		{
			public Vector3 Offset;
			public RectTransform Target;
			public Vector3 Rotation;
		}

		public void Setup(PointerParameters _parameters)
		{
			transform.position = _parameters.Target.position + _parameters.Offset;
			transform.localEulerAngles = _parameters.Rotation;
		}
	}
}
