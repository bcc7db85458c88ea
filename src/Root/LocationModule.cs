/*
 * Asks the game server for the player's country and keeps its code. RequestInfo starts a coroutine
 * on the given MonoBehaviour that posts an empty form and parses the reply as CountryInfo. When
 * the code is not blank, it stores the code trimmed and lowercased before calling back true. A
 * network error, an unparseable reply or a blank code calls back false and leaves the earlier
 * code. GetCountryCode returns the empty string until a request succeeds.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Root
{
    public class LocationModule : ILocationService
    {
        private const string LocationUrl = "http://apigame.example/score/location";

        private MonoBehaviour m_Coroutiner;

        private IJsonService m_Json;

        private string m_CountryCode = string.Empty;

        public LocationModule(MonoBehaviour coroutiner, IJsonService json)
        {
            m_Coroutiner = coroutiner;
            m_Json = json;
        }

        public void RequestInfo(Action<bool> callback)
        {
            m_Coroutiner.StartCoroutine(IERequestInfo(callback));
        }

        public string GetCountryCode()
        {
            return m_CountryCode;
        }

        /// <summary>
        /// Lets callers pass a null callback.
        /// </summary>
        private void Invoke(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private IEnumerator IERequestInfo(Action<bool> callback)
        {
            WWWForm form = new WWWForm();

            WWW www = new WWW(LocationUrl, form);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
                Invoke(callback, false);
                yield break;
            }

            CountryInfo info;
            try
            {
                info = m_Json.FromJson<CountryInfo>(www.text);
            }
            catch (Exception)
            {
                info = null;
            }

            if (info == null || string.IsNullOrWhiteSpace(info.countryCode))
            {
                Debug.LogError("location response: " + www.text);
                Invoke(callback, false);
                yield break;
            }

            // For example, a reply code of " GB " is stored as "gb".
            m_CountryCode = info.countryCode.Trim().ToLower();
            Invoke(callback, true);
        }
    }
}
