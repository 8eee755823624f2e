using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Two-faced card (front shown, back hidden); the flip closes its width to zero, swaps the faces and opens it again.
/// </summary>
public class CardObject : MonoBehaviour
{
    [SerializeField]
    private GameObject _front;                                                  // Cara, se ve al mostrarla
    [SerializeField]
    private GameObject _back;                                                   // Dorso, se ve al ocultarla
    [SerializeField]
    private float _flipTime = 0.3f;                                             // Duración del giro

    private bool _shown;
    private bool _flipping;
    private float _scaleX = 1;

    public void Show(bool aAnimate, Action aDone)
    {
        Turn(true, aAnimate, aDone);
    }

    public void Hide(bool aAnimate, Action aDone)
    {
        Turn(false, aAnimate, aDone);
    }

    public bool IsHidden()
    {
        return !_shown && !_flipping;
    }

    public bool IsShown()
    {
        return _shown && !_flipping;
    }

    private void Turn(bool aShow, bool aAnimate, Action aDone)
    {
        StopAllCoroutines();
        // The width to come back to is taken only from a card at rest.
        if (!_flipping)
            _scaleX = transform.localScale.x;
        _shown = aShow;
        if (aAnimate && gameObject.activeInHierarchy)
        {
            StartCoroutine(Flip(aDone));
            return;
        }
        _flipping = false;
        SetFace();
        SetWidth(1);
        if (aDone != null) aDone();
    }

    private IEnumerator Flip(Action aDone)
    {
        _flipping = true;
        // Width goes 1 -> 0 on the old face, then 0 -> 1 on the new one.
        for (float t = 0; t < _flipTime; t += Time.deltaTime)
        {
            if (t >= _flipTime * 0.5f)
                SetFace();
            SetWidth(Mathf.Abs(1 - 2 * t / _flipTime));
            yield return null;
        }
        SetFace();
        SetWidth(1);
        _flipping = false;
        if (aDone != null) aDone();
    }

    private void SetFace()
    {
        _front.SetActive(_shown);
        _back.SetActive(!_shown);
    }

    private void SetWidth(float aFraction)
    {
        Vector3 tScale = transform.localScale;
        tScale.x = _scaleX * aFraction;
        transform.localScale = tScale;
    }
}
