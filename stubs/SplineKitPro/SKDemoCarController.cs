// Stands in for SplineKit Pro's SKDemoCarController, a demo car driver that sits beside an
// SKSplineAnimator. The game only switches it on while its SKSplineAnimator drives the car along a
// spline and off when the car's own driving takes over (BossGhostBrain); the animator does the
// moving, so this component has nothing of its own to do.
using UnityEngine;

namespace SplineKitPro
{
	public class SKDemoCarController : MonoBehaviour
	{
	}
}
