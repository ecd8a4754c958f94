// Stand-in for Unity's Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value) return;
                m_bEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_bEnabled && m_GameObject.activeInHierarchy; } }
    }
}
