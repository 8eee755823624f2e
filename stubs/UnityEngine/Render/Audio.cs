// Stand-in for Unity's AudioClip and AudioSource: nothing is heard; a source plays for its clip's length.
// As in Unity, playback runs on real (unscaled) time, so Time.timeScale does not hold it.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0;

        // A clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        bool _playing, _paused;
        float _start, _pausedAt, _oneShotEnd;   // unscaled time at clip position 0; position when paused; end of one-shots

        static float Now => Time.unscaledTime;
        float Position => _paused ? _pausedAt : (Now - _start) * pitch;
        float Length => clip != null ? clip.length : 0;

        public bool isPlaying => _playing && !_paused && clip != null && (loop || Position < Length) || Now < _oneShotEnd;
        public float time
        {
            get => !_playing || Length <= 0 ? 0 : loop ? Position % Length : Position < Length ? Position : 0;
            set { _start = Now - value / pitch; _pausedAt = value; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _playing = true; _paused = false; _start = Now;
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null && isActiveAndEnabled) _oneShotEnd = Mathf.Max(_oneShotEnd, Now + clip.length / pitch);
        }
        public void Stop() { _playing = _paused = false; _oneShotEnd = 0; }
        public void Pause() { if (_playing && !_paused) { _pausedAt = Position; _paused = true; } }
        public void UnPause() { if (_paused) { _paused = false; time = _pausedAt; } }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
}
