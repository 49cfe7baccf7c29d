// Stand-in for Unity's UnityEngine.Random: a static class of random numbers, seedable with InitState, for running the game scripts without the engine.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            // A seed gives the System.Random sequence, not the numbers Unity's own generator would
            // give for the same seed.
            rng = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)rng.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return rng.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
