// Stand-in for Unity's Random: seeded pseudo-random values (System.Random underneath, seed 0 by default so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed;
        private static System.Random s_Rng = new System.Random(0);

        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        /// <summary>Uniform float in [0, 1], both ends included.</summary>
        public static float value => s_Rng.Next(0, 0x800000) / (float)0x7FFFFF;

        /// <summary>Uniform float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>Uniform int in [min, max); if max &lt; min the range is (max, min]; min if equal.</summary>
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + s_Rng.NextInt64((long)max - min));
            if (min > max) return (int)(min - s_Rng.NextInt64((long)min - max));
            return min;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                // Uniform on the sphere: z uniform in [-1, 1], angle uniform around z.
                float z = Range(-1f, 1f);
                float phi = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float phi = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi));
            }
        }

        /// <summary>Uniformly distributed rotation (Shoemake's method).</summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
