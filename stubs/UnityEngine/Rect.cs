// Stand-in for Unity's UnityEngine.Rect: plain value type for running the game scripts without the engine.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        /// <summary>
        /// Unlike Unity's Rect, x, y, width, height and the min and max bounds here are read-only,
        /// with no setters.
        /// </summary>
        public float x
        {
            get { return m_x; }
        }

        public float y
        {
            get { return m_y; }
        }

        public float width
        {
            get { return m_width; }
        }

        public float height
        {
            get { return m_height; }
        }

        public float xMin
        {
            get { return m_x; }
        }

        public float yMin
        {
            get { return m_y; }
        }

        public float xMax
        {
            get { return m_x + m_width; }
        }

        public float yMax
        {
            get { return m_y + m_height; }
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Rect r && this == r;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_x, m_y, m_width, m_height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }
}
