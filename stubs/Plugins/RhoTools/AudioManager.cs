// Stand-in for RhoTools.Audio.AudioManager: plays music and effects (clips or audio events) on a pool of AudioSources kept on
// a hidden DontDestroyOnLoad object; each source's volume is its own volume times MasterVolume and MusicVolume or FXVolume.
using System.Collections.Generic;
using UnityEngine;

namespace RhoTools.Audio
{
    public static class AudioManager
    {
        static float _master = 1, _music = 1, _fx = 1;
        static AudioPool _pool;

        public static float MasterVolume { get => _master; set { _master = value; Pool.Apply(); } }
        public static float MusicVolume { get => _music; set { _music = value; Pool.Apply(); } }
        public static float FXVolume { get => _fx; set { _fx = value; Pool.Apply(); } }

        // A null clip stops the music. Nothing is heard, so the fade time is not applied.
        public static void PlayMusic(AudioClip clip, float fadeTime)
        {
            AudioSource s = Pool._musicSource;
            s.Stop();
            if (clip == null) return;
            s.clip = clip;
            s.loop = true;
            Pool.SetOwnVolume(s, 1);
            s.Play();
        }

        public static AudioSource PlayFX(AudioClip clip, bool loop = false, int priority = 128)
        {
            AudioSource s = Pool.FreeFX();
            s.clip = clip;
            s.loop = loop;
            s.pitch = 1;
            Pool.SetOwnVolume(s, 1);
            s.Play();
            return s;
        }

        public static AudioSource PlayFX(AudioEvent audioEvent, bool loop = false)
        {
            AudioSource s = Pool.FreeFX();
            s.loop = loop;
            audioEvent.Play(s);
            Pool.SetOwnVolume(s, s.volume);
            return s;
        }

        // Made on first use, on a hidden object kept across scenes.
        static AudioPool Pool
        {
            get
            {
                if (_pool == null)
                {
                    GameObject g = new GameObject("[AudioManager]");
                    Object.DontDestroyOnLoad(g);
                    _pool = g.AddComponent<AudioPool>();
                    _pool._musicSource = g.AddComponent<AudioSource>();
                }
                return _pool;
            }
        }

        internal class AudioPool : MonoBehaviour
        {
            internal AudioSource _musicSource;
            readonly Dictionary<AudioSource, float> _own = new Dictionary<AudioSource, float>();   // each source's own volume

            internal AudioSource FreeFX()
            {
                foreach (AudioSource s in _own.Keys) if (s != _musicSource && !s.isPlaying) return s;
                return gameObject.AddComponent<AudioSource>();
            }

            internal void SetOwnVolume(AudioSource s, float aOwnVolume) { _own[s] = aOwnVolume; Apply(); }

            internal void Apply()
            {
                foreach (KeyValuePair<AudioSource, float> p in _own)
                    p.Key.volume = p.Value * _master * (p.Key == _musicSource ? _music : _fx);
            }
        }
    }
}
