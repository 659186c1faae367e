// Stand-in for the Unity engine, written from this project's callers: vectors, colours and the
// maths helpers.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)System.Math.Sqrt((x * x) + (y * y));

        public Vector2 normalized => magnitude > 0.00001f ? this * (1.0f / magnitude) : new Vector2();

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static Vector2 operator *(Vector2 a, float fl)
        {
            return new Vector2(a.x * fl, a.y * fl);
        }

        public static implicit operator Vector2(Vector3 vec)
        {
            return new Vector2(vec.x, vec.y);
        }

        public static implicit operator Vector3(Vector2 vec)
        {
            return new Vector3(vec.x, vec.y, 0.0f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1.0f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1.0f, 0.0f, 0.0f);
    }

    public static class Mathf
    {
        public static float Abs(float fl)
        {
            return System.Math.Abs(fl);
        }

        public static float Max(float a, float b)
        {
            return System.Math.Max(a, b);
        }

        public static float Min(float a, float b)
        {
            return System.Math.Min(a, b);
        }
    }

    public static class Random
    {
        static System.Random m_Random = new System.Random();

        public static float Range(float flMin, float flMax)
        {
            // NextDouble stays below 1, so this never returns flMax, unlike Unity's float
            // Random.Range, which can return either end.
            return flMin + ((float)m_Random.NextDouble() * (flMax - flMin));
        }

        public static float RandomRange(float flMin, float flMax)
        {
            return Range(flMin, flMax);
        }
    }
}
