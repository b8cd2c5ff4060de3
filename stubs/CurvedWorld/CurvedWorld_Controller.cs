// Stands in for Curved World's CurvedWorld_Controller (VacuumShaders.CurvedWorld): the scene
// component that holds the world-bending amounts and hands them to the shaders as globals.
// `get` is the enabled controller of the scene (none until one is added to a GameObject).
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_Controller : MonoBehaviour
	{
		public static CurvedWorld_Controller get;

		[SerializeField] private float m_bendX;
		[SerializeField] private float m_bendY;

		/// <summary>Bend along X; also set as the global shader float "_V_CW_Bend_X".</summary>
		public float _V_CW_Bend_X
		{
			get { return m_bendX; }
			set { m_bendX = value; Shader.SetGlobalFloat("_V_CW_Bend_X", value); }
		}

		/// <summary>Bend along Y; also set as the global shader float "_V_CW_Bend_Y".</summary>
		public float _V_CW_Bend_Y
		{
			get { return m_bendY; }
			set { m_bendY = value; Shader.SetGlobalFloat("_V_CW_Bend_Y", value); }
		}

		void OnEnable()
		{
			get = this;
		}

		void OnDisable()
		{
			if(get == this) get = null;
		}
	}
}
