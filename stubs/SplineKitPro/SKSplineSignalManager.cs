// Stands in for SplineKit Pro's SKSplineSignalManager: the kit's own signal hub (a single shared
// instance), on which each SKSplineAnimator emits "kSplineAnimComplete" (with itself) when it
// reaches the end of its spline.
using SKSignals;

namespace SplineKitPro
{
	public class SKSplineSignalManager : SKSignalManager
	{
		static SKSplineSignalManager s_instance;

		public SKSplineSignalManager()
		{
			AddSignal<SKSplineAnimator>(SKSplineAnimator.kSplineAnimComplete, new SKSignal<SKSplineAnimator>());
		}

		public static SKSplineSignalManager Instance
		{
			get
			{
				if(s_instance == null) s_instance = new SKSplineSignalManager();
				return s_instance;
			}
		}
	}
}
