// Stand-in for RhoTools' ScriptableObject audio events: an AudioEvent plays itself on a source; SimpleAudioEvent picks one of
// its clips at a random volume and pitch within its ranges.
using UnityEngine;

namespace RhoTools.Audio
{
    public abstract class AudioEvent : ScriptableObject
    {
        public abstract void Play(AudioSource source);
    }

    public class SimpleAudioEvent : AudioEvent
    {
        public AudioClip[] clips = new AudioClip[0];
        public RangedFloat volume = new RangedFloat(1, 1);
        [MinMaxRange(0, 2)] public RangedFloat pitch = new RangedFloat(1, 1);

        public override void Play(AudioSource source)
        {
            if (clips.Length == 0) return;
            source.clip = clips[Random.Range(0, clips.Length)];
            source.volume = Random.Range(volume.minValue, volume.maxValue);
            source.pitch = Random.Range(pitch.minValue, pitch.maxValue);
            source.Play();
        }
    }
}
