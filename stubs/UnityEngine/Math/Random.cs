// Engine stand-in (replaces UnityEngine): UnityEngine.Random, a global random source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		// Float range: both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// In [0, 1], 1 included.
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
