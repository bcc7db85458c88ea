/*
 * Shows the on-state object when sound is enabled and the off-state object otherwise, keeping
 * exactly one of them active.
 */
using UnityEngine;
namespace DORLAVIA
{
    public class ButtonSound : MonoBehaviour
    {
        [SerializeField] private GameObject m_OnState;
        [SerializeField] private GameObject m_OffState;
        public void SetState(bool isSound)
        {
            m_OnState.SetActive(isSound);
            m_OffState.SetActive(!isSound);
        }
    }
}
