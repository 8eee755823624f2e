/*
 * Animates a panel opening out of a source rect and closing into a target rect by linearly
 * interpolating world position and local scale over _transitionTime. Open grows from zero scale at
 * the source to openScale at openPosition, which is treated as local to the parent. Close shrinks
 * to zero at the target and then deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class ZoomOpen : MonoBehaviour
{
    public Vector3 openPosition;
    public Vector3 openScale;

    [SerializeField]
    float _transitionTime = 0.3f;

    public void Open(RectTransform aSource)
    {
        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        StartCoroutine(OpenTransition(aSource.position, Vector3.zero, TransformLocalPos(openPosition), openScale));
    }

    public void Close(RectTransform aTarget)
    {
        StartCoroutine(OpenTransition(transform.position, transform.localScale, aTarget.position, Vector3.zero , true));
    }

    Vector3 TransformLocalPos(Vector3 aPos)
    {
        if (transform.parent != null)
            return transform.parent.TransformPoint(aPos);
        return aPos;
    }

    IEnumerator OpenTransition(Vector3 startPos, Vector3 startScale, Vector3 targetPos, Vector3 targetScale, bool close = false)
    {
        Transform tf = transform;
        float tTime = 0f;

        while (tTime < _transitionTime)
        {
            // tPos stays below 1 inside the loop, so the assignments after it snap exactly to the
            // target.
            float tPos = tTime / _transitionTime;

            tf.position = Vector3.Lerp(startPos, targetPos, tPos);
            tf.localScale = Vector3.Lerp(startScale, targetScale, tPos);

            tTime += Time.deltaTime;
            yield return null;
        }

        tf.position = targetPos;
        tf.localScale = targetScale;

        if (close)
            gameObject.SetActive(false);
    }
}
