/*
 * Creates and holds the game's services in Awake and exposes them through static accessors on the
 * one instance. Saved-data and JSON modules are built first because the sign-in, location, score
 * and leaderboard modules take them. The current sign-in starts as the guest if the guest is
 * already signed in, and otherwise Facebook. A successful guest or Facebook sign-in then replaces
 * it through OnLogin. The score and leaderboard modules receive the Login accessor itself rather
 * than a login object, so they always reach whichever sign-in is current.
 */
using System;
using Root;
using StoreServices;
using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// Holds the game's services: sign-in (guest or Facebook, whichever signed in last), location,
    /// scores, leaderboards, the store, remote config and saved data.
    /// </summary>
    public class ServicesManager : MonoBehaviour
    {
        [SerializeField] private string m_AppId;

        /// <summary>
        /// Set in Awake. All the static accessors read through it, so they need this component's
        /// Awake to have run first.
        /// </summary>
        public static ServicesManager Instance { get; private set; }

        private IDataService m_Data;
        private IJsonService m_Json;
        private ILoginService m_GuestLogin;
        private ILoginService m_FacebookLogin;
        private ILoginService m_CurrentLogin;
        private ILocationService m_Location;
        private ScoreModule m_Score;
        private ILeaderBoardService m_LeaderBoard;
        private IapStore m_Iap;
        private RemoteConfig m_ABTest;

        private void Awake()
        {
            Instance = this;
            m_Data = new PlayerPrefsDataModule();
            m_Json = new UnityJsonModule();
            m_GuestLogin = new LoginGuestModule(m_AppId, this, m_Data);
            m_FacebookLogin = new LoginFacebookModule(m_AppId, this, m_Data, m_Json);
            // A stored nickname signs the guest back in; otherwise the Facebook module is in use
            // until a sign-in picks one.
            m_CurrentLogin = m_GuestLogin.IsLoggedIn() ? m_GuestLogin : m_FacebookLogin;
            m_Location = new LocationModule(this, m_Json);
            // Login is passed as a method, so each call returns the sign-in that is current at
            // that moment, including later switches.
            m_Score = new ScoreModule(this, m_Data, Login);
            m_LeaderBoard = new LeaderBoardModule(this, m_Json, Login, m_Score);
            m_Iap = new IapStore();
            m_ABTest = new RemoteConfig();
        }

        public void LoginFacebook(Action<bool> callback)
        {
            // Facebook sign-in takes no name, so an empty string is passed.
            m_FacebookLogin.Login(string.Empty, isSuccess => OnLogin(m_FacebookLogin, isSuccess, callback));
        }

        public void LoginGuest(string name, Action<bool> callback)
        {
            m_GuestLogin.Login(name, isSuccess => OnLogin(m_GuestLogin, isSuccess, callback));
        }

        public bool IsLoggedIn()
        {
            return m_CurrentLogin.IsLoggedIn();
        }

        private void OnLogin(ILoginService login, bool isSuccess, Action<bool> callback)
        {
            // Only a successful sign-in becomes current; a failed one leaves the previous sign-in
            // in place.
            if (isSuccess)
            {
                m_CurrentLogin = login;
            }
            // The callback is optional and receives the success flag.
            if (callback != null)
            {
                callback(isSuccess);
            }
        }

        public static ILoginService Login()
        {
            return Instance.m_CurrentLogin;
        }

        public static ILocationService Location()
        {
            return Instance.m_Location;
        }

        public static IScoreService Score()
        {
            return Instance.m_Score;
        }

        public static ILeaderBoardService LeaderBoard()
        {
            return Instance.m_LeaderBoard;
        }

        public static IapStore IAP()
        {
            return Instance.m_Iap;
        }

        public static RemoteConfig ABTest()
        {
            return Instance.m_ABTest;
        }

        public static IDataService DataNormal()
        {
            return Instance.m_Data;
        }
    }
}
