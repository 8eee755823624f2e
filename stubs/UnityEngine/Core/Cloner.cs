// Stand-in for Unity's Instantiate: copies a hierarchy with its serialized fields (Unity's rules: public or
// [SerializeField], not [NonSerialized]); references into the copied hierarchy point into the copy, others stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object aOriginal, Transform aParent, bool aWorldStays)
        {
            if (aOriginal == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject tSource = aOriginal as GameObject ?? (aOriginal as Component)?.gameObject;
            if (tSource == null)
            {
                Object tCopy = (Object)Activator.CreateInstance(aOriginal.GetType(), true);
                CopyFields(aOriginal, tCopy, new Dictionary<Object, Object>());
                tCopy.name = aOriginal.name + "(Clone)";
                return tCopy;
            }
            Dictionary<Object, Object> tMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject tRoot;
            using (Engine.Assets()) tRoot = MakeObjects(tSource, tMap);
            foreach (var p in tMap) if (p.Key is Component) CopyFields(p.Key, p.Value, tMap);
            tRoot.name = tSource.name + "(Clone)";
            // Place the copy: into the scene (or under the parent), keeping local values unless asked for world ones.
            Transform tTf = tRoot.transform;
            Vector3 tPos = tSource.transform.position; Quaternion tRot = tSource.transform.rotation;
            Engine.SetScene(tRoot, aParent != null ? aParent.gameObject._scene : Engine.ActiveScene);
            if (aParent != null) { tTf._parent = aParent; aParent._children.Add(tTf); }
            else tRoot._scene.roots.Add(tRoot);
            if (aWorldStays && aParent != null && !(tTf is RectTransform)) { tTf.position = tPos; tTf.rotation = tRot; }
            Engine.ActivityChanged(tRoot, false);
            return aOriginal is GameObject ? (Object)tRoot : tMap[aOriginal];
        }

        static GameObject MakeObjects(GameObject aSource, Dictionary<Object, Object> aMap)
        {
            bool tRect = aSource.transform is RectTransform;
            GameObject g = new GameObject(aSource.name, tRect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            g._activeSelf = aSource._activeSelf; g.tag = aSource.tag;
            aMap[aSource] = g;
            aMap[aSource.transform] = g.transform;
            foreach (Component c in aSource._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = g;
                g._components.Add(n);
                aMap[c] = n;
            }
            foreach (Transform t in aSource.transform._children)
            {
                GameObject tChild = MakeObjects(t.gameObject, aMap);
                tChild.transform._parent = g.transform;
                g.transform._children.Add(tChild.transform);
            }
            return g;
        }

        // Unity's serialized fields, base class first (JsonUtility's too).
        internal static FieldInfo[] Fields(Type aType)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(aType, out FieldInfo[] f)) return f;
                List<FieldInfo> tList = new List<FieldInfo>();
                for (Type t = aType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    tList.InsertRange(0, t.GetFields(FIELDS).Where(x => !x.IsInitOnly && !x.IsNotSerialized && (x.IsPublic || x.IsDefined(typeof(SerializeField), true))));
                return _fields[aType] = tList.ToArray();
            }
        }

        static void CopyFields(object aFrom, object aTo, Dictionary<Object, Object> aMap)
        {
            foreach (FieldInfo f in Fields(aFrom.GetType()))
            {
                if (!Serializable(f.FieldType)) continue;
                f.SetValue(aTo, CopyValue(f.GetValue(aFrom), f.FieldType, aMap));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            // Any struct passes here even without [Serializable], unlike Unity, which serializes,
            // and so copies, only custom structs and classes marked with that attribute.
            return t.IsSerializable || t.IsValueType;
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> aMap)
        {
            // A null field stays null in the copy, unlike Unity's serializer, which keeps no null
            // for a serializable custom class, array or list and gives the copy a new instance or
            // an empty collection there.
            if (v == null) return null;
            if (v is Object o) return aMap.TryGetValue(o, out Object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), aMap), i);
                return n;
            }
            if (v is IList l)
            {
                IList n = (IList)Activator.CreateInstance(t);
                Type tElem = t.GetGenericArguments()[0];
                foreach (object e in l) n.Add(CopyValue(e, tElem, aMap));
                return n;
            }
            // Engine structs (Vector3, Color, ...) are plain values; the rest are copied field by field.
            if (t.IsValueType && v.GetType().Namespace?.StartsWith("UnityEngine") == true) return v;
            object c = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, c, aMap);
            return c;
        }
    }
}
