/*
 * Toggles playback of the attached AudioSource from a button. It swaps the image between play and
 * stop sprites and shows an optional object while sound plays. Play either starts or stops the
 * clip. A coroutine started on play checks every frame and restores the idle look when the clip
 * ends by itself.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Button), typeof(AudioSource), typeof(Image))]
public class AudioButton : MonoBehaviour
{
    [SerializeField]
    private Image _target;
    [SerializeField]
    private Sprite _playImg;
    [SerializeField]
    private Sprite _stopImg;
    [SerializeField]
    private GameObject _activateTarget;

    private AudioSource _source;
    private Coroutine _checkEndRoutine;

    private void Awake()
    {
        _source = GetComponent<AudioSource>();
        // Without an assigned target, the button's own Image (guaranteed by RequireComponent)
        // shows the sprites.
        if(_target == null)
        {
            _target = GetComponent<Image>();
        }
    }

    private void OnEnable()
    {
        _target.sprite = _playImg;
        if (_activateTarget != null)
        {
            _activateTarget.SetActive(false);
        }
    }

    public void Play()
    {
        // Counts as playing only while the source reports playing and its time is before the
        // clip's end; otherwise this call starts playback.
        if (_source.isPlaying && _source.time < _source.clip.length)
        {
            StopCoroutine(_checkEndRoutine);
            _target.sprite = _playImg;
            if (_activateTarget != null)
            {
                _activateTarget.SetActive(false);
            }
            _source.Stop();
        }
        else
        {
            _target.sprite = _stopImg;
            if (_activateTarget != null)
            {
                _activateTarget.SetActive(true);
            }
            _source.Play();
            _checkEndRoutine = StartCoroutine(CheckEnded());
        }



        // A missing sprite makes the image clear instead of drawing a plain rectangle.
        if (_target.sprite == null)
        {
            _target.color = Color.clear;
        }
        else
        {
            _target.color = Color.white;
        }

    }


    private IEnumerator CheckEnded()
    {
        while(_source.isPlaying && _source.time < _source.clip.length)
        {
            yield return null;
        }
        _target.sprite = _playImg;
        if (_activateTarget != null)
        {
            _activateTarget.SetActive(false);
        }

        if (_target.sprite == null)
        {
            _target.color = Color.clear;
        }
        else
        {
            _target.color = Color.white;
        }
    }

}
