// Stand-in for Unity's Random (engine not available here): System.Random behind Unity's API.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Max exclusive, like Unity; returns min when the range is empty.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(rng.Next(0, (1 << 24) + 1) / (double)(1 << 24));
    }
}
