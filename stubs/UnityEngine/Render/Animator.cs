// Stand-in for Unity's Animator. Parameters and triggers are recorded. The scene gives the states: each plays for its
// seconds (<= 0: stays) and then goes to `next` (default: the following state); a trigger, or a bool set true, named
// by a state's `trigger` jumps to that state ("!name" matches the bool set false); `message` is sent at the state's end. Enabling restarts at the first state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _time, _length;
        public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
        public float normalizedTime => _length > 0 ? _time / _length : 0;
        public float length => _length;
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class State { public string name; public float seconds; public string trigger, next, message; }

        public List<State> states = new List<State>();
        public float speed = 1;
        public readonly List<string> triggers = new List<string>();   // every trigger set, in order
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        int _state = -1;
        float _time;

        // FNV-1a of the name; the name is remembered so that hashes can be reported by name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            lock (_names) _names[(int)h] = name;
            return (int)h;
        }
        static string NameOf(int id) { lock (_names) return _names.TryGetValue(id, out string n) ? n : id.ToString(); }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { triggers.Add(NameOf(id)); _params[id] = !Jump(NameOf(id)); }
        public void ResetTrigger(string name) => _params[StringToHash(name)] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) { _params[id] = value; Jump((value ? "" : "!") + NameOf(id)); }
        public bool GetBool(string name) => _params.TryGetValue(StringToHash(name), out object v) && v is true;
        public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _params[id] = value;
        public float GetFloat(string name) => _params.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0;
        public void SetInteger(string name, int value) => _params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _params[id] = value;
        public int GetInteger(string name) => _params.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            int i = states.FindIndex(s => s.name == stateName);
            if (i >= 0) { Enter(i); _time = normalizedTime * states[i].seconds; }
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            Current is State s ? new AnimatorStateInfo { _name = s.name, _time = _time, _length = s.seconds } : default;

        State Current => _state >= 0 && _state < states.Count ? states[_state] : null;
        void Enter(int i) { _state = i; _time = 0; }
        bool Jump(string aTrigger)
        {
            int i = states.FindIndex(s => s.trigger == aTrigger);
            if (i >= 0) Enter(i);
            return i >= 0;
        }

        void OnEnable() => Enter(states.Count > 0 ? 0 : -1);
        void Update()
        {
            State s = Current;
            if (s == null) return;
            float tBefore = _time;
            _time += Time.deltaTime * speed;
            if (s.seconds <= 0 || _time + 1e-4f < s.seconds) return;
            // The state's animation event at its end, once.
            if (s.message != null && tBefore + 1e-4f < s.seconds) SendMessage(s.message, SendMessageOptions.DontRequireReceiver);
            int n = string.IsNullOrEmpty(s.next) ? _state + 1 : states.FindIndex(x => x.name == s.next);
            if (n >= 0 && n < states.Count) Enter(n);
        }
    }
}
