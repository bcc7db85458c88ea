/*
 * Shows one serialized IapItem as a pack: its name, four item counts and a price on a buy button
 * that raises IAP_PACK_CLICK with the item. SetData sets up the view on its first call and writes
 * the item's own price after a "$", while SetLocalizedPrice replaces it with the string from
 * ServicesManager.IAP(). The font-size helpers let a caller read the price label's best-fit size,
 * run best fit on a separate generator, and then fix a size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class IapPackUI : MonoBehaviour
    {
        [SerializeField] private IapItem m_IapItem;
        private Text m_Name;
        private Text m_Diamond;
        private Text m_Lightning;
        private Text m_AddBall;
        private Text m_Undo;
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
            // Child 1 is not read; the name is child 0, the four count rows sit under child 2 with
            // the label as each row's second child, and the button is child 3.
            m_Name = transform.GetChild(0).GetComponent<Text>();
            Transform content = transform.GetChild(2);
            m_Diamond = content.GetChild(0).GetChild(1).GetComponent<Text>();
            m_Lightning = content.GetChild(1).GetChild(1).GetComponent<Text>();
            m_AddBall = content.GetChild(2).GetChild(1).GetComponent<Text>();
            m_Undo = content.GetChild(3).GetChild(1).GetComponent<Text>();
            m_BuyBtn = transform.GetChild(3).GetComponent<Button>();
            m_Price = m_BuyBtn.transform.GetChild(0).GetComponent<Text>();
            m_EventController = FindObjectOfType<EventController>();
            // Init returns early after its first run, so the click listener is added only once.
            m_BuyBtn.onClick.AddListener(OnClickBuy);
        }

        public void SetData()
        {
            Init();
            m_Name.text = m_IapItem.Name;
            // Counts are written as bare numbers, without the "x " prefix that EffectPack uses.
            m_Diamond.text = m_IapItem.Ruby.ToString();
            m_Lightning.text = m_IapItem.Lightning.ToString();
            m_AddBall.text = m_IapItem.AddBall.ToString();
            m_Undo.text = m_IapItem.Undo.ToString();
            m_Price.text = "$" + m_IapItem.Price;
        }

        private void OnClickBuy()
        {
            m_EventController.RaiseEvent(GameEvent.IAP_PACK_CLICK, m_IapItem);
        }

        public void SetLocalizedPrice()
        {
            // Needs SetData to have run first, because m_Price is only assigned inside Init; the
            // same holds for the font-size helpers below.
            m_Price.text = ServicesManager.IAP().GetLocalizePrice(m_IapItem.Id);
        }

        public int GetBestFitSize()
        {
            // A zero best-fit size means none was computed, so the label's configured fontSize is
            // used instead.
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
            // Turning best fit off keeps the label from resizing away from the chosen size.
            m_Price.resizeTextForBestFit = false;
            m_Price.fontSize = value;
        }
        public void SetGenerationSettings(TextGenerator textGenerator)
        {
            // Best fit is tried between 0 and 80 for the current price text in the label's rect;
            // only the passed generator is filled, so read the size from its
            // fontSizeUsedForBestFit.
            TextGenerationSettings settings = m_Price.GetGenerationSettings(m_Price.rectTransform.rect.size);
            settings.resizeTextForBestFit = true;
            settings.resizeTextMinSize = 0;
            settings.resizeTextMaxSize = 80;
            textGenerator.Populate(m_Price.text, settings);
        }
    }
}
