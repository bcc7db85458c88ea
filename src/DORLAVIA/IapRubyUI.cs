/*
 * Shows one serialized IapItem as a ruby offer: the ruby count and a price on a buy button that
 * raises IAP_RUBY_CLICK with the item. SetData sets up the view on its first call and shows the
 * item's price after a "$"; SetLocalizedPrice later overwrites it with the service's localized
 * string. The font-size helpers expose and set the price label's size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class IapRubyUI : MonoBehaviour
    {
        [SerializeField] private IapItem m_IapItem;
        private Text m_Ruby;
        private Text m_Price;
        private bool m_IsInit;
        private EventController m_EventController;
        private Button m_BuyBtn;

        private void Init()
        {
            if (m_IsInit)
            {
                return;
            }

            m_IsInit = true;
            // The ruby count is the first child of child 1, the button is child 2, and the price
            // label is the button's first child; child 0 is not read.
            m_Ruby = transform.GetChild(1).GetChild(0).GetComponent<Text>();
            m_BuyBtn = transform.GetChild(2).GetComponent<Button>();
            m_Price = m_BuyBtn.transform.GetChild(0).GetComponent<Text>();
            m_EventController = FindObjectOfType<EventController>();
            // Reached only on the first Init, so OnClickBuy is registered a single time.
            m_BuyBtn.onClick.AddListener(OnClickBuy);
        }

        public void SetData()
        {
            Init();
            m_Ruby.text = m_IapItem.Ruby.ToString();
            m_Price.text = "$" + m_IapItem.Price;
        }

        private void OnClickBuy()
        {
            m_EventController.RaiseEvent(GameEvent.IAP_RUBY_CLICK, m_IapItem);
        }

        public void SetLocalizedPrice()
        {
            // m_Price is set only by Init, so SetData must have been called before this or the
            // font-size helpers.
            m_Price.text = ServicesManager.IAP().GetLocalizePrice(m_IapItem.Id);
        }

        public int GetBestFitSize()
        {
            // Falls back to the set fontSize when the cached generator reports no best-fit size.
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
            // Best fit is disabled first so the fixed size sticks.
            m_Price.resizeTextForBestFit = false;
            m_Price.fontSize = value;
        }
        public void SetGenerationSettings(TextGenerator textGenerator)
        {
            // Fills the given generator with a best-fit pass from 0 to 80 over the label's rect
            // and text; the label keeps its own settings.
            TextGenerationSettings settings = m_Price.GetGenerationSettings(m_Price.rectTransform.rect.size);
            settings.resizeTextForBestFit = true;
            settings.resizeTextMinSize = 0;
            settings.resizeTextMaxSize = 80;
            textGenerator.Populate(m_Price.text, settings);
        }
    }
}
