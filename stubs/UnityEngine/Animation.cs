// Stand-in for the Unity engine, written from what SynoVio calls; a real game uses Unity itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // A clip plays from its CrossFade until its length has passed on Time.time.
    public class Animation : Component
    {
        private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        private string _playing;
        private float _end;

        public void AddClip(AnimationClip clip, string newName)
        {
            _clips[newName] = clip;
        }

        /// <summary>
        /// fadeLength is ignored and the clip takes over at once; Unity's CrossFade blends it in
        /// over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            _playing = animation;
            _end = Time.time + _clips[animation].length;
        }

        public bool IsPlaying(string name)
        {
            return _playing == name && Time.time < _end;
        }
    }

    // One layer; the host gives each state its clip and loop flag, as a controller asset does in Unity.
    public class Animator : Component
    {
        private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        private readonly HashSet<string> _loops = new HashSet<string>();
        private string _state;
        private float _start;

        public float speed { get; set; } = 1f;

        public void AddState(string stateName, AnimationClip clip, bool loop)
        {
            _clips[stateName] = clip;
            if (loop)
                _loops.Add(stateName);
        }

        /// <summary>
        /// transitionDuration and, below, layerIndex are ignored: the state switches at once on a
        /// single layer, where Unity blends across the transition.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration)
        {
            _state = stateName;
            _start = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_state == null)
                return new AnimatorStateInfo();
            return new AnimatorStateInfo(_state, _loops.Contains(_state), (Time.time - _start) * speed / _clips[_state].length);
        }

        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            return _state == null ? new AnimationInfo[0] : new[] { new AnimationInfo(_clips[_state]) };
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, bool loop, float normalizedTime)
        {
            _name = name;
            this.loop = loop;
            this.normalizedTime = normalizedTime;
        }

        public bool loop { get; }
        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return _name == name;
        }
    }

    public struct AnimationInfo
    {
        internal AnimationInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }
}
