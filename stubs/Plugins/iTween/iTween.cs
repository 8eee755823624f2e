// Stand-in for iTween: MoveTo and RotateAdd add an iTween component to the object that moves or turns it over "time" seconds
// (Time.deltaTime, ease "easetype"), then sends "oncomplete" with "oncompleteparams" to "oncompletetarget" (default: the object).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeInOutQuad }

    Hashtable _args;
    bool _rotate;
    Vector3 _from, _to;
    float _time, _elapsed, _done;

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);
    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, true);

    static void Launch(GameObject aTarget, Hashtable aArgs, bool aRotate)
    {
        iTween t = aTarget.AddComponent<iTween>();
        t._args = aArgs;
        t._rotate = aRotate;
        t._time = aArgs.ContainsKey("time") ? Get(aArgs, "time") : 1;
        // Position keys are world space (iTween's default); rotation amounts add up in local space.
        t._from = aRotate ? Vector3.zero : aTarget.transform.position;
        t._to = aRotate ? new Vector3(Get(aArgs, "x"), Get(aArgs, "y"), Get(aArgs, "z")) : (Vector3)aArgs["position"];
    }

    static float Get(Hashtable aArgs, string aKey) => aArgs.ContainsKey(aKey) ? System.Convert.ToSingle(aArgs[aKey]) : 0;

    void Update()
    {
        if (_args == null) { Destroy(this); return; }   // a copy made by Instantiate mid-tween
        _elapsed = Mathf.Min(_elapsed + Time.deltaTime, _time);
        float t = _time <= 0 ? 1 : Ease(_elapsed / _time);
        if (_rotate) { transform.Rotate(_to * (t - _done), Space.Self); _done = t; }
        else transform.position = Vector3.LerpUnclamped(_from, _to, t);
        if (_elapsed < _time) return;
        Hashtable tArgs = _args;
        _args = null;
        Destroy(this);
        if (tArgs["oncomplete"] is string tMethod)
            ((tArgs["oncompletetarget"] as GameObject) ?? gameObject).SendMessage(tMethod, tArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        switch (_args["easetype"])
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            default: return t;
        }
    }
}
