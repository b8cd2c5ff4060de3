// Stands in for the Unity engine's LayerMask, with the project's fixed table of physics layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// Layer names come from this fixed table, not from the project's layer settings as in
		/// Unity, so any other name gives -1.
		/// </summary>
		static readonly string[] s_layerNames = BuildNames();

		static string[] BuildNames()
		{
			string[] names = new string[32];
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[8] = "Fodder"; names[9] = "Player"; names[10] = "AiCar"; names[11] = "StaticHazard"; names[12] = "FodderRamp";
			names[13] = "Pickup"; names[14] = "Road";
			return names;
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			for(int i = 0; i < 32; i++)
				if(s_layerNames[i] != null && s_layerNames[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			if(layerNames == null) return 0;
			int mask = 0;
			foreach(string name in layerNames)
			{
				int layer = NameToLayer(name);
				if(layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
