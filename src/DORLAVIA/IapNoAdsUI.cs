/*
 * Binds one serialized IapItem to a name label, a price label and a buy button, and raises
 * IAP_NOADS_CLICK with that item on click. SetData sets up the view on its first call and shows
 * the item's own price after a "$"; SetLocalizedPrice later swaps in the service's string. The
 * font-size helpers report the price label's best-fit size and can fix a size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class IapNoAdsUI : MonoBehaviour
    {
        [SerializeField] private IapItem m_NoAdsItem;
        private Text m_NameIAP;
        private Text m_Price;
        private Button m_BuyBtn;
        private bool m_IsInit;
        private EventController m_EventController;

        private void Init()
        {
            if (m_IsInit)
            {
                return;
            }

            m_IsInit = true;

            // Child 0 is not read; the name is child 1, the button child 2, and the price label
            // the button's first child.
            m_NameIAP = transform.GetChild(1).GetComponent<Text>();
            m_BuyBtn = transform.GetChild(2).GetComponent<Button>();
            m_Price = m_BuyBtn.transform.GetChild(0).GetComponent<Text>();
            m_EventController = FindObjectOfType<EventController>();
            m_BuyBtn.onClick.AddListener(OnClickBuy);
        }

        public void SetData()
        {
            Init();
            m_NameIAP.text = m_NoAdsItem.Name;
            m_Price.text = "$" + m_NoAdsItem.Price;
        }

        private void OnClickBuy()
        {
            m_EventController.RaiseEvent(GameEvent.IAP_NOADS_CLICK, m_NoAdsItem);
        }

        public void SetLocalizedPrice()
        {
            // This and the font-size helpers need SetData to have run first, since m_Price is only
            // assigned in Init.
            m_Price.text = ServicesManager.IAP().GetLocalizePrice(m_NoAdsItem.Id);
        }

        public int GetBestFitSize()
        {
            // Zero means the cached generator holds no best-fit size, so the label's set fontSize
            // is returned instead.
            if (m_Price.cachedTextGenerator.fontSizeUsedForBestFit > 0)
            {
                return m_Price.cachedTextGenerator.fontSizeUsedForBestFit;
            }
            else
            {
                return m_Price.fontSize;
            }
        }

        public int GetLengthPrice()
        {
            return m_Price.text.Length;
        }
        public void SetFontSize(int value)
        {
            // Best fit is switched off first, or the label's own resizing would override the fixed
            // size.
            m_Price.resizeTextForBestFit = false;
            m_Price.fontSize = value;
        }
        public void SetGenerationSettings(TextGenerator textGenerator)
        {
            // Runs best fit from 0 to 80 on the passed generator against the label's current rect
            // and text, leaving the label itself unchanged; the caller reads the result from that
            // generator.
            TextGenerationSettings settings = m_Price.GetGenerationSettings(m_Price.rectTransform.rect.size);
            settings.resizeTextForBestFit = true;
            settings.resizeTextMinSize = 0;
            settings.resizeTextMaxSize = 80;
            textGenerator.Populate(m_Price.text, settings);
        }

    }
}
