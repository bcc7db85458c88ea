/*
 * Shows one ball's stats, its price and a buy or select button as an item in a list. Child
 * references are found by hierarchy position on the first SetData. A click forwards this item to
 * the scene's EventController as SHOP_BALL_CLICK. SetState switches between the locked and
 * unlocked visuals and sets whether the button can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DORLAVIA
{
    public class BallUI: MonoBehaviour
    {
        
        private Text m_Speed;
        private Text m_Size;
        private Text m_BallCount;
        private Text m_Skill;
        private Text m_Price;
        private Button m_BuyBtn;
        private GameObject m_LockState;
        private GameObject m_UnlockState;

        private bool m_IsInit;
        private EventController m_EventController;
        /// <summary>
        /// Relies on a fixed layout. Child 1 holds four text rows in order, and child 2 is the
        /// button, whose children are the lock state (holding the price text) and the unlock state.
        /// </summary>
        void Init()
        {
            if(m_IsInit)
            {
                return;
            }
            m_IsInit = true;
            Transform des = transform.GetChild(1);
            m_Speed = des.GetChild(0).GetComponent<Text>();
            m_Size = des.GetChild(1).GetComponent<Text>();
            m_BallCount = des.GetChild(2).GetComponent<Text>();
            m_Skill = des.GetChild(3).GetComponent<Text>();
            
            m_BuyBtn = transform.GetChild(2).GetComponent<Button>();
            m_LockState = m_BuyBtn.transform.GetChild(0).gameObject;
            m_UnlockState = m_BuyBtn.transform.GetChild(1).gameObject;
            m_Price = m_LockState.transform.GetChild(0).GetComponent<Text>();
            // The m_IsInit guard means the listener is added only once, so repeated SetData calls
            // do not stack handlers.
            m_BuyBtn.onClick.AddListener(OnBuyClick);
            // If the scene has no EventController, this is null and clicks do nothing.
            m_EventController = FindObjectOfType<EventController>();
        }

        public void SetData(BallInfo ballInfo)
        {
            Init();
            m_Speed.text = "Speed: " + ballInfo.Speed + "mm/s";
            m_Size.text = "Size: " + ballInfo.Size + "mm";
            m_BallCount.text = "Bonus: +" + ballInfo.BallCount;
            m_Skill.text = "Skill: None";
            m_Price.text = ballInfo.Price.ToString();
        }

        /// <summary>
        /// Does not call Init, so SetData must run first. The button is disabled only when the ball
        /// is both unlocked and in use; a locked item stays clickable.
        /// </summary>
        public void SetState(bool isUnlock,bool isUsing)
        {
            m_LockState.SetActive(!isUnlock);
            m_UnlockState.SetActive(isUnlock);
            if(isUnlock && isUsing)
            {
                m_BuyBtn.interactable = false;
            }
            else
            {
                m_BuyBtn.interactable = true;
            }
        }

        void OnBuyClick()
        {
            if(m_EventController != null)
            {
                // Passing this lets the receiver tell which item was clicked.
                m_EventController.RaiseEvent(GameEvent.SHOP_BALL_CLICK,this);
            }
        }
    }
}
