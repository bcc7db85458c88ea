/*
 * Fetches a leaderboard from the game server and hands it to a view. Each ShowLeaderBoard posts a
 * form with the user id and board id, plus a second board for pair boards, through IERequest.
 * IERequest is a coroutine run on the given MonoBehaviour; it parses the reply into
 * LeaderBoardInfo and calls back only on success. The callback splits the rows into score, name
 * and country dictionaries keyed by user id for view.Show. When the reply ranks the player, it
 * first lifts the local bests through IScoreService and then calls the view's rank method. The
 * login service is fetched through a delegate on each request, so it may be null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Root
{
    public class LeaderBoardModule : ILeaderBoardService
    {
        private const string LeaderBoardUrl = "http://apigame.example/score/leaderboard";

        private const string LeaderBoard2Url = "http://apigame.example/score/leaderboard2";

        private MonoBehaviour m_Coroutiner;

        private IJsonService m_Json;

        /// <summary>
        /// Called on every request rather than stored, so a login service created later is seen. A
        /// null result gives an empty id and name.
        /// </summary>
        private Func<ILoginService> m_Login;

        private IScoreService m_Score;

        public LeaderBoardModule(MonoBehaviour coroutiner, IJsonService json, Func<ILoginService> login,
                                 IScoreService score)
        {
            m_Coroutiner = coroutiner;
            m_Json = json;
            m_Login = login;
            m_Score = score;
        }

        public void ShowLeaderBoard(string boardId, ILeaderBoardView view)
        {
            WWWForm form = NewForm(boardId);
            m_Coroutiner.StartCoroutine(IERequest(LeaderBoardUrl, form, info =>
            {
                var scores = new Dictionary<string, int>();
                var names = new Dictionary<string, string>();
                var countries = new Dictionary<string, string>();
                for (int i = 0; i < info.rows.Length; i++)
                {
                    LeaderBoardRowInfo row = info.rows[i];
                    // A user id repeated in rows keeps only its last row. A null country reaches
                    // the view as an empty string.
                    scores[row.id] = row.score;
                    names[row.id] = row.name;
                    countries[row.id] = row.country ?? string.Empty;
                }
                view.Show(boardId, scores, names, countries);

                // A rank of zero or below means the player is not on this board: only the rows are
                // shown and no local best changes.
                if (info.rank > 0)
                {
                    // ScoreModule only raises a stored best, so a lower server score leaves the
                    // local one as it is.
                    m_Score.UpdateBestHighScore(boardId, info.score);
                    view.ShowRank(boardId, GetUserName(), info.rank, info.score, info.country ?? string.Empty);
                }
            }));
        }

        public void ShowLeaderBoard(string boardId, string boardId2, ILeaderBoardView2 view)
        {
            WWWForm form = NewForm(boardId);
            form.AddField("board2", boardId2);
            m_Coroutiner.StartCoroutine(IERequest(LeaderBoard2Url, form, info =>
            {
                var scores = new Dictionary<string, Score2>();
                var names = new Dictionary<string, string>();
                var countries = new Dictionary<string, string>();
                for (int i = 0; i < info.rows.Length; i++)
                {
                    LeaderBoardRowInfo row = info.rows[i];
                    scores[row.id] = new Score2 { score1 = row.score, score2 = row.score2 };
                    names[row.id] = row.name;
                    countries[row.id] = row.country ?? string.Empty;
                }
                view.Show(boardId, boardId2, scores, names, countries);

                if (info.rank > 0)
                {
                    // Pairs rank by the first score, then the second: the local bests are raised
                    // only when the server's pair ranks above the local pair.
                    int best = m_Score.GetBestHighScore(boardId);
                    int best2 = m_Score.GetBestHighScore(boardId2);
                    // With local (5,3), a server pair of (5,4) passes and is stored, while (5,3)
                    // or (4,9) changes nothing.
                    if (info.score > best || (info.score == best && info.score2 > best2))
                    {
                        m_Score.UpdateBestHighScore(boardId, info.score);
                        m_Score.UpdateBestHighScore(boardId2, info.score2);
                    }
                    view.ShowRank2(boardId, boardId2, GetUserName(), info.rank, info.score, info.score2,
                                   info.country ?? string.Empty);
                }
            }));
        }

        private WWWForm NewForm(string boardId)
        {
            ILoginService login = m_Login();
            WWWForm form = new WWWForm();
            // A null login sends an empty fbId rather than failing.
            form.AddField("fbId", login == null ? string.Empty : login.GetUserId());
            form.AddField("board", boardId);
            return form;
        }

        private string GetUserName()
        {
            ILoginService login = m_Login();
            return login == null ? string.Empty : login.GetUserName();
        }

        /// <summary>
        /// Runs on m_Coroutiner, so it stops if that object is destroyed or its GameObject
        /// deactivated. On any failure the reply is logged and onInfo never runs, leaving the view
        /// untouched.
        /// </summary>
        private IEnumerator IERequest(string url, WWWForm form, Action<LeaderBoardInfo> onInfo)
        {
            WWW www = new WWW(url, form);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }

            LeaderBoardInfo info;
            try
            {
                info = m_Json.FromJson<LeaderBoardInfo>(www.text);
            }
            catch (Exception)
            {
                // Malformed JSON is treated like a bad reply rather than escaping the coroutine.
                info = null;
            }

            // A reply without rows is rejected too, so the callbacks can index info.rows without a
            // null check.
            if (info == null || info.rows == null)
            {
                Debug.LogError("leaderboard response: " + www.text);
                yield break;
            }

            onInfo(info);
        }
    }
}
