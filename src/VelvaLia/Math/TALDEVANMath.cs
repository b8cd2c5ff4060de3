using UnityEngine;

namespace VelvaLia.Math {
    //-------------------------------------
    // TALDEVAN Math utility class
    //-------------------------------------
    public class TALDEVANMath {

        //---------------------------------
        //
        //  If a is less than zero, select returns b.
        //  If a is equal to or greater than zero, select returns c
        //
        //---------------------------------
        public static float Select(float a, float b, float c)
        {
            // Returns c when a is below zero and b otherwise. Zero, negative zero and NaN all take
            // the b branch.
            return (a < 0) ? c : b;
        }

        //----------------------------------------------
        //
        //  Moves value towards target by a percentage of distance over a fixed amount of time
        //  Base version used for floats
        //
        //----------------------------------------------
        public static float SmoothEasyIn(float currentValue, float targetValue, float percent, float tolerance)
        {
            // Percent is clamped to 0..1, and the Min below caps the step at the gap, so a step
            // never passes the target. Example: current 0, target 10, percent 0.1, tolerance 0.5
            // moves by 1 to reach 1. At current 9.8 the gap of 0.2 is below tolerance, so the step
            // is 0.2 and the value lands exactly on 10.
            percent = Mathf.Clamp01(percent);

            float distance = (targetValue - currentValue);
            float absDistance = Mathf.Abs(distance);
            // Mathf.Sign gives 1 for zero, so a target already reached takes the add branch with a
            // move of zero.
            float sign = Mathf.Sign(distance);

            // Multiply the absolute distance by the percentage to move.
            // Clamp it so it never overshoots (max) and if it's really small, 
            // it won't ever get to the target.
            float moveValue = Mathf.Min(Mathf.Max(absDistance * percent, tolerance), absDistance);

            // Nice little trick - adding the sign only when positive, otherwise subtracting it (saves us some instructions)
            // This works because the PS3 select instruction actually only checks if the first parameter is less than zero
            // (not for less than or equal to, so we're fine with zero being in either case)
            return Select(sign, currentValue + moveValue, currentValue - moveValue);
        }

        //----------------------------------------------
        // 
        // Moves value towards target by a percentage of distance over a fixed amount of time
        // Override version for Vectors
        //
        //----------------------------------------------
        public static Vector3 SmoothEasyIn(Vector3 currentValue, Vector3 targetValue, float percent, float tolerance)
        {
            // Each axis eases on its own with the same percent and tolerance, so axes with small
            // gaps arrive in fewer calls.
            Vector3 result = new Vector3();
            result.x = SmoothEasyIn(currentValue.x, targetValue.x, percent, tolerance);
            result.y = SmoothEasyIn(currentValue.y, targetValue.y, percent, tolerance);
            result.z = SmoothEasyIn(currentValue.z, targetValue.z, percent, tolerance);
            return result;
        }


        //----------------------------------------------
        //
        //  Moves value towards target by a percentage of (in angular form) over a fixed amount of time
        //
        //----------------------------------------------
        public static float SmoothEasyInAngle(float currentValue, float targetValue, float percent, float tolerance)
        {
            // Angles are treated as radians, since the wrapping uses pi and 2 pi. Percent is not
            // clamped in this overload.
            float distance = (targetValue - currentValue);
            float absDistance = System.Math.Abs(distance);
            // System.Math.Sign returns 0 for a zero gap. Select then takes the add branch with a
            // move of zero.
            float sign = System.Math.Sign(distance);

            // first let's handle the very basic case - the difference between the absolute distance of the angle only 
            // or the absolute distance substracted from the max angle available for the absolute distance (2*Pi) (and thus the sign changes as well)
            float diff = absDistance - (float)System.Math.PI;
            // When the direct gap is pi or more, going the other way round is shorter. The gap
            // becomes 2 pi minus it and the direction flips. Example: from 0.1 to 6.0, the gap of
            // 5.9 becomes about 0.383, moving downward.
            absDistance = Select(diff, (float)(2 * System.Math.PI - absDistance), absDistance);
            sign = Select(diff, -sign, sign);

            // Multiply the absolute distance by the percentage to move.
            // Clamp it so it never overshoots (max) and if it's really small, 
            // it won't ever get to the target.
            float moveValue = System.Math.Min(System.Math.Max(absDistance * percent, tolerance), absDistance);

            float result = Select(sign, currentValue + moveValue, currentValue - moveValue);

            // bring it back in range.
            result = Select(result - (float)System.Math.PI, result - (float)(2 * System.Math.PI),
                             Select(result + (float)System.Math.PI, result, result + (float)(2 * System.Math.PI)));


            // The result lies in [-pi, pi). Values at or above pi lose 2 pi and values below -pi
            // gain 2 pi, once only.
            return result;
        }


        //----------------------------------------------
        //
        //  Moves value towards target by a percentage of (in angular form) over a fixed amount of time
        // Override version for Quaternions
        //
        //----------------------------------------------
        public static Quaternion SmoothEasyInAngle(Quaternion currentValue, Quaternion targetValue, float percent, float tolerance)
        {
            // Each Euler axis is eased separately in radians, as the float version works, and the
            // rotation is rebuilt with Quaternion.Euler from degrees.
            Vector3 result = Vector3.zero;
            result.x = Mathf.Rad2Deg * SmoothEasyInAngle(currentValue.eulerAngles.x * Mathf.Deg2Rad, targetValue.eulerAngles.x * Mathf.Deg2Rad, percent, tolerance);
            result.y = Mathf.Rad2Deg * SmoothEasyInAngle(currentValue.eulerAngles.y * Mathf.Deg2Rad, targetValue.eulerAngles.y * Mathf.Deg2Rad, percent, tolerance);
            result.z = Mathf.Rad2Deg * SmoothEasyInAngle(currentValue.eulerAngles.z * Mathf.Deg2Rad, targetValue.eulerAngles.z * Mathf.Deg2Rad, percent, tolerance);
            return Quaternion.Euler(result);
        }

