// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine not available here): owner access,
// component lookups, enabled with OnEnable/OnDisable, coroutines and Invoke run by EngineHost's loop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner = EngineHost.constructingFor;
        internal bool awoken, started, enabledNow;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; EngineHost.Refresh(this); }
        }
        public bool isActiveAndEnabled => enabledFlag && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = EngineHost.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return EngineHost.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.methodName == methodName);
        /// <summary>
        /// Unity also stops by the returned Coroutine; here only the name or the enumerator works.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c.root == routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

        /// <summary>
        /// CancelInvoke, InvokeRepeating and IsInvoking, which Unity has, are absent here.
        /// </summary>
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
    }
}
