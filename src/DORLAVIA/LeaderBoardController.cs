/*
 * Drives the leaderboard tab. It reacts to game events by logging the player in, either through
 * Facebook or as a guest with a validated nickname, and by switching between the world and friend
 * boards and the Level, Classic and 100-ball modes. Each mode switch submits the stored best score
 * and requests the board from ServicesManager. Results come back through the ILeaderBoardView and
 * ILeaderBoardView2 callbacks, which fill the shared Systems.LeaderBoard data that backs the
 * scroller and update the main user row. BehaviourStart must run before any event arrives, because
 * it resolves the child managers and the event controller that the handlers use.
 */
using System;
using Root;
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;

namespace DORLAVIA
{
    public class LeaderBoardController : MonoBehaviour, IEventBehaviour, IEventListener, ILeaderBoardView, ILeaderBoardView2
    {
        /// <summary>
        /// Set in BehaviourStart and used only to raise LOG_LEADERBOARD each time the board or mode
        /// changes.
        /// </summary>
        private EventController m_EventController;

        [SerializeField] private GameObject m_ScreenLB;
        [SerializeField] private LBUserUI m_MainUserUI;
        [SerializeField] private GameObject m_LeaderBoard;
        [SerializeField] private GameObject m_ComingSoonFriend;
        [SerializeField] private GameObject m_ComingSoonLB;
        [SerializeField] private LeaderBoardData m_ConfigData;
        [SerializeField] private GameProgressData m_GameProgress;

        [SerializeField] private EnhancedScroller m_ScrollRectLB;

        /// <summary>
        /// These three are resolved in BehaviourStart from children 1, 2 and 3 of m_ScreenLB, so
        /// that child order in the scene must be kept.
        /// </summary>
        private LBLoginManager  m_Login;
        private LBTableManager  m_Table;
        private GameObject      m_NoInternet;

        /// <summary>
        /// Both maps are keyed by sprite name. The normal set is handed to Systems.LeaderBoard for
        /// table rows, and the special set is used only for the main user row.
        /// </summary>
        private Dictionary<string, Sprite> m_FlagDictNormal  = new Dictionary<string, Sprite>();
        private Dictionary<string, Sprite> m_FlagDictSpecial = new Dictionary<string, Sprite>();

        /// <summary>
        /// True while the leaderboard tab is the selected tab. It gates OnClickThisTab so the setup
        /// runs once per visit.
        /// </summary>
        private bool m_IsActive;

        private LBType m_LbType;
        /// <summary>
        /// Starts at Level, and the world board reloads whatever mode was last recorded here.
        /// </summary>
        private Mode   m_Mode = Mode.Level;

        /// <summary>
        /// These two flags tell CLICK_CONFIRM_NAME which login path to continue. Both start false,
        /// so confirming a name before either login button does nothing after validation.
        /// </summary>
        private bool m_IsLoginFacebook;
        private bool m_IsLoginGuest;

