/*
 * Shows one reward as an icon picked by RewardType beside an amount label, and hides it again.
 * Show sets itself up on first use, so no separate setup call is needed.
 */
using UnityEngine;
using UnityEngine.UI;
using Archon.SwissArmyLib.Coroutines;

namespace DORLAVIA
{
    public class EffectReward : MonoBehaviour
    {
        [SerializeField] private Sprite m_Ruby;
        [SerializeField] private Sprite m_Lightning;
        [SerializeField] private Sprite m_AddBall;
        [SerializeField] private Sprite m_Undo;

        private Image m_Type;
        private Text m_Amount;
        /// <summary>
        /// Lets Init do its child lookups only once, however often Show runs.
        /// </summary>
        private bool m_IsInit;

        private void Init()
        {
            if (m_IsInit)
            {
                return;
            }

            m_IsInit = true;
            Transform content = transform.GetChild(0);
            // The icon is the first child and the amount label the second child of this object's
            // first child.
            m_Type = content.GetChild(0).GetComponent<Image>();
            m_Amount = content.GetChild(1).GetComponent<Text>();
        }

        public void Show(RewardType type, int amount)
        {
            Init();
            gameObject.SetActive(true);
            m_Amount.text = "x " + amount;
            m_Type.sprite = GetRewardIcByType(type);
        }

        private Sprite GetRewardIcByType(RewardType type)
        {
            switch (type)
            {
                case RewardType.Ruby:
                    return m_Ruby;
                case RewardType.Lightning:
                    return m_Lightning;
                case RewardType.AddBall:
                    return m_AddBall;
                case RewardType.Undo:
                    return m_Undo;
            }

            // Any RewardType not matched above falls back to the ruby sprite.
            return m_Ruby;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
