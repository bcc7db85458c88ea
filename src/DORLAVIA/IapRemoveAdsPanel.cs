/*
 * Turns this object's own Button into a buy button that raises IAP_NOADS_CLICK with its serialized
 * item. Init must run once before clicks are handled, because it adds the listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class IapRemoveAdsPanel : MonoBehaviour
    {
        [SerializeField] private IapItem m_RemoveAds;
        private Button m_BuyBtn;
        private EventController m_EventController;

        public void Init()
        {
            m_BuyBtn = GetComponent<Button>();
            m_EventController = FindObjectOfType<EventController>();
            m_BuyBtn.onClick.AddListener(OnClickBuyBtn);
        }

        private void OnClickBuyBtn()
        {
            m_EventController.RaiseEvent(GameEvent.IAP_NOADS_CLICK, m_RemoveAds);
        }
    }
}