        /// <summary>
        /// Dispatches tab, login, board, mode and pause events. Any other GameEvent is ignored.
        /// </summary>
        public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
        {
            switch (gameEvent)
            {
                case GameEvent.CLICK_TAB_LB: OnClickThisTab(); break;
                case GameEvent.CLICK_TAB_SHOP: OnClickOtherTab(); break;
                case GameEvent.CLICK_TAB_100_BALL: OnClickOtherTab(); break;
                case GameEvent.CLICK_TAB_LEVEL: OnClickOtherTab(); break;
                case GameEvent.CLICK_TAB_CLASSIC: OnClickOtherTab(); break;

                // The name input is closed and login is locked before the asynchronous call, so
                // the player cannot start a second login while this one is pending.
                case GameEvent.CLICK_FB_LOGIN:
                    m_Login.CloseNameInput();
                    m_Login.LockLogin();
                    ServicesManager.Instance.LoginFacebook(isSuccess =>
                    {
                        if (isSuccess)
                        {
                            m_IsLoginFacebook = true;
                            m_IsLoginGuest    = false;
                            // After Facebook succeeds, a player who already has a server name goes
                            // straight to the world board in Level mode. Otherwise the name input
                            // opens, and the later confirm event calls SubmitName.
                            ServicesManager.Login().IsHaveServerName(isHasName =>
                            {
                                if (isHasName)
                                {
                                    m_Login.CloseNameInput();
                                    m_Table.gameObject.SetActive(true);
                                    ClickWorldLB();
                                    ClickModeLevel();
                                }
                                else
                                {
                                    m_Login.OpenNameInput();
                                }
                            });
                        }
                        else
                        {
                            // On failure the login panel is reopened so the player can pick a
                            // method again.
                            m_Login.OpenLogin();
                            m_Login.CloseNameInput();
                        }
                    });

                    break;
                case GameEvent.CLICK_GUEST_LOGIN:
                    // A guest login makes no server call here. LoginGuest runs only after a valid
                    // name is confirmed.
                    m_Login.LockLogin();
                    m_IsLoginFacebook = false;
                    m_IsLoginGuest    = true;
                    m_Login.OpenNameInput();
                    break;
                case GameEvent.CLICK_CONFIRM_NAME:
                    // The name is validated in order: empty, then too short, then
                    // non-alphanumeric. Each rejection reopens the login panel and shows an alert
                    // instead of continuing.
                    string name = m_Login.GetNameInput();
                    name = name.Trim();
                    if (name.Length == 0)
                    {
                        m_Login.OpenLogin();
                        NativeToolkit.ShowAlert("Sorry!", "Nickname cannot be empty.", null, "Ok");
                        break;
                    }

                    // After trimming, a name of 1 to 5 characters is rejected here. For example, "
                    // abc " trims to "abc" with length 3 and fails this check.
                    if (name.Length < 6 && name.Length > 0)
                    {
                        m_Login.OpenLogin();
                        NativeToolkit.ShowAlert("Invalid", "Your nickname must be between 6 and 12 characters.",
                                                null, "Ok");
                        break;
                    }

                    if (!IsLetterOrDigit(name))
                    {
                        m_Login.OpenLogin();
                        NativeToolkit.ShowAlert("Invalid", "Your nickname must contain only letter or digit.", null,
                                                "Ok");
                        break;
                    }

                    // On success both paths open the table on the world board in Level mode, then
                    // request location and submit the country code only if none has been submitted
                    // yet. On failure they reopen login with an alert.
                    if (m_IsLoginFacebook)
                    {
                        ServicesManager.Login().SubmitName(name, isSuccess =>
                        {
                            if (isSuccess)
                            {
                                m_Login.CloseNameInput();
                                m_Table.gameObject.SetActive(true);
                                ClickWorldLB();
                                ClickModeLevel();
                                ServicesManager.Location().RequestInfo(isDone =>
                                {
                                    if (isDone && !ServicesManager.Login().IsSubmitCountry())
                                    {
                                        ServicesManager.Login().SubmitCountry(ServicesManager.Location().GetCountryCode());
                                    }
                                });
                            }
                            else
                            {
                                m_Login.OpenLogin();
                                NativeToolkit.ShowAlert("Sorry!", "Nickname has been used.", null, "Ok");
                            }
                        });
                    }
                    else if (m_IsLoginGuest)
                    {
                        ServicesManager.Instance.LoginGuest(name, isSuccess =>
                        {
                            if (isSuccess)
                            {
                                m_Login.CloseNameInput();
                                m_Table.gameObject.SetActive(true);
                                ClickWorldLB();
                                ClickModeLevel();
                                ServicesManager.Location().RequestInfo(isDone =>
                                {
                                    if (isDone && !ServicesManager.Login().IsSubmitCountry())
                                    {
                                        ServicesManager.Login().SubmitCountry(ServicesManager.Location().GetCountryCode());
                                    }
                                });
                            }
                            else
                            {
                                m_Login.OpenLogin();
                                NativeToolkit.ShowAlert("Sorry!", "Nickname has been used.", null, "Ok");
                            }
                        });
                    }

                    break;

                // The mode chosen on the friend board was only recorded, so the world board loads it.
                case GameEvent.CLICK_WORLD_LB:
                    ClickWorldLB();
                    if (m_Mode == Mode.Classic) ClickModeClassic();
                    else if (m_Mode == Mode.OneHundred) ClickMode100ball();
                    else ClickModeLevel();
                    break;
                case GameEvent.CLICK_FRIEND_LB: ClickFriendLB(); break;
                case GameEvent.CLICK_CLASSIC_LB: ClickModeClassic(); break;
                case GameEvent.CLICK_100BALL_LB: ClickMode100ball(); break;
                case GameEvent.CLICK_LEVEL_LB: ClickModeLevel(); break;

                case GameEvent.CLOSE_INPUT_NAME_LB: m_Login.CloseNameInput(); break;

                case GameEvent.CLICK_PAUSE:
                    // Pausing pushes all three stored best scores without callbacks, so the
                    // results are not checked.
                    ServicesManager.Score().SubmitBestHighScore(m_ConfigData.balls100Score, null);
                    ServicesManager.Score().SubmitBestHighScore(m_ConfigData.classicTurn, null);
                    ServicesManager.Score().SubmitBestHighScore2(m_ConfigData.levelBest, m_ConfigData.levelStar, null);
                    break;
            }
        }

