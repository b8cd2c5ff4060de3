/*
 * Converts between x positions in meters and lane indices. Lanes are 10 feet apart, lane 2 sits at
 * x 0, and the lane index is truncated toward zero.
 */
using UnityEngine;

namespace Echo
{
    public class MathHelper
    {
        public static float FeetToMeters = 0.3048f;

        public static int calculateLane(float _xVal)
        {
            return ((int)(((_xVal + 1) / FeetToMeters + 20f) / 10));
        }

        public static float calcuateXFromLane(int _lane)
        {
            return (((_lane * 10f) - 20) * FeetToMeters);
        }
    }
}
