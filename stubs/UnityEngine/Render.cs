// Stand-in for the Unity engine's rendering, animation and audio: nothing is drawn or heard, only
// the data is kept. Sprites are blank placeholders with a size, renderers report bounds through
// their transforms, animators advance through a looping clip and call its animation events, and
// audio sources log what they would play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Sprite has no public constructor and is made by Sprite.Create from a texture, while
    /// this one takes only a name and a size.
    /// </summary>
    public class Sprite : Object
    {
        /// <summary>A blank placeholder of that size in world units, centred on its pivot.</summary>
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
        }

        public Bounds bounds { get; private set; }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>The sprite's bounds through the transform.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 s = transform.lossyScale;
                Bounds local = sprite.bounds;
                // Only scale and position are applied, so a rotated transform gives the same box
                // as an unrotated one. Unity's world bounds would widen to enclose the rotated
                // sprite.
                Vector3 size = new Vector3(Math.Abs(local.size.x * s.x), Math.Abs(local.size.y * s.y), Math.Abs(local.size.z * s.z));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
        public AnimationEvent[] events { get { return _events.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
            _events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            animationClips = clips;
        }

        public AnimationClip[] animationClips { get; private set; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        private float time;

        /// <summary>
        /// The first clip of the controller always plays here, while Unity plays whichever state
        /// the controller is in.
        /// </summary>
        private AnimationClip clip
        {
            get
            {
                if (runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) return null;
                return runtimeAnimatorController.animationClips[0];
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip c = clip;
            if (c == null) return new AnimatorStateInfo();
            // The layer index is ignored here, and the hash comes from string.GetHashCode of the
            // clip name rather than Unity's Animator.StringToHash of the state's full path.
            return new AnimatorStateInfo { length = c.length, fullPathHash = c.name.GetHashCode(), normalizedTime = time / c.length };
        }

        /// <summary>
        /// This overload does nothing, and the three-argument one ignores the state hash and layer,
        /// while in Unity Play switches to the named state.
        /// </summary>
        public void Play(int stateNameHash, int layer) { }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            AnimationClip c = clip;
            if (c != null) time = normalizedTime * c.length;
        }

        /// <summary>Moves through the looping clip by deltaTime times speed, calling each event passed.</summary>
        internal void Advance(float deltaTime)
        {
            AnimationClip c = clip;
            if (c == null || c.length <= 0 || speed <= 0 || deltaTime <= 0) return;
            float from = time, to = time + deltaTime * speed;
            time = to;
            AnimationEvent[] events = c.events;
            if (events.Length == 0) return;
            for (int cycle = (int)Math.Floor(from / c.length); cycle <= (int)Math.Floor(to / c.length); cycle++)
            {
                foreach (AnimationEvent e in events)
                {
                    float at = cycle * c.length + e.time;
                    if (at > from && at <= to)
                    {
                        if (destroyed || !isActiveAndEnabled) return;
                        // floatParameter is never passed and no AnimationEvent object is sent,
                        // while Unity picks the argument by the receiving method's parameter type.
                        object arg = e.stringParameter != null ? (object)e.stringParameter : e.intParameter;
                        Engine.SendMessage(gameObject, e.functionName, arg);
                    }
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }

        /// <summary>Seconds: the placeholder clips are empty.</summary>
        public float length { get { return 0f; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;

        public bool isPlaying { get; private set; }
        public float time { get { return 0f; } }

        public void Play()
        {
            isPlaying = clip != null;
            Debug.Log("[Audio] play " + (clip != null ? clip.name : "nothing") + (mute ? " (muted)" : ""));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Log("[Audio] play once " + (oneShot != null ? oneShot.name : "nothing") + (mute ? " (muted)" : ""));
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log("[Audio] stop " + (clip != null ? clip.name : "nothing"));
        }
    }
}