        public void BehaviourFixedUpdate(float deltaTime)
        {
        }

        public void BehaviourStart(EventController eventController)
        {
            // The event controller is stored first, because the mode and board methods raise
            // events through it.
            m_EventController = eventController;

            // The screen is activated before its children are looked up and initialised.
            m_ScreenLB.SetActive(true);

            m_Login     = m_ScreenLB.transform.GetChild(1).GetComponent<LBLoginManager>();
            m_Table     = m_ScreenLB.transform.GetChild(2).GetComponent<LBTableManager>();
            m_NoInternet = m_ScreenLB.transform.GetChild(3).gameObject;

            m_Login.Init();
            m_Table.Init();

            m_Login.gameObject.SetActive(false);
            m_Table.gameObject.SetActive(false);
            m_NoInternet.SetActive(false);

            // The scroller's delegate is the shared Systems.LeaderBoard, so RefreshScrollRect and
            // the Show callbacks all read and write the same data source.
            Systems.LeaderBoard.SetUserViewPrefab(m_ConfigData.prefabUserUI);
            m_ScrollRectLB.Delegate = Systems.LeaderBoard;

            LoadFlagDict();
        }

        public void BehaviourUpdate()
        {
        }

        /// <summary>
        /// Indexer assignment means a duplicate sprite name keeps the last sprite in the array
        /// rather than throwing.
        /// </summary>
        private void LoadFlagDict()
        {
            var flagNormal = m_ConfigData.flagNormal;
            for (int i = 0; i < flagNormal.Length; i++)
            {
                m_FlagDictNormal[flagNormal[i].name] = flagNormal[i];
            }

            var flagSpecial = m_ConfigData.flagSpecial;
            for (int i = 0; i < flagSpecial.Length; i++)
            {
                m_FlagDictSpecial[flagSpecial[i].name] = flagSpecial[i];
            }
        }

