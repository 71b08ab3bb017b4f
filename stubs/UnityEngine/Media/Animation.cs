// Stand-in for Unity's animation types (engine not available here): no playback, only the parameters and
// state settings scripts write, and AnimationCurve evaluated by linear interpolation between its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        /// <summary>
        /// Stores any id, unlike Unity, which keeps only parameters defined in the controller and
        /// warns about others.
        /// </summary>
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out var b) && b;
        public bool GetBool(string name) => GetBool(StringToHash(name));
    }

    public class AnimationClip : Object { }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationState this[string name] => m_States.Find(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, clip = clip });
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Linear between keys (sorted by time), clamped to the first/last key outside them; 0 without keys.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            var k = (Keyframe[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    // Unity interpolates with each key's tangents, so curved keys give different
                    // values there than this straight line.
                    return span <= 0f ? k[i].value : k[i - 1].value + (k[i].value - k[i - 1].value) * (time - k[i - 1].time) / span;
                }
            return k[k.Length - 1].value;
        }
    }
}
