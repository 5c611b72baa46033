// Stand-in for Unity's audio: a source keeps its options and prints a line when it plays; clips are
// silent and have only a length.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1, panStereo, spatialBlend, dopplerLevel = 1, spread, minDistance = 1, maxDistance = 500;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public AudioRolloffMode rolloffMode;
        public AudioClip clip;
        float endTime = -1;

        /// <summary>True for the clip's length divided by the pitch, in game time.</summary>
        public bool isPlaying => Time.time < endTime;

        public void Play()
        {
            endTime = Time.time + clip.length / pitch;
            Debug.Log($"play {clip.name} volume {volume:0.00} pitch {pitch:0.00} at {transform.position}");
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
