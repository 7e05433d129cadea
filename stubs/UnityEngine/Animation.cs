// Stand-in for Unity's animation and sound components: Animator and AudioSource keep their values (animation state
// lengths are 0 and nothing sounds); AnimationCurve evaluates its keys with Unity's Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length { get { return keys.Length; } }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (t >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public partial struct AnimatorStateInfo
    {
        internal int hash;
        public float length { get { return 0f; } }
        /// <summary>
        /// Always 1, as if every state had already played through; Unity reports the progress
        /// through the current state.
        /// </summary>
        public float normalizedTime { get { return 1f; } }
        public bool IsName(string name) { return hash == Animator.StringToHash(name); }
    }

    public partial class AnimationClip : Object
    {
        public float length { get { return 0f; } }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state;
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Uses string.GetHashCode, which .NET may vary from one run to the next, so these numbers
        /// need not match Unity's hashes, which are the same in every run.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName)); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName)); }
        public void Play(int stateNameHash) { state = stateNameHash; }
        public void Play(int stateNameHash, int layer, float normalizedTime) { state = stateNameHash; }
        /// <summary>
        /// Does nothing, so states never advance or change on their own; in Unity this steps the
        /// animator and its transitions.
        /// </summary>
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { hash = state }; }
        /// <summary>
        /// The trigger stays set until it is overwritten; Unity resets a trigger once a transition
        /// uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying then stays true until Stop or Pause, since no clip ever ends here; in Unity it
        /// turns false when a clip that does not loop finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
    }
}
