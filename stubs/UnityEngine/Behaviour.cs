// Stand-in for the Unity engine's Behaviour: a component that can be enabled (OnEnable/OnDisable on change).
namespace UnityEngine
{
    /// <summary>
    /// Toggling enabled sends OnEnable or OnDisable through EngineHost, but only for an awoken,
    /// active object in the scene.
    /// </summary>
    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken, enableSent, started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (go != null && awoken && !destroyed && go.activeInHierarchy && !go.IsAsset)
                {
                    if (value)
                        EngineHost.SendEnable(this);
                    else
                        EngineHost.SendDisable(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && go.activeInHierarchy; } }
    }
}
