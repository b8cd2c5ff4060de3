/*
 * Swaps the main texture of every material whose name contains "NightFreeway (Instance)" between
 * the striped and no-stripe textures. RoadBuilder triggers the swap through BroadcastMessage.
 */
using UnityEngine;

namespace Echo {
	public class RoadTextureSwaperScript : MonoBehaviour {
		public Texture m_defaultTexture;
		public Texture m_noStripeTexture;
		
		private bool m_noStripes = false;
		
		void Start () {
	
		}
		
		void Update () {
	
		}
		
		void TurnOffStripeTexture()
		{
			m_noStripes = true;
			
			MeshRenderer component = gameObject.GetComponent<MeshRenderer>();
			// The materials array is edited and then assigned back to the renderer.
			Material[] mats = component.materials;
			
			for(int i = 0; i < mats.Length; ++i)
			{
				if (mats[i].name.Contains ("NightFreeway (Instance)"))
				{
					mats[i].SetTexture("_MainTex",m_noStripeTexture);
				}
			}
			
			component.materials = mats;
		}
		
		void TurnOnStripeTexture()
		{
			MeshRenderer component = gameObject.GetComponent<MeshRenderer>();
			Material[] mats = component.materials;
			
			for(int i = 0; i < mats.Length; ++i)
			{
				if (mats[i].name.Contains ("NightFreeway (Instance)"))
				{
					mats[i].SetTexture("_MainTex",m_defaultTexture);
				}
			}
			
			component.materials = mats;
		}
	}
}
