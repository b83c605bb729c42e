// Stand-in for UnityEngine.Gradient (Unity engine is not available here): real maths, written from the Unity API's documented behaviour.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        public GradientMode mode = GradientMode.Blend;

        // Default Unity gradient: opaque white throughout.
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortColor(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortAlpha(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortColor(colorKeys);
            m_AlphaKeys = SortAlpha(alphaKeys);
        }

        private static GradientColorKey[] SortColor(GradientColorKey[] keys)
        {
            GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        private static GradientAlphaKey[] SortAlpha(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            GradientColorKey[] k = m_ColorKeys;
            if (k.Length == 0) return Color.white;
            if (time <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].color;
                    float span = k[i].time - k[i - 1].time;
                    float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                    return Color.LerpUnclamped(k[i - 1].color, k[i].color, t);
                }
            }
            return k[k.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            GradientAlphaKey[] k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            if (time <= k[0].time) return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    if (mode == GradientMode.Fixed) return k[i].alpha;
                    float span = k[i].time - k[i - 1].time;
                    float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                    return k[i - 1].alpha + (k[i].alpha - k[i - 1].alpha) * t;
                }
            }
            return k[k.Length - 1].alpha;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (!m_ColorKeys[i].color.Equals(other.m_ColorKeys[i].color) || m_ColorKeys[i].time != other.m_ColorKeys[i].time) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha || m_AlphaKeys[i].time != other.m_AlphaKeys[i].time) return false;
            return true;
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(mode, m_ColorKeys.Length, m_AlphaKeys.Length);
    }
}
