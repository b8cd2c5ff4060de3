// Stands in for UnityEngine.Random of the Unity engine: a seeded random source for the game's scripts.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random();

		public static void InitState(int seed) { s_random = new System.Random(seed); }

		// Integer range: min inclusive, max exclusive (max <= min gives min).
		public static int Range(int min, int max)
		{
			if(max <= min) return min;
			return s_random.Next(min, max);
		}
		// Float range: both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}
		public static float value { get { return (float)s_random.NextDouble(); } }
	}
}
