/*
 * An empty Unity PropertyAttribute that serialized fields can be tagged with.
 */
using UnityEngine;

namespace Echo
{
    public class WeaponIdAttribute : PropertyAttribute
    {
    }
}
