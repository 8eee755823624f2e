// Stand-in for Unity's AudioClip and AudioSource: nothing is heard; a source plays for its clip's length.
// As in Unity, playback runs on real (unscaled) time, so Time.timeScale does not hold it.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Frequency = 44100;
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0;

        // A clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        bool _playing;
        float _start;   // unscaled time at clip position 0

        float Position => (Time.unscaledTime - _start) * pitch;
        float Length => clip != null ? clip.length : 0;

        public bool isPlaying => _playing && clip != null && (loop || Position < Length);
        public float time => !_playing || Length <= 0 ? 0 : loop ? Position % Length : Position < Length ? Position : 0;

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _playing = true; _start = Time.unscaledTime;
        }
        public void Stop() => _playing = false;

        // Play On Awake (on in every source here).
        void OnEnable() { if (clip != null) Play(); }
        void OnDisable() => Stop();
    }
}
