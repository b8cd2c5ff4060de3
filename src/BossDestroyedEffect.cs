/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using SplineKitPro;


public class BossDestroyedEffect : MonoBehaviour
{
}
