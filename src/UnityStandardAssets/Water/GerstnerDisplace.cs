/*
 * Reuses Displace's shader keyword switching unchanged and declares no members of its own.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [RequireComponent (typeof(WaterBase))]
    [ExecuteInEditMode]
    public class GerstnerDisplace : Displace
    {
    }
}
