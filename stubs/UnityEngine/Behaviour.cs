// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A component that can be switched on and off. A disabled script gets no Update; switching calls OnEnable/OnDisable.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                World.EnabledChanged(this);
            }
        }

        /// <summary>Enabled and on an active object.</summary>
        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }
}
