// Stand-in for Unity's MonoBehaviour: a script component whose messages the Engine calls by name; Invoke and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [System.NonSerialized] internal bool m_bAwoken;
        [System.NonSerialized] internal bool m_bStarted;
        [System.NonSerialized] internal bool m_bOnEnableCalled;
        [System.NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        [System.NonSerialized] internal List<Engine.Invocation> m_Invokes = new List<Engine.Invocation>();

        /// <summary>
        /// In Unity useGUILayout starts as true. This auto-property starts as false.
        /// </summary>
        public bool useGUILayout { get; set; }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invokes.Add(new Engine.Invocation { m_sMethod = methodName, m_fTime = Time.time + time, m_fRepeat = repeatRate });
        }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.m_sMethod == methodName); }
        public bool IsInvoking() { return m_Invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.m_sMethod == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(routine, this);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return co;
            }
            m_Coroutines.Add(co);
            try { co.Step(); }
            catch (System.Exception e) { co.m_bDone = true; Engine.LogException(e); }
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Engine.Call(this, methodName, value);
            return r is IEnumerator e ? StartCoroutine(e) : null;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines) if (c.m_sMethod == methodName) c.m_bDone = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines) if (c.m_Root == routine) c.m_bDone = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_bDone = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines) c.m_bDone = true; }

        public static void print(object message) { Debug.Log(message); }
    }
}
