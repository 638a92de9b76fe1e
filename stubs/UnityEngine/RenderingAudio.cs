// Stand-in for the Unity engine: audio clips and sources; no sound is made, only the timing is kept.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float seconds;

        // Stand-in API: a placeholder clip for scenes and tests (the real sound files are missing).
        public AudioClip(string name, float length)
        {
            this.name = name;
            seconds = length;
        }

        public float length { get { return seconds; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        float vol = 1f;
        float pitchValue = 1f;
        bool looping;
        bool playing;
        float startTime;        // game time the clip starts (after any delay)
        float oneShotEnd;       // game time the last one-shot ends
        string lastPlayed;
        int plays;

        public AudioClip clip { get { return current; } set { current = value; } }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get { return pitchValue; } set { pitchValue = value; } }
        public bool loop { get { return looping; } set { looping = value; } }

        // Stand-in record for tests: name of the last clip started here, and how many were started.
        public string LastPlayed { get { return lastPlayed; } }
        public int PlayCount { get { return plays; } }

        // True until the clip has run its length (scaled by pitch) in game time; a loop keeps playing.
        public bool isPlaying
        {
            get
            {
                if (Time.time < oneShotEnd)
                    return true;
                if (!playing || (object)current == null)
                    return false;
                if (looping)
                    return true;
                return Time.time < startTime + current.length / Math.Max(Math.Abs(pitchValue), 0.0001f);
            }
        }

        public void Play() { Play(0); }

        // The delay is counted in samples at 44.1 kHz.
        public void Play(ulong delay)
        {
            if ((object)current == null)
            {
                Debug.LogWarning("AudioSource.Play: no clip set on " + name);
                return;
            }
            playing = true;
            startTime = Time.time + delay / 44100f;
            Record(current);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if ((object)clip == null)
                return;
            oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length / Math.Max(Math.Abs(pitchValue), 0.0001f));
            Record(clip);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        void Record(AudioClip c)
        {
            lastPlayed = c.name;
            plays++;
        }
    }
}
