// Stand-in of Unity's math value types (Vector2/3/4, Vector2Int/3Int, Rect, Bounds, Matrix4x4, Color,
// RectOffset), Mathf and Random: only the members the framework binds to, plus internal helpers the
// stand-in itself uses (the transform model is translate + scale).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector2 index!");
                }
            }
        }

        public static Vector2 up => new Vector2(0f, 1f);

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        internal static Vector2 Sub(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        internal static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, Vector2 t)
        {
            return new Vector2(a.x + (b.x - a.x) * t.x, a.y + (b.y - a.y) * t.y);
        }

        internal static bool Same(Vector2 a, Vector2 b)
        {
            return Mathf.Abs(a.x - b.x) < 1e-5f && Mathf.Abs(a.y - b.y) < 1e-5f;
        }
    }

    [Serializable]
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

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }
    }

    /// <summary>
    /// The body is empty here, unlike Unity's Vector4, which holds four float components x, y, z
    /// and w.
    /// </summary>
    [Serializable]
    public struct Vector4
    {
    }

    [Serializable]
    public struct Vector2Int
    {
        [SerializeField] private int x;
        [SerializeField] private int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2Int zero => new Vector2Int(0, 0);
    }

    /// <summary>
    /// The body is empty here, unlike Unity's Vector3Int, which holds three int components x, y and
    /// z.
    /// </summary>
    [Serializable]
    public struct Vector3Int
    {
    }

    [Serializable]
    public struct Rect
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;

        public Rect(Vector2 position, Vector2 size)
        {
            m_XMin = position.x;
            m_YMin = position.y;
            m_Width = size.x;
            m_Height = size.y;
        }

        public Vector2 position => new Vector2(m_XMin, m_YMin);

        public Vector2 size => new Vector2(m_Width, m_Height);

        public Vector2 min => new Vector2(xMin, yMin);

        public Vector2 max => new Vector2(xMax, yMax);

        /// <summary>
        /// This and the other edges take the smaller or larger end, so a negative size is
        /// normalised. For example, x 10 with width -4 gives xMin 6 and xMax 10. Unity's Rect
        /// returns the stored x (10) as xMin and x + width (6) as xMax.
        /// </summary>
        public float xMin => Math.Min(m_XMin, m_XMin + m_Width);

        public float xMax => Math.Max(m_XMin, m_XMin + m_Width);

        public float yMin => Math.Min(m_YMin, m_YMin + m_Height);

        public float yMax => Math.Max(m_YMin, m_YMin + m_Height);
    }

    [Serializable]
    public struct Bounds
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extent;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extent = new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            var min = m_Center - m_Extent;
            var max = m_Center + m_Extent;
            return new Vector3(
                Mathf.Clamp(point.x, Math.Min(min.x, max.x), Math.Max(min.x, max.x)),
                Mathf.Clamp(point.y, Math.Min(min.y, max.y), Math.Max(min.y, max.y)),
                Mathf.Clamp(point.z, Math.Min(min.z, max.z), Math.Max(min.z, max.z)));
        }
    }

    [Serializable]
    public struct Matrix4x4
    {
        // Only the translate + scale part of a matrix is kept: the stand-in's transforms do not rotate.
        [SerializeField] private Vector3 m_Translation;
        [SerializeField] private Vector3 m_Scale;

        internal Matrix4x4(Vector3 translation, Vector3 scale)
        {
            m_Translation = translation;
            m_Scale = scale;
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            return Vector3.Scale(point, m_Scale) + m_Translation;
        }
    }

    [Serializable]
    public struct Color
    {
        [SerializeField] private float r;
        [SerializeField] private float g;
        [SerializeField] private float b;
        [SerializeField] private float a;

        internal Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    [Serializable]
    public class RectOffset
    {
#pragma warning disable CS0649 // set by deserialization and Instantiate, as in Unity
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;
#pragma warning restore CS0649

        public int horizontal => m_Left + m_Right;

        public int vertical => m_Top + m_Bottom;

        internal int Left => m_Left;

        internal int Top => m_Top;
    }

    public struct Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            // The draw comes from System.Random.NextDouble, which stays below 1. So maxInclusive
            // is reached only when the float cast rounds up, whereas Unity's float Random.Range
            // treats both ends as inclusive. Unity's state can also be seeded through
            // Random.InitState, which this stub lacks.
            return minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
        }
    }
}
