/*
 * Keeps the player's best score per board on the device and sends it to the game server. Bests
 * live in IDataService as decimal strings keyed by board id. UpdateBestHighScore only ever raises
 * them, and GetBestHighScore reads 0 for absent or unparseable entries. Submit sends the stored
 * bests, not a score passed in, so a new result must be recorded with UpdateBestHighScore before
 * submitting. Without a logged-in user with a non-empty id, a submit calls back false at once and
 * sends nothing. Otherwise the callback gets true only when the server replies with exactly the
 * text true.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Root
{
    public class ScoreModule : IScoreService
    {
        private const string SubmitScoreUrl = "http://apigame.example/score/submit_score";

        private const string SubmitScore2Url = "http://apigame.example/score/submit_score2";

        private MonoBehaviour m_Coroutiner;

        private IDataService m_Data;

        private Func<ILoginService> m_Login;

        public ScoreModule(MonoBehaviour coroutiner, IDataService data, Func<ILoginService> login)
        {
            m_Coroutiner = coroutiner;
            m_Data = data;
            m_Login = login;
        }

        public void SubmitBestHighScore(string boardId, Action<bool> callback)
        {
            Submit(SubmitScoreUrl, callback, boardId, null);
        }

        public void SubmitBestHighScore2(string boardId, string boardId2, Action<bool> callback)
        {
            Submit(SubmitScore2Url, callback, boardId, boardId2);
        }

        public int GetBestHighScore(string boardId)
        {
            int score;
            // For example, a missing entry reads "0" and gives 0, and a stored "abc" also gives 0.
            if (int.TryParse(m_Data.GetString(boardId, "0"), out score))
            {
                return score;
            }
            return 0;
        }

        // The server may know a higher best than this device (another install of the same account).
        public void UpdateBestHighScore(string boardId, int score)
        {
            // Equal or lower scores are ignored: a stored 120 with score 90 stays 120.
            if (score > GetBestHighScore(boardId))
            {
                m_Data.SetString(boardId, score.ToString());
            }
        }

        // Sends the stored best of boardId, and of boardId2 for a pair board.
        private void Submit(string url, Action<bool> callback, string boardId, string boardId2)
        {
            string userId;
            if (!TryGetUserId(out userId))
            {
                // Reported synchronously, before any request is made.
                Invoke(callback, false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("fbId", userId);
            form.AddField("board", boardId);
            form.AddField("score", GetBestHighScore(boardId).ToString());
            // A null boardId2 marks a single board, as from SubmitBestHighScore. A pair also sends
            // its second board and that board's best.
            if (boardId2 != null)
            {
                form.AddField("board2", boardId2);
                form.AddField("score2", GetBestHighScore(boardId2).ToString());
            }
            m_Coroutiner.StartCoroutine(IESubmit(url, form, callback));
        }

        private bool TryGetUserId(out string userId)
        {
            userId = string.Empty;
            ILoginService login = m_Login();
            if (login == null || !login.IsLoggedIn())
            {
                return false;
            }
            userId = login.GetUserId();
            return !string.IsNullOrEmpty(userId);
        }

        private void Invoke(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }

        private IEnumerator IESubmit(string url, WWWForm form, Action<bool> callback)
        {
            WWW www = new WWW(url, form);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("submit score response: " + www.text);
                // Only the exact text true counts. "True", or true with trailing whitespace,
                // reports false.
                Invoke(callback, www.text == "true");
            }
            else
            {
                Debug.LogError(www.error);
                Invoke(callback, false);
            }
        }
    }
}