        //----------------------------------------------
        //
        //  Adjusts percent based on framerate to give the result of smoothing a movement uniformly no matter
        // what the framerate is.
        //
        //----------------------------------------------
        public static float SmoothEasyInTC(float currVal, float desiredVal, float percentage, float minChange)
        {
            percentage = Mathf.Clamp01(percentage);

            // A targetFrameRate of zero or below means no target is set (Unity's default is -1),
            // so 30 fps is assumed.
            int targetFrameRate = (Application.targetFrameRate > 0) ? Application.targetFrameRate : 30;
            // This is how many target-rate frames this frame spans. At 30 fps, a 0.1 s frame gives
            // 3.
            float targetFrameLength = Time.deltaTime * targetFrameRate;
            if (targetFrameLength > 1.0f)
            {
                // The percent is compounded so one long frame moves as far as that many target
                // frames would: 10% over 3 frames gives 1 - 0.9^3 = 0.271. Frames at or faster
                // than the target rate keep the percent unchanged.
                percentage = 1.0f - Mathf.Pow(1.0f - percentage, targetFrameLength);
                // The minimum step scales linearly with the frames spanned.
                minChange *= targetFrameLength;
            }

            return SmoothEasyIn(currVal, desiredVal, percentage, minChange);
        }

        //----------------------------------------------
        //
        //  Overriden version of SmoothEasyInTC() for Vectors.
        //
        //----------------------------------------------
        public static Vector3 SmoothEasyInTC(Vector3 currentValue, Vector3 targetValue, float percent, float tolerance)
        {
            Vector3 result = Vector3.zero;
            result.x = SmoothEasyInTC(currentValue.x, targetValue.x, percent, tolerance);
            result.y = SmoothEasyInTC(currentValue.y, targetValue.y, percent, tolerance);
            result.z = SmoothEasyInTC(currentValue.z, targetValue.z, percent, tolerance);
            return result;
        }

        // Smoothes angles (passed in as floats)
        public static float SmoothEasyInAngleTC(float currVal, float desiredVal, float percentage, float minChange)
        {
            // This applies the frame-rate compensation of SmoothEasyInTC, followed by the radian
            // wrapping of SmoothEasyInAngle.
            percentage = Mathf.Clamp01(percentage);

            int targetFrameRate = (Application.targetFrameRate > 0) ? Application.targetFrameRate : 30;
            float targetFrameLength = Time.deltaTime * targetFrameRate;
            if (targetFrameLength > 1.0f)
            {
                percentage = 1.0f - Mathf.Pow(1.0f - percentage, targetFrameLength);
                minChange *= targetFrameLength;
            }

            float distance = (desiredVal - currVal);
            float absDistance = Mathf.Abs(distance);
            // Unlike System.Math.Sign, Mathf.Sign returns 1 for a zero gap. The move is zero
            // either way.
            float sign = Mathf.Sign(distance);

            // first let's handle the very basic case - the difference between the absolute distance of the angle only 
            // or the absolute distance substracted from the max angle available for the absolute distance (2*Pi) (and thus the sign changes as well)
            float diff = absDistance - Mathf.PI;
            absDistance = Select(diff, Mathf.PI * 2.0f - absDistance, absDistance);
            sign = Select(diff, -sign, sign);

            // Multiply the absolute distance by the percentage to move.
            // Clamp it so it never overshoots (max) and if it's really small, 
            // it won't ever get to the target.
            float moveValue = Mathf.Min(Mathf.Max(absDistance * percentage, minChange), absDistance);

            float result = Select(sign, currVal + moveValue, currVal - moveValue);

            // bring it back in range.
            result = Select(result - Mathf.PI, result - Mathf.PI * 2.0f,
                             Select(result + Mathf.PI, result, result + Mathf.PI * 2.0f));


            // The result lies in [-pi, pi), wrapped once as in SmoothEasyInAngle.
            return result;
        }

        // Overriden version so it can adjust quaternions based on framerate
        public static Quaternion SmoothEasyInAngleTC(Quaternion currentValue, Quaternion targetValue, float percent, float tolerance)
        {
            Vector3 result = Vector3.zero;
            result.x = Mathf.Rad2Deg * SmoothEasyInAngleTC(currentValue.eulerAngles.x * Mathf.Deg2Rad, targetValue.eulerAngles.x * Mathf.Deg2Rad, percent, tolerance);
            result.y = Mathf.Rad2Deg * SmoothEasyInAngleTC(currentValue.eulerAngles.y * Mathf.Deg2Rad, targetValue.eulerAngles.y * Mathf.Deg2Rad, percent, tolerance);
            result.z = Mathf.Rad2Deg * SmoothEasyInAngleTC(currentValue.eulerAngles.z * Mathf.Deg2Rad, targetValue.eulerAngles.z * Mathf.Deg2Rad, percent, tolerance);
            return Quaternion.Euler(result);
        }
    }
}
