// Stand-in for the Unity engine's Random: one shared generator, reseeded through seed.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set {
				s_Seed = value;
				s_Rng = new System.Random(value);
			}
		}

		// In [0, 1], both ends included.
		public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

		public static float Range(float min, float max) => min + (max - min) * value;

		// max is excluded; a reversed range gives (max, min].
		public static int Range(int min, int max) => min < max ? s_Rng.Next(min, max) : min == max ? min : s_Rng.Next(max + 1, min + 1);
	}
}
