// Stand-in for Unity's UnityEngine.AnimationCurve: a class of keys evaluated by linear interpolation, with the Keyframe value type, for running the game scripts without the engine.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = (Keyframe[])keys.Clone();
            Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time));
        }

        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            Keyframe last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            for (int i = 1; i < m_keys.Length; i++)
            {
                Keyframe a = m_keys[i - 1];
                Keyframe b = m_keys[i];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    if (span <= 0f)
                    {
                        return b.value;
                    }
                    // Straight-line blend between neighbouring keys, whereas Unity follows each
                    // key's tangents, so values between keys can differ.
                    return a.value + (b.value - a.value) * ((time - a.time) / span);
                }
            }
            return last.value;
        }
    }
}
