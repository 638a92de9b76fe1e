// Stand-in for the Unity engine: legacy Animation component; clips are names with a length, timed in game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        internal Animation owner;
        internal float clipLength;
        internal bool enabled;
        internal float fadeLeft;        // seconds a faded-out clip keeps playing (0: not fading)

        public string name;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode = WrapMode.Default;

        public float length { get { return clipLength; } }

        public float normalizedTime
        {
            get { return clipLength > 0f ? time / clipLength : 0f; }
            set { time = value * clipLength; }
        }

        internal AnimationState CopyFor(Animation a)
        {
            AnimationState s = (AnimationState)MemberwiseClone();
            s.owner = a;
            return s;
        }
    }

    public class Animation : Behaviour
    {
        // Placeholder length of a clip the missing art would hold.
        public const float PlaceholderLength = 1f;

        List<AnimationState> states = new List<AnimationState>();
        List<string> queue = new List<string>();
        float lastTick;

        public WrapMode wrapMode = WrapMode.Default;

        // Stand-in API: declares a clip by name and length (the real clips are missing art).
        public AnimationState AddClip(string name, float length)
        {
            AnimationState s = Find(name);
            if (s == null)
            {
                s = new AnimationState { name = name, owner = this };
                States().Add(s);
            }
            s.clipLength = length;
            return s;
        }

        // Unknown names get a placeholder clip, as the art would hold them.
        public AnimationState this[string name]
        {
            get
            {
                Tick();
                return Find(name) ?? AddClip(name, PlaceholderLength);
            }
        }

        public bool isPlaying
        {
            get
            {
                Tick();
                foreach (AnimationState s in States())
                    if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            Tick();
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        public bool Play(string name)
        {
            Tick();
            return Start(name);
        }

        // No blending is shown: the new clip starts at once and the clips that were playing keep
        // playing until the fade length (0.3 s by default) has passed.
        public void CrossFade(string name) { CrossFade(name, 0.3f); }
        public void CrossFade(string name, float fadeLength)
        {
            Tick();
            AnimationState target = this[name];
            foreach (AnimationState s in States())
                if (s != target && s.enabled && s.fadeLeft <= 0f) s.fadeLeft = Math.Max(fadeLength, 1e-6f);
            target.enabled = true;
            target.time = 0f;
            target.fadeLeft = 0f;
        }

        // Plays the clip once every clip now playing has ended.
        public void CrossFadeQueued(string name)
        {
            if (!isPlaying)
                Start(name);
            else
                queue = new List<string>(queue) { name };
        }

        bool Start(string name)
        {
            AnimationState target = this[name];
            foreach (AnimationState s in States())
                if (s != target) { s.enabled = false; s.time = 0f; s.fadeLeft = 0f; }
            target.enabled = true;
            target.time = 0f;
            target.fadeLeft = 0f;
            return true;
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in States())
                if (s.name == name) return s;
            return null;
        }

        // A copied component may still share its states with the original: take copies first.
        List<AnimationState> States()
        {
            foreach (AnimationState s in states)
            {
                if (s.owner != this)
                {
                    List<AnimationState> own = new List<AnimationState>();
                    foreach (AnimationState o in states) own.Add(o.CopyFor(this));
                    states = own;
                    queue = new List<string>(queue);
                    break;
                }
            }
            return states;
        }

        bool Loops(AnimationState s)
        {
            WrapMode m = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
            return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever;
        }

        // Moves the playing clips on by the game time passed since the last look.
        void Tick()
        {
            float dt = Time.time - lastTick;
            lastTick = Time.time;
            if (dt <= 0f)
                return;
            bool any = false;
            float spare = 0f;
            foreach (AnimationState s in States())
            {
                if (!s.enabled)
                    continue;
                s.time += dt * s.speed;
                if (s.fadeLeft > 0f && (s.fadeLeft -= dt) <= 0f)
                {
                    s.enabled = false;
                    s.time = 0f;
                    s.fadeLeft = 0f;
                }
                else if (!Loops(s) && s.speed > 0f && s.time >= s.clipLength)
                {
                    spare = Math.Max(spare, (s.time - s.clipLength) / s.speed);
                    s.enabled = false;
                    s.time = 0f;
                }
                else
                    any = true;
            }
            if (!any && queue.Count > 0)
            {
                string next = queue[0];
                queue = queue.GetRange(1, queue.Count - 1);
                Start(next);
                lastTick = Time.time - spare;
                Tick();
            }
        }
    }
}
