/*
 * Spins a wheel transform so it stops inside a chosen slice, then runs a callback. SetCategory
 * picks a resting angle inside the slice and starts WheelTurn. WheelTurn adds whole random turns,
 * eases the z rotation along _curve at a random speed, snaps to the exact target and waits
 * _waitTime before calling back.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class CCategoryWheel : MonoBehaviour
{
    [SerializeField] float _deviation;
    [SerializeField] Transform _wheelTransform;
    [SerializeField] int _nroDeGajos;

    [SerializeField] float _border = 5f;
    [SerializeField, MinMaxRange(0, 10)] RangedFloat _minMaxTurns = new RangedFloat(2, 5);
    [SerializeField, MinMaxRange(120, 720), Tooltip("Degrees per second")] RangedFloat _angularSpeed = new RangedFloat(120, 360);

    [SerializeField] AnimationCurve _curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] float _waitTime = 2f; //tiempo reacción

    public void SetCategory(int aGajo, Action aCallback)
    {
        // Slices are equal. With 8 slices each is 45°, so slice 3 rests at 135° plus _deviation
        // plus a random offset within ±(22.5 − _border); this keeps the stop at least _border
        // degrees from either slice edge.
        float gajoAngle = 360f / _nroDeGajos;
        float aTarget = gajoAngle * aGajo + _deviation + UnityEngine.Random.Range(-gajoAngle * 0.5f + _border, gajoAngle * 0.5f - _border);
        StartCoroutine(WheelTurn(aTarget, aCallback));
    }
    IEnumerator WheelTurn(float aTarget, Action aCallback)
    {
        float tTargetAngle = UnityEngine.Random.Range(_minMaxTurns.minValue, _minMaxTurns.maxValue);
        tTargetAngle *= 360;
        // The random spin total is shifted by its gap to aTarget so the rotation ends on the
        // target after the extra turns.
        float tDif = aTarget - CMath.ClampDeg(tTargetAngle);
        tTargetAngle += tDif;
        float tAngularSpeed = UnityEngine.Random.Range(_angularSpeed.minValue, _angularSpeed.maxValue);
        // Duration is angle over speed, e.g. 1080° at 360°/s lasts 3 seconds.
        float tDuration = tTargetAngle / tAngularSpeed;
        float tTime = 0;
        float tStart = _wheelTransform.rotation.eulerAngles.z;
        while (tTime < tDuration)
        {
            _wheelTransform.rotation = Quaternion.Euler(Vector3.forward* Mathf.Lerp(tStart, tTargetAngle, _curve.Evaluate(tTime / tDuration)));
            tTime += Time.deltaTime;
            yield return null;
        }
        // Snapping afterwards removes any overshoot from the last frame's step before the wait and
        // callback.
        _wheelTransform.rotation = Quaternion.Euler(Vector3.forward * aTarget);
        yield return new WaitForSeconds(_waitTime);
        aCallback();
    }

    public int GetNumeroDeGajos() { return _nroDeGajos; }
}
