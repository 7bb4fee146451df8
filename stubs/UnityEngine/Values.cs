// Stand-in for the Unity engine's value types and maths helpers (Vector2, Vector3, Quaternion,
// Color, Color32, Bounds, Mathf, Random, AnimationCurve), written from what the game's scripts call.
using System;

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

        public static Vector2 one => new Vector2(1f, 1f);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);

        public override string ToString() => $"({x:F2}, {y:F2})";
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

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));

        /// <summary>
        /// t is clamped to [0, 1].
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Angles in degrees, applied about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion LookRotation(Vector3 forward)
        {
            float yaw = MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
            // A zero forward divides by zero here and gives NaN angles, whereas Unity returns the
            // identity rotation for a zero vector.
            float pitch = -MathF.Asin(forward.y / forward.magnitude) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0f);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion result = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(result.x, result.y, result.z);
        }

        private static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2f;
            float sin = MathF.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        /// <summary>
        /// Hue, saturation and value from 0 to 1.
        /// </summary>
        public static Color HSVToRGB(float h, float s, float v)
        {
            float sector = (h - MathF.Floor(h)) * 6f;
            int i = (int)sector % 6;
            float f = sector - MathF.Floor(sector);
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size / 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);

        /// <summary>
        /// Halves round to the even neighbour.
        /// </summary>
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
        public static int RoundToInt(float f) => (int)Round(f);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            // Uses System.Random, so a seed gives other numbers than the same seed does in Unity,
            // whose generator differs.
            _random = new System.Random(seed);
        }

        /// <summary>
        /// max is excluded.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);

        /// <summary>
        /// max is included.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));
    }

    public class AnimationCurve
    {
        private float _timeStart;
        private float _valueStart;
        private float _timeEnd;
        private float _valueEnd;

        /// <summary>
        /// With timeStart equal to timeEnd, Evaluate here divides by zero. It gives NaN at that
        /// time, valueStart before it and valueEnd after it, whereas Unity builds a one-key curve
        /// that always gives valueStart.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };
        }

        /// <summary>
        /// Times outside the curve give its end values.
        /// </summary>
        public float Evaluate(float time)
        {
            float t = Mathf.Clamp((time - _timeStart) / (_timeEnd - _timeStart), 0f, 1f);
            return _valueStart + (_valueEnd - _valueStart) * t;
        }
    }
}
