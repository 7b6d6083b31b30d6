/*
 * Stand-in for Unity's audio: an AudioClip holds its samples, an AudioSource keeps its settings
 * and whether it plays (nothing is heard), an AudioMixerGroup stands for a mixer channel.
 */
using System;

namespace UnityEngine
{
    public enum AudioType { OGGVORBIS }

    public enum AudioRolloffMode { Logarithmic }

    public sealed class AudioClip : Object
    {
        private float[] _data;
        public int channels { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip
        {
            name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels]
        };

        // Data is interleaved by channel; offsets count samples per channel.
        public void SetData(float[] data, int offsetSamples) => data.CopyTo(_data, offsetSamples * channels);

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(_data, offsetSamples * channels, data, 0, data.Length);
            return true;
        }

        // The samples are held from the start.
        public bool LoadAudioData() => true;
    }

    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, reverbZoneMix = 1f;
        public float minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
