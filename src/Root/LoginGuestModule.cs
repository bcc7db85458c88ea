/*
 * Signs a player in with a chosen nickname rather than an external account, and uses that nickname
 * as both user id and display name. A new nickname must first be accepted by the score server,
 * while a nickname passed with isOldNick is accepted locally without a request. The current
 * nickname and the submitted country are cached through IDataService, so a player with a saved
 * nickname counts as logged in from construction. Requests run as coroutines on the supplied
 * MonoBehaviour and report through bool callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Root
{
    public class LoginGuestModule : ILoginService
    {
        private const string SubmitNickNameUrl = "http://apigame.example/score/submit_nick_name";

        private const string SubmitCountryUrl = "http://apigame.example/score/submit_country";

        private const string LoggedInSaveKey = "LoggedNickName";

        private const string CountrySaveKey = "CountryGuest";

        private MonoBehaviour m_Coroutiner;

        private IDataService m_Data;

        /// <summary>
        /// Kept apart from the nickname so a pending submission can clear it; it is recomputed when
        /// the request ends.
        /// </summary>
        private bool m_IsLoggedIn;

        private string m_LoginUserId = string.Empty;

        private string m_AppId = string.Empty;

        public LoginGuestModule(string appId, MonoBehaviour coroutiner, IDataService data)
        {
            m_AppId = appId;
            m_Coroutiner = coroutiner;
            m_Data = data;
            // Check logged in
            m_LoginUserId = m_Data.GetString(LoggedInSaveKey, string.Empty);
            // Any saved non-empty nickname counts as a prior login.
            if (!string.IsNullOrEmpty(m_LoginUserId))
            {
                m_IsLoggedIn = true;
            }
            else
            {
                m_IsLoggedIn = false;
            }
        }

        public void Login(string inputName, Action<bool> callback, bool isOldNick = false)
        {
            inputName = inputName.Trim();
            if (inputName.Length == 0)
            {
                Invoke(callback, false);
                return;
            }

            // Just log-in with old nick
            if (isOldNick)
            {
                // No server call: the given nickname becomes the id and is cached immediately.
                m_LoginUserId = inputName;
                m_IsLoggedIn = true;
                m_Data.SetString(LoggedInSaveKey, m_LoginUserId);
                Invoke(callback, true);
            }
            else
            {
                // This is enter a new name -> try to save to server
                RunCoroutine(IESubmitUserNickName(inputName, callback));
            }
        }

        public void IsHaveServerName(Action<bool> callback)
        {
            // Guests have no server-side name to look up here, so this always reports false at
            // once.
            callback(false);
        }

        public string GetUserId()
        {
            return m_LoginUserId;
        }

        public bool IsLoggedIn()
        {
            return m_IsLoggedIn;
        }

        /// <summary>
        /// The nickname doubles as the display name.
        /// </summary>
        public string GetUserName()
        {
            return m_LoginUserId;
        }

        public void SubmitName(string name, Action<bool> callback)
        {
            // Uses the same submission as a new-nickname Login, without the trimming and empty
            // check that Login applies.
            RunCoroutine(IESubmitUserNickName(name, callback));
        }

        public void SubmitCountry(string countryCode)
        {
            countryCode = countryCode.Trim();
            if (countryCode.Length == 0)
            {
                return;
            }
            // E.g. " DE " is sent and stored as "de".
            countryCode = countryCode.ToLower();
            RunCoroutine(IESubmitCountry(countryCode));
        }

        public bool IsSubmitCountry()
        {
            return m_Data.HasKey(CountrySaveKey);
        }

        public string GetCountry()
        {
            return m_Data.GetString(CountrySaveKey, string.Empty);
        }

        private void RunCoroutine(IEnumerator ienum)
        {
            m_Coroutiner.StartCoroutine(ienum);
        }

        private void Invoke(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private IEnumerator IESubmitUserNickName(string inputName, Action<bool> callback)
        {
            // Logged out while the request is pending, so IsLoggedIn returns false until the
            // response arrives.
            m_IsLoggedIn = false;
            WWWForm form = new WWWForm();
            // The nickname goes in the same fbId field that the account flow uses for its id.
            form.AddField("fbId", inputName);
            form.AddField("appId", m_AppId);

            WWW www = new WWW(SubmitNickNameUrl, form);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("response: " + www.text);
                if (www.text == "true")
                {
                    m_LoginUserId = inputName;
                    m_IsLoggedIn = true;
                    m_Data.SetString(LoggedInSaveKey, m_LoginUserId);
                    Invoke(callback, true);
                }
                else
                {
                    // On rejection the previous nickname is kept, so a saved "alpha" followed by a
                    // rejected "beta" leaves the player logged in as "alpha"; with no earlier
                    // nickname the player stays logged out.
                    m_IsLoggedIn = !string.IsNullOrEmpty(m_LoginUserId);
                    Invoke(callback, false);
                }
            }
            else
            {
                Debug.LogError(www.error);
                m_IsLoggedIn = !string.IsNullOrEmpty(m_LoginUserId);
                Invoke(callback, false);
            }
        }

        private IEnumerator IESubmitCountry(string countryCode)
        {
            WWWForm form = new WWWForm();
            // Keyed by the current nickname; with no nickname yet, an empty id is sent.
            form.AddField("fbId", m_LoginUserId);
            form.AddField("country", countryCode);

            WWW www = new WWW(SubmitCountryUrl, form);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("submit_country response: " + www.text);
                if (www.text == "true")
                {
                    m_Data.SetString(CountrySaveKey, countryCode);
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
        }
    }
}
