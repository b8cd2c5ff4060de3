using UnityEngine;

namespace UnityStandardAssets.Water
{
    // Displacing vertices in the mesh based on the water wave height map.
    // This enables for waves that can be seen from the side, whereas a
    // an unmodified water plane just translates up / down.

    [ExecuteInEditMode]
    [RequireComponent (typeof(WaterBase))]
    public class Displace : MonoBehaviour
    {
        /// <summary>
        /// This syncs the global keywords with the enabled state once at startup, even while the
        /// component is disabled.
        /// </summary>
        public void Awake()
        {
            if (enabled)
            {
                OnEnable();
            }
            else
            {
                OnDisable();
            }
        }

        public void OnEnable()
        {
            // These keywords are global, so they affect every water material, not just this
            // object. The ON and OFF pair is always set as opposites.
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        }
    }
}
