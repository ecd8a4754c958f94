// Stand-in for Unity's Coroutine and yield instructions: an IEnumerator stepped by the frame loop, with nested routines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Root;
        internal string m_sMethod;
        internal bool m_bDone;
        internal MonoBehaviour m_Owner;
        Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        float m_fWaitUntil = -1;
        Coroutine m_WaitFor;
        WWW m_WWW;
        internal bool m_bEndOfFrame;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            m_Root = routine;
            m_Owner = owner;
            m_Stack.Push(routine);
            m_sMethod = Engine.RoutineName(routine);
        }

        internal bool Ready(bool bEndOfFrame)
        {
            if (m_bDone) return false;
            if (m_bEndOfFrame != bEndOfFrame) return false;
            if (m_WaitFor != null && !m_WaitFor.m_bDone) return false;
            if (m_WWW != null && !m_WWW.isDone) return false;
            if (m_fWaitUntil >= 0 && Time.time < m_fWaitUntil) return false;
            return true;
        }

        /// <summary> Runs the routine up to its next yield. </summary>
        internal void Step()
        {
            m_fWaitUntil = -1; m_WaitFor = null; m_WWW = null; m_bEndOfFrame = false;
            while (m_Stack.Count > 0 && !m_bDone)
            {
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                // WaitForFixedUpdate, like null or any other value, resumes on the next frame's
                // coroutine pass; Unity resumes it after the next physics step.
                if (y is WaitForSeconds w) m_fWaitUntil = Time.time + w.m_fSeconds;
                else if (y is Coroutine c) m_WaitFor = c;
                else if (y is WaitForEndOfFrame) m_bEndOfFrame = true;
                else if (y is WWW www) m_WWW = www;
                return;
            }
            m_bDone = true;
        }
    }
}
