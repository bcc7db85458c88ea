using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// The danger warning shown over the play area; it starts hidden.
    /// </summary>
    public class WarningEffect : MonoBehaviour
    {
        private WarningConfig m_Config;

        public void Init(WarningConfig config)
        {
            m_Config = config;
            gameObject.SetActive(false);
        }
    }
}
