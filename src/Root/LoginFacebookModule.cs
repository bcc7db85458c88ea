/*
 * Signs a player in through the Facebook SDK and keeps a display name and a country for that
 * account on a score server. Login only records the Facebook user id. The name comes either from
 * IsHaveServerName, which asks the server for a stored name, or from SubmitName, which registers
 * one. Both requests send the id captured by Login, so Login should succeed first. The accepted
 * name and country are cached through IDataService so later sessions can read them without a
 * request, and all network work runs as coroutines on the supplied MonoBehaviour, reporting
 * through bool callbacks.
 */
using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;

namespace Root
{
    public class LoginFacebookModule : ILoginService
    {
        private const string FB_NAME_REQUEST = "first_name";

        private const string SubmitNameUrl = "http://apigame.example/score/submit_name";

        private const string CheckHasNameUrl = "http://apigame.example/score/check_facebook";

        private const string SubmitCountryUrl = "http://apigame.example/score/submit_country";

        private const string LoggedInSaveKey = "LoggedInFB";

        private const string CountrySaveKey = "CountryFB";

        /// <summary>
        /// Host whose StartCoroutine drives every request; its coroutines stop if it is disabled or
        /// destroyed, and then no callback fires.
        /// </summary>
        private MonoBehaviour m_Coroutiner;

        private IDataService m_Data;

        private IJsonService m_Json;

        /// <summary>
        /// Filled by Login or lazily by GetUserId, and sent as the fbId field of every request; it
        /// stays empty until one of those runs.
        /// </summary>
        private string m_LoginUserFbId = string.Empty;

        /// <summary>
        /// Server-accepted display name; IsLoggedIn treats an empty value as not logged in even
        /// when an SDK session exists.
        /// </summary>
        private string m_LoginUserName = string.Empty;

        private string m_AppId = string.Empty;

        public LoginFacebookModule(string appId, MonoBehaviour coroutiner, IDataService data, IJsonService json)
        {
            m_AppId = appId;
            m_Coroutiner = coroutiner;
            m_Data = data;
            m_Json = json;
            // Restores the name cached by an earlier successful lookup or submission; trimming
            // makes a whitespace-only cached value count as no name.
            m_LoginUserName = data.GetString(LoggedInSaveKey, string.Empty);
            m_LoginUserName = m_LoginUserName.Trim();
        }

        public void Login(string inputName, Action<bool> callback, bool isOldNick = false)
        {
            // Cleared first so a cancelled or failed prompt leaves no id from a previous session.
            m_LoginUserFbId = string.Empty;

            FB.Init();
            // An existing SDK session skips the prompt and reports success at once with the
            // current token's user id.
            if (!FB.IsLoggedIn) {
                FBLogin.PromptForLogin((isSuccess) =>
                {
                    if (isSuccess)
                    {
                        m_LoginUserFbId = AccessToken.CurrentAccessToken.UserId;
                    }
                    Invoke(callback, isSuccess);
                });
            }
            else
            {
                m_LoginUserFbId = AccessToken.CurrentAccessToken.UserId;
                Invoke(callback, true);
            }
        }

        public void IsHaveServerName(Action<bool> callback)
        {
            RunCoroutine(IECheckHasServerName(callback));
        }

        public string GetUserId()
        {
            // Recovers the id when the SDK reports a session but no id has been captured yet in
            // this instance.
            if (FB.IsInitialized && FB.IsLoggedIn && string.IsNullOrEmpty(m_LoginUserFbId))
            {
                m_LoginUserFbId = AccessToken.CurrentAccessToken.UserId;
            }
            return m_LoginUserFbId;
        }

        public bool IsLoggedIn()
        {
            // All three must hold: an initialized SDK, an active session and a non-empty server
            // name.
            return FB.IsInitialized && FB.IsLoggedIn && m_LoginUserName.Length > 0;
        }

        public string GetUserName()
        {
            return m_LoginUserName;
        }

        public void SubmitName(string name, Action<bool> callback)
        {
            // Blank names fail synchronously without a request, e.g. "  " trims to length 0 and
            // the callback receives false.
            name = name.Trim();
            if (name.Length == 0)
            {
                Invoke(callback, false);
                return;
            }
            RunCoroutine(IESubmitUserName(name, callback));
        }

        public void SubmitCountry(string countryCode)
        {
            countryCode = countryCode.Trim();
            if (countryCode.Length == 0)
            {
                return;
            }
            // Trimmed and lower-cased before sending, so " US " is submitted and cached as "us".
            countryCode = countryCode.ToLower();
            RunCoroutine(IESubmitCountry(countryCode));
        }

        public bool IsSubmitCountry()
        {
            // True only after the server accepted a country, because the key is written only on a
            // "true" response.
            return m_Data.HasKey(CountrySaveKey);
        }

        public string GetCountry()
        {
            return m_Data.GetString(CountrySaveKey, string.Empty);
        }

        private void Invoke(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private void RunCoroutine(IEnumerator ienum)
        {
            m_Coroutiner.StartCoroutine(ienum);
        }

        /// <summary>
        /// Asks the server for a name tied to the current id; the exact body "false" means none,
        /// and any other body is parsed as UserInfo.
        /// </summary>
        private IEnumerator IECheckHasServerName(Action<bool> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("fbId", m_LoginUserFbId);

            WWW www = new WWW(CheckHasNameUrl, form);
            yield return www;

            if (www.error == null)
            {
                if (www.text == "false")
                {
                    Invoke(callback, false);
                }
                else
                {
                    UserInfo userInfo;
                    // Parse failures fall into the null case, so a malformed body reports false
                    // instead of ending the coroutine with an exception.
                    try
                    {
                        userInfo = m_Json.FromJson<UserInfo>(www.text);

                    }
                    catch (Exception)
                    {
                        userInfo = null;
                    }

                    if (userInfo == null)
                    {
                        Debug.Log(www.text);
                        Invoke(callback, false);
                    }
                    else
                    {

                        userInfo.name = userInfo.name.Trim();
                        if (string.IsNullOrEmpty(userInfo.name))
                        {
                            Invoke(callback, false);
                            yield break;
                        }
                        m_LoginUserName = userInfo.name;
                        // Caching the name lets the constructor restore it on the next launch.
                        m_Data.SetString(LoggedInSaveKey, m_LoginUserName);
                        Invoke(callback, true);
                    }
                }
            }
            else
            {
                Debug.LogError(www.error);
                Invoke(callback, false);
            }
        }

        private IEnumerator IESubmitUserName(string name, Action<bool> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("fbId", m_LoginUserFbId);
            form.AddField("name", name);
            form.AddField("appId", m_AppId);

            WWW www = new WWW(SubmitNameUrl, form);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("submit_name response: " + www.text);
                // Only the exact body "true" counts as accepted; any other text, such as "True" or
                // a message, reports false and keeps the previous name.
                if (www.text == "true")
                {
                    m_LoginUserName = name;
                    m_Data.SetString(LoggedInSaveKey, m_LoginUserName);
                    Invoke(callback, true);
                }
                else
                {
                    Invoke(callback, false);
                }
            }
            else
            {
                Debug.LogError(www.error);
                Invoke(callback, false);
            }
        }

        /// <summary>
        /// No callback: callers learn of success only through IsSubmitCountry or GetCountry once
        /// the response has arrived.
        /// </summary>
        private IEnumerator IESubmitCountry(string countryCode)
        {
            WWWForm form = new WWWForm();
            form.AddField("fbId", m_LoginUserFbId);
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
