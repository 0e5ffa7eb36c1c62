// Stand-in for the Unity engine: the speaker and particles. Playing a clip prints its name, and the
// source is playing for the clip's length. Not Unity's code; only what is called.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop, playOnAwake = true;
        public float volume = 1;
        double until;

        public bool isPlaying => Player.unscaledTime < until;

        public void Play() => Start(clip, loop);
        public void PlayOneShot(AudioClip oneShot) => Start(oneShot, false);
        public void Stop() => until = 0;

        void Start(AudioClip sound, bool forever)
        {
            Console.WriteLine("♪ " + sound.name + (mute ? " (muted)" : ""));
            until = forever ? double.MaxValue : Player.unscaledTime + sound.length;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}