        /// <summary>
        /// Char.IsLetterOrDigit accepts any Unicode letter or digit, so accented letters pass while
        /// spaces, underscores or punctuation fail. For example, "ab cdef" is rejected at the
        /// space. An empty string returns true, but empty names are rejected before this is called.
        /// </summary>
        private bool IsLetterOrDigit(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (!Char.IsLetterOrDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs only on the first tab click after the tab was left. Repeated clicks while active do
        /// nothing until OnClickOtherTab clears m_IsActive.
        /// </summary>
        private void OnClickThisTab()
        {
            if (!m_IsActive)
            {
                m_IsActive = true;
                m_ComingSoonLB.SetActive(false);

                // With no network only the no-internet panel shows. Otherwise a logged-in player
                // goes to the world board in Level mode, and everyone else sees the login panel.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    m_NoInternet.SetActive(true);
                    m_Login.gameObject.SetActive(false);
                    m_Table.gameObject.SetActive(false);
                }
                else
                {
                    m_NoInternet.SetActive(false);
                    if (ServicesManager.Instance.IsLoggedIn())
                    {
                        m_Login.gameObject.SetActive(false);
                        m_Table.gameObject.SetActive(true);
                        ClickWorldLB();
                        ClickModeLevel();
                        // The location lookup is skipped when a country has already been submitted
                        // for this login.
                        if (!ServicesManager.Login().IsSubmitCountry())
                        {
                            ServicesManager.Location().RequestInfo(isDone =>
                            {
                                if (isDone)
                                {
                                    ServicesManager.Login().SubmitCountry(ServicesManager.Location().GetCountryCode());
                                }
                            });
                        }
                    }
                    else
                    {
                        m_Login.gameObject.SetActive(true);
                        m_Table.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnClickOtherTab()
        {
            if (m_IsActive)
            {
                m_IsActive = false;
            }
        }

        private void CheckValidName()
        {
        }

        /// <summary>
        /// Selects the world board but fetches nothing itself. Callers follow it with a mode
        /// method, which loads the data.
        /// </summary>
        private void ClickWorldLB()
        {
            m_LbType = LBType.World;
            m_Table.ChooseLB(m_LbType, m_Mode);
            m_EventController.RaiseEvent(GameEvent.LOG_LEADERBOARD, this, m_Mode, m_LbType);
            m_LeaderBoard.SetActive(true);
            m_ComingSoonFriend.SetActive(false);
        }

        /// <summary>
        /// The friend board shows the coming-soon panel instead of the table. The mode methods
        /// return early for it, so no scores are fetched.
        /// </summary>
        private void ClickFriendLB()
        {
            m_LbType = LBType.Friend;
            m_Table.ChooseLB(LBType.Friend, m_Mode);
            m_EventController.RaiseEvent(GameEvent.LOG_LEADERBOARD, this, m_Mode, m_LbType);
            m_LeaderBoard.SetActive(false);
            m_ComingSoonFriend.SetActive(true);
        }

        /// <summary>
        /// Records the mode and sets it on Systems.LeaderBoard before the friend check, so a later
        /// switch to the world board reloads it. On the world board it first redraws any cached
        /// rows. It requests the board at once only when nothing is cached, then submits the stored
        /// best and requests the board again on success so the fresh score is included.
        /// </summary>
        private void ClickModeClassic()
        {
            m_Mode = Mode.Classic;
            m_Table.ChooseLB(m_LbType, m_Mode);
            m_EventController.RaiseEvent(GameEvent.LOG_LEADERBOARD, this, m_Mode, m_LbType);

            Systems.LeaderBoard.SetMode(m_Mode);
            if(m_LbType == LBType.Friend) return;

            m_MainUserUI.gameObject.SetActive(true);
            m_MainUserUI.SetDataClassic();
            RefreshScrollRect();

            if (!Systems.LeaderBoard.IsHaveData())
            {
                ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.classicTurn, this);
            }

            ServicesManager.Score().SubmitBestHighScore(m_ConfigData.classicTurn, isSuccess =>
            {
                if (isSuccess)
                {
                    ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.classicTurn, this);
                }
            });
        }

        /// <summary>
        /// Follows the same sequence as ClickModeClassic but with the 100-ball board id and main
        /// user data.
        /// </summary>
        private void ClickMode100ball()
        {
            m_Mode = Mode.OneHundred;
            m_Table.ChooseLB(m_LbType, m_Mode);
            m_EventController.RaiseEvent(GameEvent.LOG_LEADERBOARD, this, m_Mode, m_LbType);

            Systems.LeaderBoard.SetMode(m_Mode);
            if(m_LbType == LBType.Friend) return;

            m_MainUserUI.gameObject.SetActive(true);
            m_MainUserUI.SetData100ball();
            RefreshScrollRect();

            if (!Systems.LeaderBoard.IsHaveData())
            {
                ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.balls100Score, this);
            }

            ServicesManager.Score().SubmitBestHighScore(m_ConfigData.balls100Score, isSuccess =>
            {
                if (isSuccess)
                {
                    ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.balls100Score, this);
                }
            });
        }

        /// <summary>
        /// Follows the same sequence for Level mode, which uses a pair of board ids (best and
        /// stars) and the two-score submit and show calls. Its results arrive through
        /// ILeaderBoardView2.
        /// </summary>
        private void ClickModeLevel()
        {
            m_Mode = Mode.Level;
            m_Table.ChooseLB(m_LbType, m_Mode);
            m_EventController.RaiseEvent(GameEvent.LOG_LEADERBOARD, this, m_Mode, m_LbType);

            Systems.LeaderBoard.SetMode(m_Mode);
            if(m_LbType == LBType.Friend) return;

            m_MainUserUI.gameObject.SetActive(true);
            m_MainUserUI.SetDataLevel();
            RefreshScrollRect();

            if (!Systems.LeaderBoard.IsHaveData())
            {
                ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.levelBest, m_ConfigData.levelStar, this);
            }

            ServicesManager.Score().SubmitBestHighScore2(m_ConfigData.levelBest, m_ConfigData.levelStar, isSuccess =>
            {
                if (isSuccess)
                {
                    ServicesManager.LeaderBoard().ShowLeaderBoard(m_ConfigData.levelBest, m_ConfigData.levelStar, this);
                }
            });
        }

