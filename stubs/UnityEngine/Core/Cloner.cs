// Stand-in for Unity's Instantiate copy (engine not available here): copies a hierarchy into the scene,
// one new component per component, serialized fields copied, inner references pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            GameObject root = Build(src, map, pairs);
            foreach (Component c in pairs) CopyFields(c, map[c], c.GetType(), map, 0);
            root.name = src.name + "(Clone)";
            Transform t = root.transform, st = src.transform;
            if (pose != null) { t.localPosition = pose.Value.pos; t.localRotation = pose.Value.rot; }
            else if (parent == null || worldStays) { t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale; }
            if (parent == null || parent.gameObject.inScene) EngineHost.MarkScene(root);
            if (parent != null) t.SetParent(parent, worldStays);
            EngineHost.Refresh(root);
            return (Object)map[original];
        }

        static GameObject Build(GameObject src, Dictionary<object, object> map, List<Component> pairs)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = go;
            if (src.transform is RectTransform sr) ((RectTransform)go.AddComponent(typeof(RectTransform))).sizeDelta = sr.sizeDelta;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = go.AttachNew(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                map[c] = n;
                pairs.Add(c);
            }
            foreach (Transform child in st.children)
            {
                Transform ct = Build(child.gameObject, map, pairs).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return go;
        }

        // Engine types copy all their fields; game types only what Unity serializes (public or [SerializeField]).
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type k = type; k != null && k != typeof(object) && k != typeof(MonoBehaviour) && k != typeof(Behaviour)
                 && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
            {
                bool all = k.Assembly == engine;
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    if (f.IsNotSerialized) continue;
                    if (!all && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, depth));
                }
            }
        }

        /// <summary>
        /// Delegate fields and nested containers (an array or List whose elements are arrays or
        /// Lists) count as serialized here and are copied; Unity serializes neither, so its
        /// Instantiate leaves such fields as the new object was constructed.
        /// </summary>
        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || (t.IsArray && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || DeepCopied(t);

        static bool DeepCopied(Type t) =>
            (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.FullName ?? "").StartsWith("System.");

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (Delegate part in d.GetInvocationList())
                    r = Delegate.Combine(r, part.Target != null && map.TryGetValue(part.Target, out object nt)
                        ? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part);
                return r;
            }
            Type t = v.GetType();
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                return n;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object n = Activator.CreateInstance(t);
                if (v is IDictionary dict)
                    foreach (DictionaryEntry e in dict) ((IDictionary)n)[Copy(e.Key, map, depth)] = Copy(e.Value, map, depth);
                else
                    foreach (object e in (IList)v) ((IList)n).Add(Copy(e, map, depth));
                return n;
            }
            if (!DeepCopied(t) || (t.IsValueType && t.Assembly == engine) || depth > 10) return v;
            object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }

        // Like Unity, a type without a parameterless constructor is made without one (base constructors still run).
        internal static object New(Type t)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (t.GetConstructor(any, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            object o = RuntimeHelpers.GetUninitializedObject(t);
            Type b = t.BaseType;
            while (b.GetConstructor(any, null, Type.EmptyTypes, null) == null) b = b.BaseType;
            b.GetConstructor(any, null, Type.EmptyTypes, null).Invoke(o, null);
            return o;
        }

        // Unity's serializer never leaves a serialized field null: strings "", arrays and lists empty, [Serializable] objects made.
        internal static object Defaults(object o, Type type, int depth)
        {
            for (Type k = type; k != null && k.Assembly != engine && k != typeof(object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || ft.IsValueType || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) continue;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && Serialized(ft)) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serialized(ft)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (DeepCopied(ft) && depth < 7) f.SetValue(o, Defaults(New(ft), ft, depth + 1));
                }
            return o;
        }
    }
}
