// Stand-in for the Unity engine: Animator, AudioSource (a clock, no sound), SpriteRenderer and the 2D colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays named states; a state's normalized time is its time over its clip's length.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        private Dictionary<string, float> clips = new Dictionary<string, float>();
        private string state = "";
        private float time;

        /// <summary>
        /// The stand-in's own: gives a clip its length; the first clip given is the default state.
        /// </summary>
        public void AddClip(string clipName, float length)
        {
            clips[clipName] = length;
            if (state == "")
            {
                state = clipName;
            }
        }

        /// <summary>
        /// Keeps a state that is already playing.
        /// </summary>
        public void Play(string stateName)
        {
            if (stateName != state)
            {
                Play(stateName, 0, 0);
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            time = normalizedTime * Length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = time / Length };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } };
        }

        private float Length
        {
            get { return clips.TryGetValue(state, out float length) ? length : 1f; }
        }

        internal void Advance(float deltaTime)
        {
            time += deltaTime * speed;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class AnimationClip : Object
    {
    }

    /// <summary>
    /// No clip and no sound: a clock that runs in unscaled time while playing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = true;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>
    /// An axis-aligned trigger box at the object's position plus offset.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>
        /// The box's size (the stand-in's own on PolygonCollider2D).
        /// </summary>
        public Vector2 size = new Vector2(1, 1);
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }
}