        /// <summary>
        /// Acts only when the delegate reports at least one cell. It stops inertia, jumps to the
        /// top (a normalized vertical position of 1 is the top in Unity's ScrollRect), then reloads
        /// the cells.
        /// </summary>
        private void RefreshScrollRect()
        {
            if (m_ScrollRectLB.Delegate.GetNumberOfCells(m_ScrollRectLB) > 0)
            {
                m_ScrollRectLB.ScrollRect.StopMovement();
                m_ScrollRectLB.ScrollRect.verticalNormalizedPosition = 1;
                m_ScrollRectLB.ReloadData();
            }
        }

        #region Interface Funcs

        /// <summary>
        /// Names and flags are stored before the scores. A reply for a board other than the current
        /// mode updates the cache but skips the redraw, so a late Classic reply while viewing
        /// 100-ball changes nothing on screen.
        /// </summary>
        void ILeaderBoardView.Show(string boardId, Dictionary<string, int> scores, Dictionary<string, string> names,
                                   Dictionary<string, string> countries)
        {
            bool isChange = false;
            Systems.LeaderBoard.SetUsersName(names);
            Systems.LeaderBoard.SetFlag(countries, m_FlagDictNormal);
            if (boardId == m_ConfigData.balls100Score)
            {
                Systems.LeaderBoard.SetDataBalls100(scores);
                if (m_Mode == Mode.OneHundred)
                {
                    isChange = true;
                }
            }

            if (boardId == m_ConfigData.classicTurn)
            {
                Systems.LeaderBoard.SetDataClassic(scores);
                if (m_Mode == Mode.Classic)
                {
                    isChange = true;
                }
            }

            if (isChange)
            {
                RefreshScrollRect();
            }
        }

        /// <summary>
        /// The main user row is filled only when the reply matches the current mode. In that case
        /// the game progress best is taken from ServicesManager's stored best for that board.
        /// </summary>
        void ILeaderBoardView.ShowRank(string boardId, string userId, int rank, int score, string country)
        {
            if (m_Mode == Mode.OneHundred && boardId == m_ConfigData.balls100Score)
            {
                m_MainUserUI.gameObject.SetActive(true);
                m_MainUserUI.SetData100ball(rank, userId, score);
                m_GameProgress.BestScore100 = ServicesManager.Score().GetBestHighScore(m_ConfigData.balls100Score);
            }

            if (m_Mode == Mode.Classic && boardId == m_ConfigData.classicTurn)
            {
                m_MainUserUI.gameObject.SetActive(true);
                m_MainUserUI.SetDataClassic(rank, userId, score);
                m_GameProgress.BestTurnClassic = ServicesManager.Score().GetBestHighScore(m_ConfigData.classicTurn);
            }

            // Requires a sprite named "us" in flagSpecial, because indexing a missing key throws
            // KeyNotFoundException. That sprite is the fallback when the country has no special
            // flag. The flag is set even when neither mode branch matched.
            Sprite flag = m_FlagDictSpecial["us"];
            if (m_FlagDictSpecial.ContainsKey(country))
            {
                flag = m_FlagDictSpecial[country];
            }

            m_MainUserUI.SetFlag(flag);
        }

        /// <summary>
        /// Only the levelBest board id updates level data. The redraw depends only on the current
        /// mode being Level, not on which board replied.
        /// </summary>
        void ILeaderBoardView2.Show(string boardId, string boardId2, Dictionary<string, Score2> scores,
                                    Dictionary<string, string> names, Dictionary<string, string> countries)
        {
            Systems.LeaderBoard.SetUsersName(names);
            Systems.LeaderBoard.SetFlag(countries, m_FlagDictNormal);
            if (boardId == m_ConfigData.levelBest)
            {
                Systems.LeaderBoard.SetDataLevel(scores);
            }

            if (m_Mode == Mode.Level)
            {
                RefreshScrollRect();
            }
        }

        /// <summary>
        /// SetDataLevel receives score2 before score1. Unlike ShowRank, the flag is updated only
        /// when the reply matches Level mode.
        /// </summary>
        void ILeaderBoardView2.ShowRank2(string boardId, string boardId2, string userId, int rank, int score1,
                                         int score2, string country)
        {
            if (m_Mode == Mode.Level && boardId == m_ConfigData.levelBest)
            {
                m_MainUserUI.gameObject.SetActive(true);
                m_MainUserUI.SetDataLevel(rank, userId, score2, score1);

                Sprite flag = m_FlagDictSpecial["us"];
                if (m_FlagDictSpecial.ContainsKey(country))
                {
                    flag = m_FlagDictSpecial[country];
                }

                m_MainUserUI.SetFlag(flag);
            }
        }

        #endregion
    }
}
