// Stand-in for UnityEngine.JsonUtility: Newtonsoft with Unity's serializer rules (fields only, public or [SerializeField]).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MAX_DEPTH = 10;
        [ThreadStatic] static int _depth;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            // Unity skips values of the wrong type instead of failing.
            Error = (s, e) => e.ErrorContext.Handled = true,
        });

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            // Unity throws an ArgumentException here for engine objects other than MonoBehaviour
            // and ScriptableObject. This stub has no such check and writes the serializable fields
            // of any object it is given.
            StringWriter tText = new StringWriter();
            using (JsonTextWriter w = new JsonTextWriter(tText) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                _depth = 0;
                _serializer.Serialize(w, obj);
            }
            return tText.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity throws ArgumentNullException for a null type. Here a null type reaches
            // type.IsAbstract and gives a NullReferenceException instead.
            if (type.IsAbstract || type.IsSubclassOf(typeof(Object))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object tObj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, tObj);
            return tObj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            // Unity also refuses engine objects other than MonoBehaviour and ScriptableObject at
            // this point, with an ArgumentException. This stub populates any non-null object.
            JToken tRoot;
            try { tRoot = JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(tRoot is JObject)) throw new ArgumentException("JSON must represent an object type.");
            using (JsonReader r = tRoot.CreateReader()) _serializer.Populate(r, objectToOverwrite);
        }

        // Unity's serialized fields (see Cloner) of the types it writes.
        static FieldInfo[] Fields(Type aType)
        {
            lock (_fields) return _fields.TryGetValue(aType, out FieldInfo[] f) ? f : _fields[aType] = Cloner.Fields(aType).Where(x => Supported(x.FieldType, true)).ToArray();
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // Object references are left out (Unity would write {"instanceID":n}, which has no meaning in a file).
        static bool Supported(Type t, bool aCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            Type tElem = Element(t);
            if (tElem != null) return aCollection && (!t.IsArray || t.GetArrayRank() == 1) && Supported(tElem, false);
            return IsCustom(t);
        }

        static bool IsCustom(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        // What Unity writes for a null field and makes on reading: "" for strings, empty lists, default objects (to a depth of 10).
        static object Default(Type t, int aDepth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (!t.IsValueType && aDepth >= MAX_DEPTH) return null;
            object o = Activator.CreateInstance(t, true);
            if (IsCustom(t)) Fill(o, aDepth + 1);
            return o;
        }

        // After reading: null lists and objects (and null objects in lists) are made, as Unity's serializer has no null for them.
        static void Fill(object o, int aDepth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, Default(f.FieldType, aDepth));
                else if (v is IList l && Element(f.FieldType) is Type e && !e.IsValueType && IsCustom(e))
                    for (int i = 0; i < l.Count; i++) if (l[i] == null) l[i] = Default(e, aDepth);
            }
        }

        class UnityResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = p.Writable = true;
                p.Ignored = false;
                p.Converter = null;
                p.ValueProvider = new NullToDefault(p.ValueProvider, ((FieldInfo)member).FieldType);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                c.OnSerializingCallbacks.Add((o, ctx) => _depth++);
                c.OnSerializedCallbacks.Add((o, ctx) => _depth--);
                c.OnDeserializedCallbacks.Add((o, ctx) => Fill(o, 0));
                return c;
            }
        }

        class NullToDefault : IValueProvider
        {
            readonly IValueProvider _inner;
            readonly Type _type;
            public NullToDefault(IValueProvider aInner, Type aType) { _inner = aInner; _type = aType; }
            public object GetValue(object target) => _inner.GetValue(target) ?? Default(_type, _depth);
            public void SetValue(object target, object value) => _inner.SetValue(target, value);
        }
    }
}
