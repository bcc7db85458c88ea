/*
 * Drives the level-mode screen: it tracks whether level mode is the active tab, resets the score,
 * progress bar and three-star display when a level starts, and shows the clear or fail panel when
 * a level ends. Events arrive through OnEventRaise. Tab, ruby and reward events are always
 * handled; gameplay events are handled only while m_IsActive is set. Scores come in through the
 * Systems.HitPoint.OnTotalScore callback and feed an IncreaseProgress bar, which FixedUpdate
 * animates. Star unlocks fire from threshold callbacks on that bar.
 */
using DORLAVIA.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
public class LevelScreenController : MonoBehaviour
	,IEventListener
	,IEventBehaviour
{
    /// <summary>
    /// Gates the second switch in OnEventRaise and most Show methods. It is set by the level tab or
    /// by a level being played, and cleared by any other tab.
    /// </summary>
    private bool m_IsActive;

    [SerializeField] private GameObject m_Screen;
    [SerializeField] private GameObject m_TopPanel;
    [SerializeField] private LevelClearUI m_StageClear;
    [SerializeField] private LevelFailUI m_StageFail;
    [SerializeField] private Image m_ProgressBar;
    [SerializeField] private Text m_LineTxt;
    [SerializeField] private Text m_ScoreTxt;
    [SerializeField] private Text m_LineDownTxt;
    [SerializeField] private Text m_IngameIndex;

    [SerializeField] private LoopVerticalScrollRect m_LevelsScrollRect;
    [SerializeField] private GameProgressData m_GameProgress;
    [SerializeField] private UserData m_UserData;
    [SerializeField] private ListLevelsData m_ListLevelDatas;

    [Header("Star Progress")]
    [SerializeField] private Sprite m_StarUnlock;
    [SerializeField] private Sprite m_StarLock;
    [Header("Star UI")]
    [SerializeField] private Sprite m_StarUIUnlock;
    [SerializeField] private Sprite m_StarUILock;

    private Image[] m_StarImgs;
    private ParticleSystem[] m_StarParticles;
    /// <summary>
    /// Parallel to m_StarImgs and m_StarScores: true while that star is shown unlocked.
    /// </summary>
    private bool[] m_IsCollectStars;
    private int[] m_StarScores;
    private int m_MaxScore;
    private int m_Star2Score;
    private int m_StarLength;
    private float m_ProgressBarSize;
    private int m_StarCollectedCount;
    private int m_MrecAd;


    private IncreaseProgress m_LevelIncrease;
    private EventController m_EventController;
    private IapRemoveAdsPanel m_ClearRemoveAds;
    private IapRemoveAdsPanel m_FailRemoveAds;

    /// <summary>
    /// The first switch runs for every event. The second runs only when this screen is active, so
    /// gameplay events from other modes leave it untouched.
    /// </summary>
    public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
    {
        switch (gameEvent)
        {
            case GameEvent.CLICK_TAB_SHOP:
            case GameEvent.CLICK_TAB_100_BALL:
            case GameEvent.CLICK_TAB_CLASSIC:
            case GameEvent.CLICK_TAB_BALL:
            case GameEvent.CLICK_TAB_LB:
                OnClickOtherTab();
                break;
            case GameEvent.CLICK_TAB_LEVEL:
                OnClickThisTab();
                break;
            case GameEvent.CLICK_PLAY_LEVEL:
            case GameEvent.FIRST_TIME_PLAY:
                {
                    m_IsActive = true;
                }
                break;
            case GameEvent.UPDATE_RUBY:
                {
                    UpdateRubyText((int)param[0]);
                }
                break;
            case GameEvent.REWARD_GO_DONE:
                {
                    m_StageClear.AfterShowRewardGO();
                }
                break;
            case GameEvent.SET_REWARD_GO:
                {
                    m_StageClear.SetReward((RewardType)param[0], (int)param[1]);
                }
                break;
        }

        if (!m_IsActive)
            return;

        switch (gameEvent)
        {
            case GameEvent.CLICK_NEXT_LEVEL:
            case GameEvent.TEST_START_NEW:
                {
                    // Order matters. Results panels are hidden first, then the thresholds are
                    // read, then the bar callbacks are rebuilt before the score is reset to 0.
                    // ShowStarByScore(0) then unlocks star 0, whose threshold is 0, so a fresh
                    // level starts with one star counted.
                    m_StarCollectedCount = 0;
                    ShowInGame();

                    m_MaxScore = m_ListLevelDatas.GetCurrent().Star3Score;
                    m_Star2Score = m_ListLevelDatas.GetCurrent().Star2Score;

                    m_MaxScore = Mathf.Max(m_MaxScore, 1);
                    if (m_MaxScore == 0)
                    {
                        m_Star2Score = 1700;
                        m_MaxScore = 5000;
                    }

                    ResetLevelProgress();

                    SetStarScore(0, m_Star2Score, m_MaxScore);

                    ResetStarStat();
                    OnTotalScore(0);
                    ShowStarByScore(0);

                    m_GameProgress.ResetScoreLevel();
                    Systems.HitPoint.OnUndoScore(0);
                    // currentIndex is zero-based, so index 4 is shown as level 5.
                    m_IngameIndex.text = (m_ListLevelDatas.currentIndex + 1).ToString();
                }
                break;
            case GameEvent.TEST_GAME_OVER:
                {
                    ShowGameOver();
                }

                break;
            case GameEvent.TEST_WIN:
                {
                    ShowWin();
                }

                break;
            case GameEvent.CLICK_MENU:
                {
                    OnClickMenu();
                }
                break;
            case GameEvent.UPDATE_LINEDOWN:
                {
                    UpdateLineDown(param);
                }
                break;
            case GameEvent.TEST_NEXT_TURN:
                {
                    // Commits the running score at the end of a turn. LastScore is the snapshot
                    // that OnUndoScore restores.
                    m_GameProgress.SetScoreLevel(m_GameProgress.NewScore,m_ListLevelDatas);
                    m_GameProgress.LastScore = m_GameProgress.NewScore;
                }
                break;
            case GameEvent.SKILL_UNDO_SHOT:
                {
                    OnUndoScore();
                }
                break;
            case GameEvent.ACTIVE_NO_ADS:
                {
                    ActiveNoAds();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Passing isReshow through lets listeners of UPDATE_REWARD_PROGRESS tell a repeated display
    /// from the first. The false flag marks a loss, where ShowWin passes true.
    /// </summary>
    public void ShowGameOver(bool isReshow = false)
    {
        if (m_IsActive)
        {
            m_StageFail.gameObject.SetActive(true);
            m_StageFail.Show(m_ListLevelDatas.currentIndex+1, m_GameProgress.ScoreLevel, false);
			m_StageFail.ShowRemoveAdsBtn(!m_UserData.IsNoAds);


			bool isShowGiftBox = false;
			// Fires on every 20th level in one-based counting, for example currentIndex 19 (level
			// 20), and only on Android. The rate prompt is skipped once RATE_KEY has been stored
			// as true.
			if ((m_ListLevelDatas.currentIndex + 1) % 20 == 0 && Application.platform == RuntimePlatform.Android)
			{

				bool hasRated = ServicesManager.DataNormal().GetBool(RATE_KEY, false);
				if (!hasRated)
					NativeToolkit.RateApp("Enjoying Brick Breaker Legends?", "Rate this game so we can keep more updates coming.", "Rate Now", "Later", "No thanks", string.Empty, RateAppCallback);
			}
			m_EventController.RaiseEvent(GameEvent.UPDATE_REWARD_PROGRESS, this, new object[] { false, isShowGiftBox, isReshow });
		}
    }

    public void ShowWin(bool isReshow = false)
    {
		if (m_IsActive)
		{
            
			// The gift flag is on only when the remote A/B value "ABTestReward" equals 1.
			bool isShowGift = ServicesManager.ABTest().GetValue("ABTestReward") == 1;
			// Raised before the clear panel is shown, so a reward chosen in response
			// (SET_REWARD_GO) can reach m_StageClear first.
			m_EventController.RaiseEvent(GameEvent.RANDOM_REWARD_GO, this);
			m_StageClear.gameObject.SetActive(true);
			m_StageClear.Show(m_ListLevelDatas.currentIndex + 1, m_GameProgress.ScoreLevel, m_StarCollectedCount, isShowGift, isReshow);
			m_StageClear.ShowRemoveAdsBtn(!m_UserData.IsNoAds);

			bool isShowGiftBox = false;
			if ((m_ListLevelDatas.currentIndex + 1) % 20 == 0 && Application.platform == RuntimePlatform.Android)
			{
				
				bool hasRated = ServicesManager.DataNormal().GetBool(RATE_KEY, false);
				if (!hasRated)
					NativeToolkit.RateApp("Enjoying Brick Breaker Legends?", "Rate this game so we can keep more updates coming.", "Rate Now", "Later", "No thanks", string.Empty, RateAppCallback);
			}
			m_EventController.RaiseEvent(GameEvent.UPDATE_REWARD_PROGRESS, this, new object[] { true, isShowGiftBox, isReshow });
		}
    }

	private const string RATE_KEY = "Rate";

	/// <summary>
	/// Results "2" and "0" mark the game as rated, so the prompt is not shown again. Result "1"
	/// leaves it unrated, so the prompt returns on a later 20th level. Other strings change
	/// nothing.
	/// </summary>
	private void RateAppCallback(string result)
	{
		if (result == "2")
		{
			ServicesManager.DataNormal().SetBool(RATE_KEY, true);
		}
		else if (result == "1")
		{
			ServicesManager.DataNormal().SetBool(RATE_KEY, false);
		}
		else if (result == "0")
		{
			ServicesManager.DataNormal().SetBool(RATE_KEY, true);
		}
	}

	public void ShowInGame()
    {
        if (m_IsActive)
        {
            m_StageClear.gameObject.SetActive(false);
            m_StageFail.gameObject.SetActive(false);
            m_TopPanel.SetActive(true);

            StopAllTweenResult();
        }
    }

    /// <summary>
    /// Hides the in-level UI and scrolls the level list back to the best passed level. The level is
    /// rounded down to a multiple of 4, for example 13 becomes 12.
    /// </summary>
    private void OnClickMenu()
    {
        if (m_IsActive)
        {
            m_TopPanel.SetActive(false);
            m_StageClear.gameObject.SetActive(false);
            m_StageFail.gameObject.SetActive(false);

            m_LevelsScrollRect.RefreshCells();
            StopAllTweenResult();
            m_LevelsScrollRect.RefillScroll(m_GameProgress.BestPassLevel / 4 * 4);
        }
    }

    /// <summary>
    /// The score callback is hooked only on the inactive-to-active change of the tab. After that,
    /// Systems.HitPoint score totals reach OnTotalScore.
    /// </summary>
    private void OnClickThisTab()
    {
        if (!m_IsActive)
        {
            m_IsActive = true;
            Systems.HitPoint.OnTotalScore = OnTotalScore;
        }
    }

    private void OnClickOtherTab()
    {
        if (m_IsActive)
        {
            m_IsActive = false;
        }
    }

    /// <summary>
    /// Only updates the text, the stored score and the animated bar target. Stars unlock later,
    /// from the bar callbacks set in ResetLevelProgress.
    /// </summary>
    private void OnTotalScore(int score)
    {
        m_ScoreTxt.text = score.ToString();
        m_GameProgress.NewScore = score;
        m_LevelIncrease.IncreaseToNumber(score);
    }

    /// <summary>
    /// Rolls the score back to the snapshot taken at the last TEST_NEXT_TURN. The bar and its
    /// threshold callbacks are reset to that value, and ShowStarByScore re-locks any star above it.
    /// </summary>
    private void OnUndoScore()
    {
        int newScore = m_GameProgress.LastScore;

        m_ScoreTxt.text = newScore.ToString();
        m_GameProgress.NewScore = newScore;
        m_LevelIncrease.ResetProgress(newScore);
        m_LevelIncrease.ResetCallback(newScore);
        ShowStarByScore(newScore);
        Systems.HitPoint.OnUndoScore(newScore);
    }

    /// <summary>
    /// Expects child 6 of the top panel to hold one Image per star, each with a ParticleSystem as
    /// its first child. SetStarScore writes indices 0 to 2, so at least three such children are
    /// required.
    /// </summary>
    public void BehaviourStart(EventController eventController)
    {
        m_EventController = eventController;

        m_Screen.SetActive(true);
        m_TopPanel.SetActive(false);

        Transform bottomBar = m_TopPanel.transform.GetChild(6);
        m_StarLength = bottomBar.childCount;
        m_StarImgs = new Image[m_StarLength];
        m_StarParticles = new ParticleSystem[m_StarLength];
        m_IsCollectStars = new bool[m_StarLength];
        m_StarScores = new int[m_StarLength];
        for (int i = 0; i < m_StarLength; i++)
        {
            m_StarImgs[i] = bottomBar.GetChild(i).GetComponent<Image>();
            m_StarImgs[i].sprite = m_StarLock;
            m_StarParticles[i] = m_StarImgs[i].transform.GetChild(0).GetComponent<ParticleSystem>();
        }

        // The bar width is read once here. SetStarScore uses it to place the middle star.
        m_ProgressBarSize = m_ProgressBar.rectTransform.rect.width;

        m_LevelIncrease = new IncreaseProgress();
        m_LevelIncrease.Init(m_ProgressBar, 1);

        m_StageClear.Init(m_StarUILock, m_StarUIUnlock);
        m_StageFail.Init();

        // The level count is rounded down to a multiple of 4, for example 42 levels become 40.
        int levelQuantity = m_ListLevelDatas.levelStates.Length / 4 * 4;
        m_LevelsScrollRect.InitScroll(levelQuantity , m_GameProgress.BestPassLevel / 4 * 4);

		m_MrecAd = ServicesManager.ABTest().GetValue("ABTestMrec");
    }

    public void BehaviourUpdate()
    {

    }

    public void BehaviourFixedUpdate(float deltaTime)
    {
        // Advances the progress bar animation each fixed step. This is what fires the star
        // threshold callbacks.
        m_LevelIncrease.ProgressFixedUpdate();
    }

    private void UpdateLineDown(params object[] param)
    {
        if (param != null && param.Length > 0)
        {
            int lineNumber = (int)param[0];
            // Shows how far the line count is past 13, never below 0. For example, 15 shows 2 and
            // 10 shows 0.
            int line = lineNumber - 13;
            if (line <= 0)
                line = 0;
            m_LineDownTxt.text = line.ToString();
        }
    }

    /// <summary>
    /// The first loop unlocks stars the score has reached and plays their particles only on that
    /// change. It re-locks stars above the score, which matters after an undo.
    /// </summary>
    private void ShowStarByScore(int score)
    {
        for (int i = 0; i < m_StarLength; i++)
        {
            if (!m_IsCollectStars[i] && score >= m_StarScores[i])
            {
                m_IsCollectStars[i] = true;
                m_StarImgs[i].sprite = m_StarUnlock;
                m_StarParticles[i].Play();
            }

            if (m_IsCollectStars[i] && score < m_StarScores[i])
            {
                m_IsCollectStars[i] = false;
                m_StarImgs[i].sprite = m_StarLock;
            }
        }

        // The count becomes one plus the highest index whose threshold the score reaches. With
        // thresholds 0, 1700 and 5000, a score of 2000 gives 2.
        for (int i = 0; i < m_StarLength; i++)
        {
            if (score >= m_StarScores[i])
            {
                m_StarCollectedCount = i + 1;
            }
        }
    }

    private void SetStarScore(int score1, int score2, int score3)
    {
        m_StarScores[0] = score1;
        m_StarScores[1] = score2;
        m_StarScores[2] = score3;

        // Places star 2 along the bar in proportion to its threshold, measured from the bar
        // centre. For example, 1700/5000 = 0.34 on a 500-wide bar gives x = 500 × (0.34 − 0.5) =
        // −80.
        float star2Ratio = 1.0f * score2 / score3;

        m_StarImgs[1].rectTransform.anchoredPosition = new Vector3(m_ProgressBarSize * (-0.5f + star2Ratio), 0, 0);
    }

    private void ResetStarStat()
    {
        for (int i = 0; i < m_StarLength; i++)
        {
            m_IsCollectStars[i] = false;
            m_StarImgs[i].sprite = m_StarLock;
        }

        m_StageClear.ResetStatStar();
    }

    /// <summary>
    /// Old callbacks are cleared first, so the previous level's thresholds cannot fire. Each lambda
    /// reads the field when it runs, not when it is registered.
    /// </summary>
    private void ResetLevelProgress()
    {
        m_LevelIncrease.SetMaxNumber(m_MaxScore);
        m_LevelIncrease.ClearAllCallback();
        m_LevelIncrease.InitCallback(m_Star2Score, () => { ShowStarByScore(m_Star2Score); });
        m_LevelIncrease.InitCallback(m_MaxScore, () => { ShowStarByScore(m_MaxScore); });
        m_LevelIncrease.ResetProgress();
    }

    private void StopAllTweenResult()
    {
        m_StageClear.StopAllTween();
        m_StageFail.StopAllTween();
    }

    private void UpdateRubyText(int value)
    {
        m_StageClear.UpdateRuby(value);
        m_StageFail.UpdateRuby(value);
    }

    private void ActiveNoAds()
    {
        m_StageClear.ShowRemoveAdsBtn(false);
        m_StageFail.ShowRemoveAdsBtn(false);
    }
}
}
