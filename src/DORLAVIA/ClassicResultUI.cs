/*
 * Shows a result panel with the best and current scores, the ruby total and a remove-ads button,
 * and runs looping tweens on the retry button and the reward. Init must run before Show and
 * ShowRemoveAdsBtn, because references are found by child index. StopAllTween kills the tweens
 * started by the most recent Show.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DORLAVIA
{
    public class ClassicResultUI : MonoBehaviour
    {
        private Text m_BestTurn;
        private Text m_CurrentTurn;
        private Text m_Ruby;

        private RectTransform m_RetryBtn;
        private RectTransform m_RewardObj;
        private Tween m_ButtonTween;
        private Tween m_RewardTween;
        private float m_RewardYPos;
        private GameObject m_RemoveAds;

        public void Init()
        {
            // Relies on fixed positions under child 0: indices 1, 3, 4, 5, 7 and 9 hold the ruby,
            // best, current, reward, retry and remove-ads elements.
            Transform des = transform.GetChild(0);
            m_Ruby = des.GetChild(1).GetChild(1).GetComponent<Text>();
            m_BestTurn = des.GetChild(3).GetChild(2).GetComponent<Text>();
            m_CurrentTurn = des.GetChild(4).GetChild(1).GetComponent<Text>();
            m_RewardObj = des.GetChild(5).GetChild(1).GetComponent<RectTransform>();
            m_RetryBtn = des.GetChild(7).GetComponent<RectTransform>();
            m_RemoveAds = des.GetChild(9).gameObject;
            m_RemoveAds.GetComponent<IapNoAdsUI>().SetData();
            // The reward's starting Y is stored once, so every Show tweens around the same base
            // position.
            m_RewardYPos = m_RewardObj.anchoredPosition.y;
        }

        public void Show(int best, int score, bool isReshow = false)
        {
            m_BestTurn.text = best.ToString();
            m_CurrentTurn.text = score.ToString();
            m_ButtonTween = GeneralTween.TweeningButton(m_RetryBtn,Vector3.one);
            m_RewardTween = GeneralTween.TweeningReward(m_RewardObj, m_RewardYPos);                
        }

        /// <summary>
        /// Resolves the same path Init uses, so the ruby text can be updated even before Init has
        /// run.
        /// </summary>
        public void UpdateRuby(int value)
        {
            if(m_Ruby == null)
            {
                m_Ruby = transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Text>();
            }
            m_Ruby.text = RubyFormat.GetRubyFormat(value);
        }

        public void StopAllTween()
        {
            if(m_ButtonTween != null)
            {
                m_ButtonTween.Kill();
            }
            if(m_RewardTween != null)
            {
                m_RewardTween.Kill();
            }
        }
        public void ShowRemoveAdsBtn(bool isShow)
        {
            m_RemoveAds.SetActive(isShow);
        }
    }

}
