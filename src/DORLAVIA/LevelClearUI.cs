/*
 * Fills the cleared-level screen and runs its tweens. Init finds every child by index once and
 * hands the effect config to GeneralTween. Show writes the level and score, unlocks the earned
 * stars and starts the tweens. SetReward chooses the gift's icon and text, and AfterShowRewardGO
 * later reveals the amount and animates it. Every tween is stored so StopAllTween can kill it, and
 * ResetStatStar returns the stars to locked before the screen is used again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DORLAVIA
{
    /// <summary>
    /// Result screen for a cleared level: level, score, the stars collected, the reward gift and
    /// rubies, with looping button and reward tweens.
    /// </summary>
    public class LevelClearUI : MonoBehaviour
    {
        [SerializeField] private EffectConfig m_EffectConfig;
        [SerializeField] private Sprite m_RubyIc;
        [SerializeField] private Sprite m_LightningIc;
        [SerializeField] private Sprite m_AddBallIc;
        [SerializeField] private Sprite m_UndoIc;

        private RectTransform m_ClearImg;
        private Text m_Ruby;
        private Text m_Level;
        private Text m_Score;
        private Image[] m_Stars;
        private GameObject m_Gift;
        private RectTransform m_RewardObj;
        private Image m_RewardType;
        private Text m_RewardAmount;
        private RectTransform m_NextBtn;
        private IapRemoveAdsPanel m_RemoveAds;

        private Sprite m_StarLock;
        private Sprite m_StarUnlock;
        private Tween m_ClearTween;
        private Tween m_ButtonTween;
        private Tween m_RewardTween;
        /// <summary>
        /// One slot per star, sized in Init from the star container's child count.
        /// </summary>
        private Tween[] m_StarTweens;
        /// <summary>
        /// The reward object's starting y, passed to each reward tween.
        /// </summary>
        private float m_RewardYPos;

        /// <summary>
        /// Must run before Show, which uses the references found here by child index.
        /// </summary>
        public void Init(Sprite starLock, Sprite starUnlock)
        {
            m_StarLock = starLock;
            m_StarUnlock = starUnlock;
            GeneralTween.SetConfig(m_EffectConfig);

            // The layout under child 0 is: 0 clear image, 1 ruby panel with its text at child 1, 2
            // level, 3 score, 4 stars, 5 gift, 6 next button, 7 remove-ads panel. Reordering these
            // children breaks every lookup here.
            Transform des = transform.GetChild(0);
            m_ClearImg = des.GetChild(0).GetComponent<RectTransform>();
            m_Ruby = des.GetChild(1).GetChild(1).GetComponent<Text>();
            m_Level = des.GetChild(2).GetComponent<Text>();
            m_Score = des.GetChild(3).GetComponent<Text>();
            Transform stars = des.GetChild(4);
            // The number of stars comes from the hierarchy, not from code.
            m_Stars = new Image[stars.childCount];
            m_StarTweens = new Tween[stars.childCount];
            for (int i = 0; i < m_Stars.Length; i++)
            {
                m_Stars[i] = stars.GetChild(i).GetComponent<Image>();
            }
            // The gift holds the reward that the gift box gives: its icon and amount.
            m_Gift = des.GetChild(5).gameObject;
            m_RewardObj = m_Gift.transform.GetChild(0).GetComponent<RectTransform>();
            m_RewardType = m_RewardObj.GetComponent<Image>();
            m_RewardAmount = m_Gift.transform.GetChild(1).GetComponent<Text>();
            m_NextBtn = des.GetChild(6).GetComponent<RectTransform>();
            m_RemoveAds = des.GetChild(7).GetComponent<IapRemoveAdsPanel>();
            m_RemoveAds.Init();
            // Read once here, before any reward tween has moved the object.
            m_RewardYPos = m_RewardObj.anchoredPosition.y;
        }

        /// <summary>
        /// A reshow puts the stars back without playing their tweens again.
        /// </summary>
        public void Show(int level, int score, int starCount, bool isShowGift, bool isReshow = false)
        {
            m_Level.text = level.ToString();
            m_Score.text = score.ToString();
            // Lights min(starCount, star slots) stars. With 3 slots and starCount 2, stars 0 and 1
            // get the unlocked sprite; a starCount of 0 or less lights none. Stars beyond the
            // count are left as they were, which is why ResetStatStar runs between uses.
            for (int i = 0; i < m_Stars.Length && i < starCount; i++)
            {
                m_Stars[i].sprite = m_StarUnlock;
                if (!isReshow)
                {
                    // Stored by index so StopAllTween can kill it.
                    m_StarTweens[i] = GeneralTween.TweeningStarClear(m_Stars[i].transform);
                }
            }
            m_Gift.SetActive(isShowGift);
            // The amount stays hidden until AfterShowRewardGO.
            m_RewardAmount.gameObject.SetActive(false);
            if (!isReshow)
            {
                m_ClearTween = GeneralTween.TweeningClear(m_ClearImg);
            }
            // Unlike the clear and star tweens, this one starts on a reshow as well.
            m_ButtonTween = GeneralTween.TweeningButton(m_NextBtn, Vector3.one);
        }

        /// <summary>
        /// Sets the reward the gift gives; it shows once the reward animation is done.
        /// </summary>
        public void SetReward(RewardType type, int amount)
        {
            switch (type)
            {
                case RewardType.Lightning:
                    m_RewardType.sprite = m_LightningIc;
                    break;
                case RewardType.AddBall:
                    m_RewardType.sprite = m_AddBallIc;
                    break;
                case RewardType.Undo:
                    m_RewardType.sprite = m_UndoIc;
                    break;
                // Ruby, and any type not named above, shows the ruby icon.
                default:
                    m_RewardType.sprite = m_RubyIc;
                    break;
            }
            // An amount of 3 shows as "x 3".
            m_RewardAmount.text = "x " + amount;
        }

        public void AfterShowRewardGO()
        {
            m_RewardAmount.gameObject.SetActive(true);
            m_RewardTween = GeneralTween.TweeningReward(m_RewardObj, m_RewardYPos);
        }

        public void ResetStatStar()
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                m_Stars[i].sprite = m_StarLock;
                // Scale goes back to one, undoing any size a star tween left.
                m_Stars[i].transform.localScale = Vector3.one;
            }
        }

        public void UpdateRuby(int value)
        {
            if (m_Ruby == null)
            {
                // Same path as in Init, looked up here so the ruby text can be set even when Init
                // has not yet run.
                m_Ruby = transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Text>();
            }
            m_Ruby.text = RubyFormat.GetRubyFormat(value);
        }

        public void StopAllTween()
        {
            KillTween(m_ClearTween);
            KillTween(m_ButtonTween);
            KillTween(m_RewardTween);
            // The array is null before Init. Slots for stars that never played a tween stay null,
            // and KillTween skips those.
            if (m_StarTweens != null)
            {
                for (int i = 0; i < m_StarTweens.Length; i++)
                {
                    KillTween(m_StarTweens[i]);
                }
            }
        }

        public void ShowRemoveAdsBtn(bool isShow)
        {
            m_RemoveAds.gameObject.SetActive(isShow);
        }

        private void KillTween(Tween tween)
        {
            if (tween != null)
            {
                tween.Kill();
            }
        }
    }
}
