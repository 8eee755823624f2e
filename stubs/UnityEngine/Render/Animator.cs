// Stand-in for Unity's Animator (parameters drive nothing but the jumps below). The scene gives the states: each plays for its
// seconds (<= 0: stays) and then goes to `next` (default: the following state); a trigger, or a bool set true, named
// by a state's `trigger` jumps to that state ("!name" matches the bool set false); `message` is sent at the state's end. Enabling restarts at the first state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string _name;
        public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class State { public string name; public float seconds; public string trigger, next, message; }

        public List<State> states = new List<State>();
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
        public void SetTrigger(int id) => Jump(NameOf(id));
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Jump((value ? "" : "!") + NameOf(id));
        public void SetFloat(int id, float value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { _name = Current?.name };

        State Current => _state >= 0 && _state < states.Count ? states[_state] : null;
        void Enter(int i) { _state = i; _time = 0; }
        void Jump(string aTrigger)
        {
            int i = states.FindIndex(s => s.trigger == aTrigger);
            if (i >= 0) Enter(i);
        }

        void OnEnable() => Enter(states.Count > 0 ? 0 : -1);
        void Update()
        {
            State s = Current;
            if (s == null) return;
            float tBefore = _time;
            _time += Time.deltaTime;
            if (s.seconds <= 0 || _time + 1e-4f < s.seconds) return;
            // The state's animation event at its end, once.
            if (s.message != null && tBefore + 1e-4f < s.seconds) SendMessage(s.message, SendMessageOptions.DontRequireReceiver);
            int n = string.IsNullOrEmpty(s.next) ? _state + 1 : states.FindIndex(x => x.name == s.next);
            if (n >= 0 && n < states.Count) Enter(n);
        }
    }
}
