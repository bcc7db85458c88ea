/*
 * Fills the failed-level screen and runs its tweens. Init finds the children by index once. Show
 * writes the level and score, plays the fail tween only on a first show and starts the
 * retry-button tween every time. UpdateRuby can run before Init because it finds its text itself.
 * StopAllTween kills whichever stored tweens exist.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DORLAVIA
{
    /// <summary>
    /// Result screen for a failed level: level, score and rubies, with the fail and retry button
    /// tweens.
    /// </summary>
    public class LevelFailUI : MonoBehaviour
    {
        private RectTransform m_FailImg;
        private Text m_Ruby;
        private Text m_Level;
        private Text m_Score;
        private RectTransform m_RetryBtn;
        private IapRemoveAdsPanel m_RemoveAds;
        private Tween m_FailTween;
        private Tween m_ButtonTween;

        /// <summary>
        /// Must run before Show, which uses the references found here by child index.
        /// </summary>
        public void Init()
        {
            // The layout under child 0 is: 0 fail image, 1 ruby panel with its text at child 1, 2
            // level, 3 score, 4 retry button, 5 remove-ads panel.
            Transform des = transform.GetChild(0);
            m_FailImg = des.GetChild(0).GetComponent<RectTransform>();
            m_Ruby = des.GetChild(1).GetChild(1).GetComponent<Text>();
            m_Level = des.GetChild(2).GetComponent<Text>();
            m_Score = des.GetChild(3).GetComponent<Text>();
            m_RetryBtn = des.GetChild(4).GetComponent<RectTransform>();
            m_RemoveAds = des.GetChild(5).GetComponent<IapRemoveAdsPanel>();
            m_RemoveAds.Init();
        }

        public void Show(int level, int score, bool isReshow = false)
        {
            m_Level.text = level.ToString();
            m_Score.text = score.ToString();
            if (!isReshow)
            {
                m_FailTween = GeneralTween.TweeningFail(m_FailImg);
            }
            m_ButtonTween = GeneralTween.TweeningButton(m_RetryBtn, Vector3.one);
        }

        public void UpdateRuby(int value)
        {
            if (m_Ruby == null)
            {
                // Same path as in Init, so the ruby text can be set before Init.
                m_Ruby = transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Text>();
            }
            m_Ruby.text = RubyFormat.GetRubyFormat(value);
        }

        public void StopAllTween()
        {
            // Both tweens are null until Show has run, hence the checks.
            if (m_FailTween != null)
            {
                m_FailTween.Kill();
            }
            if (m_ButtonTween != null)
            {
                m_ButtonTween.Kill();
            }
        }

        public void ShowRemoveAdsBtn(bool isShow)
        {
            m_RemoveAds.gameObject.SetActive(isShow);
        }
    }
}
