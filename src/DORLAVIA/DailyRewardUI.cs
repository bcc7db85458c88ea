/*
 * Shows one daily reward cell: an icon chosen by reward type, the amount, a claimed overlay and a
 * claim animation. Child references are resolved once, on the first SetData. SetData shows either
 * the icon or a separate big-ruby object. PlayClaimEffect shows the overlay, shrinks the tick into
 * place and then waits half a real-time second before calling back, so it must follow SetData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace DORLAVIA
{
    public class DailyRewardUI : MonoBehaviour
    {
        private Image m_Icon;
        private Text m_Amount;
        private GameObject m_Claimed;
        private Transform m_ClaimedTick;
        private bool m_IsInit;
        private GameObject m_BigRuby;

        [SerializeField] private Sprite m_RubyIc;
        [SerializeField] private Sprite m_LightningIc;
        [SerializeField] private Sprite m_AddballIc;
        [SerializeField] private Sprite m_UndoIc;
        [SerializeField] private Sprite m_BigRubyIc;
        /// <summary>
        /// Relies on the layout: 0 icon, 1 amount, 2 claimed overlay with the tick as its first
        /// child, 3 big ruby.
        /// </summary>
        void Init()
        {
            if(m_IsInit)
            {
                return;
            }
            m_IsInit = true;
            m_Icon = transform.GetChild(0).GetComponent<Image>();
            m_Amount = transform.GetChild(1).GetComponent<Text>();
            m_Claimed = transform.GetChild(2).gameObject;
            m_ClaimedTick = m_Claimed.transform.GetChild(0);
            m_BigRuby = transform.GetChild(3).gameObject;
            // Runs after the lookups above, so their indices stay valid. The big ruby then renders
            // above the icon but below the amount text.
            m_BigRuby.transform.SetSiblingIndex(1);
        }
        public void SetData(Reward reward, bool isClaimed, bool isBigRuby)
        {
            Init();
            m_Amount.text = "X " + reward.Amount;
            // Resetting these on every call stops a reused cell from keeping the previous reward's
            // visuals.
            m_Icon.gameObject.SetActive(true);
            m_BigRuby.gameObject.SetActive(false);
            // For a type not listed here, the previous sprite stays.
            switch (reward.type)
            {
                case RewardType.Ruby:
                    {
                        if(!isBigRuby)
                        {
                            m_Icon.sprite = m_RubyIc;
                        }
                        else
                        {
                            m_Icon.sprite = m_BigRubyIc;
                            // For a big ruby the sprite is still assigned, but the icon is hidden
                            // and the separate object is shown instead.
                            m_Icon.gameObject.SetActive(false);
                            m_BigRuby.SetActive(true);
                        }
                        break;
                    }
                case RewardType.AddBall:
                    {
                        m_Icon.sprite = m_AddballIc;
                        break;
                    }
                case RewardType.Lightning:
                    {
                        m_Icon.sprite = m_LightningIc;
                        break;
                    }
                case RewardType.Undo:
                    {
                        m_Icon.sprite = m_UndoIc;
                        break;
                    }
            }
            // SetNativeSize sizes the icon to the sprite's pixels, and the scale below then
            // shrinks it. A 200 px sprite shows at 100 at 0.5, or at 50 at 0.25.
            m_Icon.SetNativeSize();
            m_Claimed.SetActive(isClaimed);
            if (isBigRuby)
            {
                m_Icon.transform.localScale = Vector3.one * 0.25f;
            }
            else
            {
                m_Icon.transform.localScale = Vector3.one * 0.5f;
            }

        }

        public void PlayClaimEffect(System.Action showDoneCallback)
        {
            m_Claimed.SetActive(true);
            m_ClaimedTick.gameObject.SetActive(true);
            m_ClaimedTick.localScale = Vector3.one * 1.5f;
            // The tick starts at 1.5 and eases down to 1 over 0.5 s.
            m_ClaimedTick.DOScale(Vector3.one, 0.5f).SetEase(Ease.InQuint).OnComplete(() =>
            {
                StartCoroutine(IE_DelayCallback(showDoneCallback));
            });
        }

        IEnumerator IE_DelayCallback(System.Action callback)
        {
            // A realtime wait still completes when Time.timeScale is 0. The callback comes about 1
            // s after PlayClaimEffect is called.
            yield return new WaitForSecondsRealtime(0.5f);
            if(callback != null)
            {
                callback();
            }
        }
    }
}
