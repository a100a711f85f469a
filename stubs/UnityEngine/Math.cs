// Stand-in of the Unity engine, not the engine: vectors, rotations and number helpers with the
// engine's conventions (degrees, Euler angles applied Z, then X, then Y).
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        /// <summary>
        /// Any index other than 0 or 1 reads and writes z here. Unity throws
        /// IndexOutOfRangeException for indices outside 0..2.
        /// </summary>
        public float this[int axis]
        {
            get => axis == 0 ? x : axis == 1 ? y : z;
            set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
        }

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        // Degrees, 0..180.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15f) return 0f;
            return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
        {
            float sqr = planeNormal.sqrMagnitude;
            return sqr < 1e-15f ? vector : vector - planeNormal * (Dot(vector, planeNormal) / sqr);
        }

        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) =>
            vector.sqrMagnitude > maxLength * maxLength ? vector.normalized * maxLength : vector;

        // Turns current toward target by at most maxRadiansDelta; its length moves by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude, targetLength = target.magnitude;
            if (currentLength < 1e-5f || targetLength < 1e-5f) return current;
            float angle = Angle(current, target);
            Vector3 direction = angle < 1e-4f ? target / targetLength
                : Quaternion.AngleAxis(Math.Min(angle, maxRadiansDelta * Mathf.Rad2Deg), Quaternion.Axis(current, target)) * (current / currentLength);
            return direction * (currentLength + Mathf.Clamp(targetLength - currentLength, -maxMagnitudeDelta, maxMagnitudeDelta));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// This is internal in the stub, whereas Unity's Quaternion.AngleAxis is public.
        /// </summary>
        internal static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            axis = axis.normalized;
            double half = degrees * Mathf.Deg2Rad / 2;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // The axis that turns from toward to, or any axis square to from when they are opposite.
        internal static Vector3 Axis(Vector3 from, Vector3 to)
        {
            Vector3 axis = Vector3.Cross(from, to);
            return axis.sqrMagnitude > 1e-12f ? axis : Vector3.Cross(from, Math.Abs(from.normalized.x) < 0.9f ? Vector3.right : Vector3.up);
        }

        // Rotates z degrees about z, then x about x, then y about y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) =>
            AngleAxis(Vector3.Angle(fromDirection, toDirection), Axis(fromDirection, toDirection));

        // Each angle in 0..360, read back in the order Euler applies them.
        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x);
                double ax = Math.Asin(Mathf.Clamp(-m12, -1f, 1f)), ay, az = 0;
                if (Math.Abs(m12) < 0.99999f)
                {
                    ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                    az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else ay = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
            }
        }

        static float Degrees(double radians)
        {
            double degrees = radians * Mathf.Rad2Deg % 360;
            return (float)(degrees < 0 ? degrees + 360 : degrees);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Max(float a, float b) => a > b ? a : b;

        // The shortest signed turn from current to target, in -180..180.
        public static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360f;
            if (delta < 0) delta += 360f;
            return delta > 180f ? delta - 360f : delta;
        }

        static readonly int[] permutation = Permutation();

        static int[] Permutation()
        {
            var order = new int[512];
            var rng = new System.Random(7);
            for (int i = 0; i < 256; i++) order[i] = i;
            for (int i = 255; i > 0; i--) { int j = rng.Next(i + 1); int swap = order[i]; order[i] = order[j]; order[j] = swap; }
            Array.Copy(order, 0, order, 256, 256);
            return order;
        }

        // Gradient noise on a lattice of whole numbers, about 0..1, 0.5 on the lattice points.
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
            float u = Fade(xf), v = Fade(yf);
            int[] p = permutation;
            float bottom = Lerp(Gradient(p[p[xi] + yi], xf, yf), Gradient(p[p[xi + 1] + yi], xf - 1, yf), u);
            float top = Lerp(Gradient(p[p[xi] + yi + 1], xf, yf - 1), Gradient(p[p[xi + 1] + yi + 1], xf - 1, yf - 1), u);
            return Clamp01((Lerp(bottom, top, v) + 1f) / 2f);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        static float Gradient(int hash, float x, float y)
        {
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }
    }

    public static class Random
    {
        /// <summary>
        /// The generator starts from seed 0, so runs repeat even without InitState. Unity seeds its
        /// generator differently on each start.
        /// </summary>
        static System.Random rng = new System.Random(0);
        const int Steps = 1 << 24;

        public static void InitState(int seed) => rng = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => rng.Next(Steps + 1) / (float)Steps;

        // The int form leaves out max; the float form includes it.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }
}
