/*
 * Drives the menu and in-game UI from game events. OnEventRaise dispatches each GameEvent to tab
 * switching, popup show and hide, skill use, the continue flow and ruby text. BehaviourStart must
 * run before any event arrives: it stores the EventController that the handlers raise events
 * through, finds tab and line objects by fixed child index, precomputes the big-tab and
 * divider-line positions for each tab index, and hands them to the swipe menu. Skill and continue
 * purchases spend charges first, then rubies, and otherwise raise OPEN_POPUP_SHOP. m_ObjRaise
 * remembers where the shop was opened from, so closing it can reopen the continue popup.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA {
    public class ScreenController : MonoBehaviour, IEventListener, IEventBehaviour, IChooseSwipeTab {
        [Header("Screen")]
        [SerializeField]
		private GameObject m_IngameScreen;
		[SerializeField]
		private GameObject m_MenuScreen;
		/// <summary>
		/// Last tab index passed to OnClickTab.
		/// </summary>
		private int indexScreen = 0;

		[Header("PlayArea")]
		[SerializeField]
		private RectTransform m_RectPlayArea;
		[SerializeField]
		private BoxCollider2D m_PlayArea;

		[Header("Popup")]
		[SerializeField]
        private GameObject m_PausePopup;
        [SerializeField]
        private GameObject m_SettingPopup;
        [SerializeField]
        private GameObject m_ContinuePopup;
        [SerializeField]
        private GameObject m_ConfirmPopup;

        [Header("Tab")]
        [SerializeField]
		private GameObject m_Tab;
		[SerializeField]
		private Sprite[] m_BigTabSpr;
		[SerializeField]
		private Sprite[] m_BigTabName;

        [Header("Warning")]
        [SerializeField]
		private WarningEffect m_WarningEffect;
        [SerializeField]
        private WarningConfig m_WarningConfig;

        [Header("ContinueConfig")]
        [SerializeField]
        private ContinueConfig m_ContinueConfig;
        /// <summary>
        /// Component on the continue popup, fetched in BehaviourStart and given CloseContinue as
        /// its callback.
        /// </summary>
        private ContinueCount m_ContinueCount;

        private GameObject m_SmallTabParent;
		[SerializeField]
		private GameObject m_BigTab;
        [SerializeField]
        private RectTransform m_BigTabRect;
		private Image m_BigTabImg;
		private Image m_BigTabNameImg;
		/// <summary>
		/// One entry per EventButton under the tab bar's fourth child; OnClickTab hides the
		/// selected one so the big tab fills its slot.
		/// </summary>
		private GameObject[] m_SmallTabs;
		/// <summary>
		/// Anchored position of the big tab for each tab index, handed to the swipe menu.
		/// </summary>
		private Vector2[] m_BigTabPos;
		private int m_TabNum;

		[Header("Ingame Bot Panel")]
		[SerializeField]
		private GameObject m_BeforeShot;
		[SerializeField]
		private GameObject m_AfterShot;
		[SerializeField]
		private Text m_LightningCount;
		[SerializeField]
		private Text m_AddBallCount;
		[SerializeField]
		private Text m_UndoCount;
		[SerializeField]
		private GameObject m_LightningPrice;
		[SerializeField]
		private GameObject m_AddBallPrice;
		[SerializeField]
		private GameObject m_UndoPrice;

		[SerializeField]
		private SwipeMenu m_SwipeTab;

        [Header("Background")]
		[SerializeField]
		private Image m_Background;
		[SerializeField]
		private Sprite m_MenuBG;
		[SerializeField]
		private Sprite m_IngameBG;

        [Header("Top Panel")]
        [SerializeField]
        private Text m_UserRubyMenu;
        [SerializeField]
        private Text m_UserRubyIngame;
        [SerializeField]
        private UserData m_UserData;


		[SerializeField]
		private GameObject m_LogoTop;
		[SerializeField]
		private GameObject m_LogoBot;
		[SerializeField]
		private GameObject m_LogoMainMenu;
		/// <summary>
		/// Target active state for the bottom logo; ad events set it and BehaviourUpdate applies
		/// it.
		/// </summary>
		private bool m_IsShowLogo = true;

        [Header("Effect")]
        [SerializeField]
        private EffectReward m_EffectReward;

        /// <summary>
        /// Ruby cost of an undo or add-ball use when the matching charge count is zero.
        /// </summary>
        public static int SKILL_PRICE = 100;
        /// <summary>
        /// Ruby cost of a lightning use when no lightning charges remain.
        /// </summary>
        public static int LIGHTNING_PRICE = 200;

        /// <summary>
        /// Continue button inside the continue popup, found by child path in BehaviourStart and
        /// pulsed by m_ButtonTween.
        /// </summary>
        private RectTransform m_ContinueBtn;
        /// <summary>
        /// Pulse tween started by ShowContinue; CloseContinue, ContinueAfterLose and the
        /// short-of-rubies branch of CheckRubyWhenContinueClick kill it when set.
        /// </summary>
        private Tween m_ButtonTween;

        /// <summary>
        /// Icon scale before any tab animation; OnClickTab resets to it before tweening, so
        /// repeated clicks do not compound the 1.2x pulse.
        /// </summary>
        private Vector3 m_BigIconStartScale;
		/// <summary>
		/// Indexed [first, card]: the position of divider line card when the big tab sits at index
		/// first.
		/// </summary>
		private Vector2[,] m_LinePos;
		private RectTransform[] m_LineRect;
        /// <summary>
        /// Where the shop popup was opened from, recorded on OPEN_POPUP_SHOP; a Continue origin
        /// makes CLOSE_POPUP_SHOP reopen the continue popup.
        /// </summary>
        private PopupShopObjRaise m_ObjRaise;
        private EventController m_EventController;

        /// <summary>
        /// A/B values read in BehaviourStart. The Mrec value is checked in ShowPausePopup, the
        /// banner value picks the top or bottom logo, and the continue value goes to ContinueCount.
        /// </summary>
        private int m_MrecAd = 0;
        private int m_AbBanner = 0;
        /// <summary>
        /// Eighth child of the pause popup's first child; hidden once no-ads is active.
        /// </summary>
        private GameObject m_RemoveAdsBtn;
        private int m_AbContinue = 0;
        /// <summary>
        /// Events that are not listed are ignored. param is cast by index: UPDATE_RUBY needs an int
        /// at 0, OPEN_POPUP_SHOP needs a PopupShopObjRaise, and SHOW_REWARD_EFFECT needs a
        /// RewardType and an int, otherwise the cast throws.
        /// </summary>
        public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param) {
            switch(gameEvent) {
                case GameEvent.CLICK_TAB_SHOP: OnClickTab(0); break;
                case GameEvent.CLICK_TAB_100_BALL: OnClickTab(1); break;
                case GameEvent.CLICK_TAB_LEVEL: OnClickTab(2); break;
                case GameEvent.CLICK_TAB_CLASSIC: OnClickTab(3); break;
                case GameEvent.CLICK_TAB_BALL: OnClickTab(4); break;
				// Shares index 4 with CLICK_TAB_BALL; ChooseTabBySwipeIndex raises this one for
				// swipe index 4.
				case GameEvent.CLICK_TAB_LB : OnClickTab(4); break;

                // Opening settings or pause raises TEST_PAUSE; the matching close cases raise
                // TEST_RESUME.
                case GameEvent.CLICK_SETTING: ShowSettingPopup(); m_EventController.RaiseEvent(GameEvent.TEST_PAUSE, this, null); break;
                case GameEvent.CLICK_PAUSE:
                    Debug.Log("Click pause");
                    ShowPausePopup(); m_EventController.RaiseEvent(GameEvent.TEST_PAUSE, this, null);  break;
                // A new game resets the continues used to 0 and clears the bonus damage along with
                // the screen switch.
                case GameEvent.TEST_START_NEW: HideWarning(); GoInGame(); SetBotPanel(true); 
                    m_ContinueConfig.Count = 0;
                    Systems.HitPoint.BonusDam = 0; break;
                case GameEvent.CLICK_MENU:
                    // Leaving for the menu undoes any slowed or stopped time.
                    Time.timeScale = 1f;
                    HideWarning(); OnClickMenu(); break;

                case GameEvent.CLICK_CLOSE_PAUSE: HidePausePopup(); m_EventController.RaiseEvent(GameEvent.TEST_RESUME, this, null); break;
                case GameEvent.CLICK_CLOSE_SETTING: HideSettingPopup(); m_EventController.RaiseEvent(GameEvent.TEST_RESUME, this, null); break;

                // Once a shot starts, the post-shot panel replaces the skill buttons;
                // TEST_NEXT_TURN swaps them back and clears the bonus damage.
                case GameEvent.TEST_SHOT_BALL: SetBotPanel(false); HideWarning(); break;

                case GameEvent.CLICK_SKILL_UNDO: UseSkillUndo(); break;
                case GameEvent.CLICK_SKILL_LIGHTNING: UseSkillLightning(); break;
                case GameEvent.CLICK_SKILL_ADDBALL: UseSkillAddBall(); break;
                case GameEvent.TEST_NEXT_TURN: SetBotPanel(true);
                    Systems.HitPoint.BonusDam = 0; break;

                case GameEvent.CLICK_RETRY: HidePausePopup(); break;

                case GameEvent.SHOW_WARNING: ShowWarning(); break;
                case GameEvent.SHOW_CONTINUE: ShowContinue(); HideWarning(); break;
                case GameEvent.CLOSE_CONTINUE: CloseContinue(); break;
                case GameEvent.CLICK_CONTINUE: CheckRubyWhenContinueClick(); break;

                case GameEvent.UPDATE_RUBY: UpdateRubyText((int)param[0]); break;
                case GameEvent.CLOSE_POPUP_SHOP: 
                    // A shop opened from the continue flow reopens the continue popup on close;
                    // ReloadData refreshes the skill counts in either case.
                    if (m_ObjRaise == PopupShopObjRaise.Continue) {ShowContinue();}
                    ReloadData(); 
                break;
                case GameEvent.OPEN_POPUP_SHOP: m_ObjRaise = (PopupShopObjRaise)param[0]; break;
                case GameEvent.CLICK_FACEBOOK: Application.OpenURL("https://www.facebook.com/examplegames/"); break;
				case GameEvent.ACTIVE_NO_ADS : ActiveNoAds(); break;

				case GameEvent.HIDE_LOGO_AFTER_LOADED_AD: {
					// The bottom logo stays shown for no-ads users and is otherwise hidden once an
					// ad has loaded.
					if (m_UserData.IsNoAds)
					{
						m_IsShowLogo = true;
					}
					else
					{
						m_IsShowLogo = false;
					}
				}
				break;

				case GameEvent.SHOW_LOGO_AD_LOAD_FAIL:
				{
					// A failed ad load brings the logo back.
					m_IsShowLogo = true;
				}
				break;

                case GameEvent.SHOW_REWARD_EFFECT:
                    m_EffectReward.Show((RewardType)param[0], (int)param[1]);
                    break;

                case GameEvent.HIDE_REWARD_EFFECT:
                    m_EffectReward.Hide();
                    break;
            }
        }

        /// <summary>
        /// The controller is stored first because OnClickMenu and the RaiseEvent calls below go
        /// through it. At least one small tab is required, since index 0 is read.
        /// </summary>
        public void BehaviourStart(EventController eventController) {
            m_EventController = eventController;
			HidePausePopup();
			HideSettingPopup();

			RectTransform tabRect = m_Tab.GetComponent<RectTransform>();
			float tabWidth = tabRect.rect.width;

			// Child 3 of the tab bar holds the small tab buttons, and their count sets m_TabNum.
			m_SmallTabParent = m_Tab.transform.GetChild(3).gameObject;
			EventButton[] smallTabs = m_SmallTabParent.transform.GetComponentsInChildren<EventButton>();
			m_TabNum = smallTabs.Length;
			m_SmallTabs = new GameObject[m_TabNum];
			for (int i=0; i<m_TabNum; i++) {
				m_SmallTabs[i] = smallTabs[i].gameObject;
			}
			RectTransform smallRect = m_SmallTabs[0].GetComponent<RectTransform>();
			float itemWidth = smallRect.rect.width;
            float bigItemWidth = m_BigTabRect.rect.width;

			m_BigTabPos = new Vector2[m_TabNum];
            float bigTabYPos = m_BigTabRect.anchoredPosition.y;
			for (int i=0; i<m_TabNum; i++) {
                // The big tab at index i is placed i small-tab widths along from the bar's left
                // edge. Example: bar 1000, big 300, small 175 gives i=0 at -500+150 = -350 and i=2
                // at -350+350 = 0.
                m_BigTabPos[i] = new Vector2(-tabWidth / 2 + bigItemWidth / 2 + i * itemWidth, bigTabYPos);
			}

			// The icon is child 0 of child 0 of the big tab, and the name image is child 1; the
			// hierarchy must keep this shape.
			m_BigTabImg = m_BigTab.transform.GetChild(0).GetChild(0).GetComponent<Image>();
			m_BigTabNameImg = m_BigTab.transform.GetChild(1).GetComponent<Image>();
			m_BigIconStartScale = m_BigTabImg.transform.localScale;

			// Child 2 holds the divider lines; with n lines the table gets n+1 rows, one for each
			// index the big tab can take.
			Transform lineTrans = m_Tab.transform.GetChild(2);
			m_LineRect = new RectTransform[lineTrans.childCount];
			
			m_LinePos = new Vector2[m_LineRect.Length + 1, m_LineRect.Length];
			for (int i=0; i<m_LineRect.Length; i++) {
				m_LineRect[i] = lineTrans.GetChild(i).GetComponent<RectTransform>();
			}

            float lineYPos = lineTrans.GetComponent<RectTransform>().anchoredPosition.y;

			// Lines before the big tab sit just after each small tab; lines from first onward
			// shift by the big tab's width. Example: bar 1000, small 175, big 300, first=1 gives
			// card 0 at -500+175 = -325, card 1 at -325+300 = -25 and card 2 at -25+175 = 150.
			for (int first=0; first<m_LineRect.Length + 1; first++) {
				int activeLine = first;
				
				for(int card=0; card<m_LineRect.Length; card++) {
					if (card >= first) {
                        m_LinePos[first, card] = new Vector2(-tabWidth / 2 + itemWidth * activeLine + bigItemWidth + itemWidth * (card - first), lineYPos);
					}
					else {
						m_LinePos[first, card] = new Vector2(-tabWidth / 2 + itemWidth * (card + 1), lineYPos);
					}
				}
			}

			var mainCam = CameraHelper.MainCam;

			// Height over width; a 16:9 portrait screen gives about 1.778.
			float aspect = (1.0f * Screen.height) / Screen.width;

			// Ratios strictly between about 1.367 and 1.767 are forced to 9:16. Example: 1080x1620
			// (1.5) gets width 1620/16*9 = 911.25, cut to 911, and a camera aspect of 0.5625.
			if (aspect < 1.7666667f && aspect > 1.3666667f)
			{
				float width = Screen.height / 16f * 9f;
				mainCam.aspect = 0.5625f;
				Screen.SetResolution((int)width, Screen.height, true);

				StartCoroutine(IEDelayInitSwipeMenu());
			}

            // The collider is sized once the camera has its final aspect.
            FixPlayArea();

			//Fix Logo
			if (aspect > 1.8888888f)
			{
				// Screens taller than about 1.889, such as 19.5:9 at about 2.17, hide the main
				// menu logo.
				m_LogoMainMenu.SetActive(false);
			}

			// Passes itself as the IChooseSwipeTab the swipe menu reports to.
			m_SwipeTab.Init(this);
			
			m_SwipeTab.SetBotTab(m_BigTabRect, m_BigTabPos);
			m_SwipeTab.SetLine(m_LineRect, m_LinePos);

            m_WarningEffect.Init(m_WarningConfig);

            // OnClickMenu already raises a tab event from MinTabIndex; the explicit
            // CLICK_TAB_LEVEL then makes the level tab the selected one.
            OnClickMenu();
            m_EventController.RaiseEvent(GameEvent.CLICK_TAB_LEVEL, this, null);


            // Fixed child path: child 3 of the popup's first child.
            m_ContinueBtn = m_ContinuePopup.transform.GetChild(0).GetChild(3).GetComponent<RectTransform>();


            m_MrecAd = ServicesManager.ABTest().GetValue("ABTestMrec");
            m_AbBanner = ServicesManager.ABTest().GetValue("ABTestBanner");
            m_AbContinue = ServicesManager.ABTest().GetValue("ABTestContinue");
            
            m_ContinueCount = m_ContinuePopup.GetComponent<ContinueCount>();
            // CloseContinue is the callback; m_ContinueConfig.Count is the number of continues
            // used so far.
            m_ContinueCount.Init(m_ContinueConfig, CloseContinue,m_AbContinue);

            // A banner value of 0 shows the top logo; any other value shows the bottom one, whose
            // state BehaviourUpdate then keeps in step with m_IsShowLogo.
            if (m_AbBanner == 0) {
                m_LogoTop.SetActive(true);
                m_LogoBot.SetActive(false);
            } else {
                m_LogoTop.SetActive(false);
                m_LogoBot.SetActive(true);
            }

            
            m_RemoveAdsBtn = m_PausePopup.transform.GetChild(0).GetChild(7).gameObject;
            // Lets the button set up its own state before the pause popup first shows it.
            m_RemoveAdsBtn.GetComponent<IapNoAdsUI>().SetData();
        }

		/// <summary>
		/// Waits one frame after the resolution change, then reinitialises the swipe menu and
		/// registers Camera.main with CameraHelper.
		/// </summary>
		IEnumerator IEDelayInitSwipeMenu()
		{
			yield return null;

			m_SwipeTab.Init(this);

			CameraHelper.SetMainCam(Camera.main);
		}

		/// <summary>
		/// Sizes the 2D play-area collider to match the UI rect. Each axis scales the camera's
		/// world size by the rect's share of its parent, then by the rect's local scale. Example:
		/// camera width 10, rect 900 of parent 1080, scale 1 gives 8.33.
		/// </summary>
		private void FixPlayArea()
		{
			// Refreshed first so the size read below reflects the aspect scaler.
			m_RectPlayArea.GetComponent<AspectRatioScaler>().UpdateRect();

			Vector2 parentSize = m_RectPlayArea.transform.parent.GetComponent<RectTransform>().rect.size;
			Debug.Log("p width: " + parentSize.x);
			Debug.Log("p height: " + parentSize.y);

			Vector2 playAreaSize = m_RectPlayArea.rect.size;
			Debug.Log("r width: " + playAreaSize.x);
			Debug.Log("r height: " + playAreaSize.y);

			Debug.Log("MainCamWidth: " + CameraHelper.MainCamWidth);
			Debug.Log("MainCamHeight: " + CameraHelper.MainCamHeight);

			Vector2 colliderSize = Vector2.zero;
			colliderSize.x = CameraHelper.MainCamWidth * playAreaSize.x / parentSize.x;
			colliderSize.y = CameraHelper.MainCamHeight * playAreaSize.y / parentSize.y;

			Debug.Log("scale: " + m_RectPlayArea.transform.localScale, m_RectPlayArea);
			
			colliderSize.x *= m_RectPlayArea.transform.localScale.x;
			colliderSize.y *= m_RectPlayArea.transform.localScale.y;

			Debug.Log("width: " + colliderSize.x);
			Debug.Log("height: " + colliderSize.y);

			// Only x and y are copied, so the collider keeps its own z.
			Vector3 playAreaPos = m_PlayArea.transform.position;
			playAreaPos.x = m_RectPlayArea.transform.position.x;
			playAreaPos.y = m_RectPlayArea.transform.position.y;

			m_PlayArea.transform.position = playAreaPos;
			m_PlayArea.size = colliderSize;
		}

		/// <summary>
		/// 0.83 weights the canvas scaling mostly toward matching height.
		/// </summary>
		private void FixCanvasScaler(GameObject canvasObj)
		{
			var canvasScaler = canvasObj.GetComponent<CanvasScaler>();
			canvasScaler.matchWidthOrHeight = 0.83f;
		}

        /// <summary>
        /// SetActive is called only when the logo's current state differs from m_IsShowLogo.
        /// </summary>
        public void BehaviourUpdate() {

			if (m_IsShowLogo)
			{
				if (!m_LogoBot.activeSelf)
				{
					m_LogoBot.SetActive(true);
				}
			}
			else
			{
				if (m_LogoBot.activeSelf)
				{
					m_LogoBot.SetActive(false);
				}
			}
        }
        public void BehaviourFixedUpdate(float deltaTime) {

        }

        void HideAllPopup() {
            m_PausePopup.SetActive(false);
            m_SettingPopup.SetActive(false);
        }

        /// <summary>
        /// The remove-ads button is visible only for users without no-ads.
        /// </summary>
        void ShowPausePopup() {
            if (m_MrecAd == 0 || Application.internetReachability == NetworkReachability.NotReachable || m_UserData.IsNoAds) {
                m_PausePopup.SetActive(true);
                m_RemoveAdsBtn.SetActive(!m_UserData.IsNoAds);
            } else {
                m_PausePopup.SetActive(true);
                m_RemoveAdsBtn.SetActive(!m_UserData.IsNoAds);
            }
        }

        void HidePausePopup() {
            m_PausePopup.SetActive(false);
        }

        void ShowSettingPopup() {
            m_SettingPopup.SetActive(true);
        }

        void HideSettingPopup() {
            m_SettingPopup.SetActive(false);
        }

		/// <summary>
		/// All small tabs are re-enabled, then the chosen one is hidden and the big tab moved to
		/// that sibling index so the layout places it in the gap. The icon then pulses to 1.2x over
		/// 0.1 s and back, as two yoyo loops. indexTab must fit m_SmallTabs, m_BigTabSpr and
		/// m_BigTabName.
		/// </summary>
		public void OnClickTab(int indexTab) {
			for (int i=0; i<m_SmallTabs.Length; i++) {
				m_SmallTabs[i].SetActive(true);
			}
			indexScreen = indexTab;

			m_BigTab.transform.SetSiblingIndex(indexTab);
			m_SmallTabs[indexTab].SetActive(false);
			
			m_BigTabImg.sprite = m_BigTabSpr[indexTab];
			m_BigTabImg.transform.localScale = m_BigIconStartScale;
			Vector3 endScale = m_BigIconStartScale * 1.2f;
			m_BigTabImg.transform.DOScale(endScale, 0.1f).SetLoops(2, LoopType.Yoyo);
			m_BigTabImg.SetNativeSize();

			m_BigTabNameImg.sprite = m_BigTabName[indexTab];
			m_SwipeTab.SetMixTabIndex(indexTab);
		}

        void OnClickMenu() {
            m_IngameScreen.SetActive(false);
            m_MenuScreen.SetActive(true);
            m_PausePopup.SetActive(false);

            // Tab selection goes through an event, which returns through OnEventRaise to
            // OnClickTab.
            ChooseTabBySwipeIndex(m_SwipeTab.MinTabIndex);

            m_Background.sprite = m_MenuBG;

            ReloadData();
        }

        void GoInGame() {
            m_IngameScreen.SetActive(true);
            m_MenuScreen.SetActive(false);

            m_Background.sprite = m_IngameBG;

            ReloadData();
        }

		/// <summary>
		/// Exactly one of the pre-shot and post-shot panels is shown.
		/// </summary>
		void SetBotPanel(bool isBeforeShot) {
			m_BeforeShot.SetActive(isBeforeShot);
			m_AfterShot.SetActive(!isBeforeShot);
		}

		/// <summary>
		/// Swipe index 2 and any unlisted index select the level tab.
		/// </summary>
		public void ChooseTabBySwipeIndex(int index) {
			GameEvent gameEvent;
			switch (index) {
                case 0 : gameEvent = GameEvent.CLICK_TAB_SHOP; break;
                case 1: gameEvent = GameEvent.CLICK_TAB_100_BALL; break;
                case 3 : gameEvent = GameEvent.CLICK_TAB_CLASSIC; break;
				case 4 : gameEvent = GameEvent.CLICK_TAB_LB; break;
                default: gameEvent = GameEvent.CLICK_TAB_LEVEL; break;
			}
            m_EventController.RaiseEvent(gameEvent, this, false);
		}

        void ShowWarning() {
        }

        void HideWarning() {
        }

        /// <summary>
        /// At most three continues: with Count 0 to 2 it shows that count's content, starts the
        /// countdown and pulses the button; at 3 it raises game over instead.
        /// </summary>
        void ShowContinue() {
            if (m_ContinueConfig.Count < 3) {
                m_ContinueCount.SetContinueContent(m_ContinueConfig.Count);
                m_ContinuePopup.SetActive(true);
                m_ContinueCount.StartCount();
                m_ButtonTween = GeneralTween.TweeningButton(m_ContinueBtn, Vector3.one);
            } else {
                m_EventController.RaiseEvent(GameEvent.TEST_GAME_OVER, this);
            }
        }

        /// <summary>
        /// Closing the continue popup ends the run: the countdown stops and TEST_GAME_OVER is
        /// raised.
        /// </summary>
        void CloseContinue() {
            m_ContinuePopup.SetActive(false);
            m_ContinueCount.StopCount();
            m_EventController.RaiseEvent(GameEvent.TEST_GAME_OVER, this, null);

            if (m_ButtonTween != null) {
                m_ButtonTween.Kill();
            }
        }

        /// <summary>
        /// The price comes from Contents[Count], so Contents needs Count+1 entries; Count stays
        /// below 3 while the popup can be shown. When short of rubies it opens the shop tagged
        /// Continue and stops the countdown and pulse, but leaves the popup active;
        /// CLOSE_POPUP_SHOP then calls ShowContinue again.
        /// </summary>
        void CheckRubyWhenContinueClick() {
            if (m_UserData.Ruby >= m_ContinueConfig.Contents[m_ContinueConfig.Count].Price) {
                m_UserData.Ruby -= m_ContinueConfig.Contents[m_ContinueConfig.Count].Price;
                m_EventController.RaiseEvent(GameEvent.UPDATE_RUBY, this, m_UserData.Ruby);
                ContinueAfterLose();
            } else {
                OpenPopupShop(PopupShopObjRaise.Continue);
                m_ContinueCount.StopCount();
              

                if (m_ButtonTween != null) {
                    m_ButtonTween.Kill();
                }
            }
        }

        void ContinueAfterLose() {
            m_ContinuePopup.SetActive(false);
            m_ContinueCount.StopCount();

            if (m_ButtonTween != null) {
                m_ButtonTween.Kill();
            }

            // The count sent is the value before the increment, so the first continue sends 0.
            m_EventController.RaiseEvent(GameEvent.CONTINUE_AFTER_LOSE, this, m_ContinueConfig.Count);
            // The third continue sets bonus damage to 1 until TEST_NEXT_TURN or TEST_START_NEW
            // clears it.
            if (m_ContinueConfig.Count == 2) {
                Systems.HitPoint.BonusDam = 1;
            }
            m_ContinueConfig.Count ++;
        }

        /// <summary>
        /// For each skill, the count label shows when charges are above zero; otherwise its price
        /// label shows instead.
        /// </summary>
        void ReloadData() {
            m_LightningCount.text = m_UserData.LightningSkillCount.ToString();
            m_AddBallCount.text = m_UserData.AddBallSkillCount.ToString();
            m_UndoCount.text = m_UserData.UndoSkillCount.ToString();

            bool isUseLightning = m_UserData.LightningSkillCount > 0;
            bool isUseAddBall = m_UserData.AddBallSkillCount > 0;
            bool isUseUndo = m_UserData.UndoSkillCount > 0;

            m_LightningCount.gameObject.SetActive(isUseLightning);
            m_LightningPrice.SetActive(!isUseLightning);
            m_AddBallCount.gameObject.SetActive(isUseAddBall);
            m_AddBallPrice.SetActive(!isUseAddBall);
            m_UndoCount.gameObject.SetActive(isUseUndo);
            m_UndoPrice.SetActive(!isUseUndo);
        }

        /// <summary>
        /// Spends an undo charge first, then SKILL_PRICE rubies, and otherwise opens the shop.
        /// Unlike lightning and add-ball it has no tutorial bypass, and it returns the bottom panel
        /// to the pre-shot state. ReloadData runs after every branch.
        /// </summary>
        void UseSkillUndo() {
            if (m_UserData.UndoSkillCount > 0) {
                SetBotPanel(true);
                m_UserData.UndoSkillCount -= 1;
                m_EventController.RaiseEvent(GameEvent.SKILL_UNDO_SHOT, this);
            } else if (m_UserData.Ruby >= SKILL_PRICE) {
                SetBotPanel(true);
                m_UserData.Ruby -= SKILL_PRICE;
                m_EventController.RaiseEvent(GameEvent.UPDATE_RUBY, this, m_UserData.Ruby);
                m_EventController.RaiseEvent(GameEvent.SKILL_UNDO_SHOT, this);
            } else {
                OpenPopupShop(PopupShopObjRaise.Playing);
            }
            ReloadData();
        }

        void UseSkillLightning() {
            // During the tutorial, lightning fires without spending charges or rubies.
            if (Systems.Tutorial.IsRunTutorial()) {
                m_EventController.RaiseEvent(GameEvent.SKILL_LIGHTNING, this);
            } else if (m_UserData.LightningSkillCount > 0) {
                m_UserData.LightningSkillCount -= 1;
                m_EventController.RaiseEvent(GameEvent.SKILL_LIGHTNING, this);
            } else if (m_UserData.Ruby >= LIGHTNING_PRICE) {
                m_UserData.Ruby -= LIGHTNING_PRICE;
                m_EventController.RaiseEvent(GameEvent.UPDATE_RUBY, this, m_UserData.Ruby);
                m_EventController.RaiseEvent(GameEvent.SKILL_LIGHTNING, this);
            } else {
                OpenPopupShop(PopupShopObjRaise.Playing);
            }
            ReloadData();
        }

        void UseSkillAddBall() {
            // During the tutorial, add-ball fires without spending charges or rubies.
            if (Systems.Tutorial.IsRunTutorial()) {
                m_EventController.RaiseEvent(GameEvent.SKILL_ADD_BALLS, this);
            } else if (m_UserData.AddBallSkillCount > 0) {
                m_UserData.AddBallSkillCount -= 1;
                m_EventController.RaiseEvent(GameEvent.SKILL_ADD_BALLS, this);
            }
            else if (m_UserData.Ruby >= SKILL_PRICE) {
                m_UserData.Ruby -= SKILL_PRICE;
                m_EventController.RaiseEvent(GameEvent.UPDATE_RUBY, this, m_UserData.Ruby);
                m_EventController.RaiseEvent(GameEvent.SKILL_ADD_BALLS, this);
            } else {
                OpenPopupShop(PopupShopObjRaise.Playing);
            }
            ReloadData();
        }

        void OpenPopupShop(PopupShopObjRaise objRaise) {
            // The origin travels as the event parameter; the OPEN_POPUP_SHOP case stores it in
            // m_ObjRaise when the event reaches this listener.
            m_EventController.RaiseEvent(GameEvent.OPEN_POPUP_SHOP, this, objRaise);
        }

        void UpdateRubyText(int value) {
            // Both labels use RubyFormat, so 12345 shows as 12K.
            m_UserRubyIngame.text = RubyFormat.GetRubyFormat(value);
            m_UserRubyMenu.text = RubyFormat.GetRubyFormat(value);
        }

		void ActiveNoAds()
		{
			// Only the pause popup's remove-ads button is hidden here; the bottom logo follows
			// m_IsShowLogo.
			m_RemoveAdsBtn.SetActive(false);
		}
    }
}
