// Stand-in for UnityEngine's Mathf, Random and LayerMask (plain math over System.Math and a seedable System.Random).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        /// <summary>t is clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        /// <summary>Halves go to the even neighbour (2.5 gives 2).</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    /// <summary>
    /// Shared random source. InitState(seed) replaces it with a seeded System.Random so runs repeat.
    /// </summary>
    public static class Random
    {
        private static global::System.Random rng = new global::System.Random();

        /// <summary>
        /// Seeding makes runs repeat within this stub only; System.Random yields a different
        /// sequence from Unity's own generator, so a given seed does not reproduce the numbers
        /// Unity would give.
        /// </summary>
        public static void InitState(int seed) { rng = new global::System.Random(seed); }

        /// <summary>In 0..1, both ends included.</summary>
        private static float Value()
        {
            // Unity exposes this as the public Random.value property, while here it is a private
            // method, so code that reads Random.value has no counterpart in this stub.
            return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
        }

        /// <summary>Min included, max excluded; min when they are equal; (max, min] when max is below min.</summary>
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return (int)rng.NextInt64(min, max);
            }
            if (max == min)
            {
                return min;
            }
            return (int)rng.NextInt64((long)max + 1, (long)min + 1);
        }

        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max)
        {
            float r = min + (max - min) * Value();
            return Mathf.Clamp(r, Math.Min(min, max), Math.Max(min, max));
        }

        /// <summary>Uniform point inside the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Value());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        /// <summary>Uniform point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2.0 - 1.0;
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.value = intVal;
            return mask;
        }
    }
}
