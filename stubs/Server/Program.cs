// Stand-in for the game's score server at apigame.example (in memory, not the real service).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace StandInServer
{
    public static class Program
    {
        private class User
        {
            public string Name;
            public string Country = string.Empty;
        }

        private class Best
        {
            public int Score;
            public int Score2;
            public long Order;
        }

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, User> s_Users = new Dictionary<string, User>();
        private static readonly Dictionary<string, Dictionary<string, Best>> s_Boards =
            new Dictionary<string, Dictionary<string, Best>>();
        private static readonly JsonSerializerOptions s_Json =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static long s_Submits;
        private static string s_Country = "us";

        public static void Main(string[] args)
        {
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--country")
                {
                    s_Country = args[i + 1];
                }
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on " + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                lock (s_Lock)
                {
                    answer = Answer(context.Request.Url.AbsolutePath, form);
                }
                if (answer == null)
                {
                    status = 404;
                    answer = "not found";
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = e.Message;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Answer(string path, NameValueCollection form)
        {
            string id = (form["fbId"] ?? string.Empty).Trim();
            switch (path)
            {
                case "/score/submit_nick_name":
                    if (id.Length == 0 || s_Users.ContainsKey(id) || IsNameTaken(id, null))
                    {
                        return "false";
                    }
                    s_Users[id] = new User { Name = id };
                    return "true";

                case "/score/check_facebook":
                    User known;
                    if (s_Users.TryGetValue(id, out known) && !string.IsNullOrEmpty(known.Name))
                    {
                        return JsonSerializer.Serialize(new { name = known.Name }, s_Json);
                    }
                    return "false";

                case "/score/submit_name":
                    string name = (form["name"] ?? string.Empty).Trim();
                    if (id.Length == 0 || name.Length == 0 || IsNameTaken(name, id))
                    {
                        return "false";
                    }
                    GetUser(id).Name = name;
                    return "true";

                case "/score/submit_country":
                    if (id.Length == 0)
                    {
                        return "false";
                    }
                    GetUser(id).Country = (form["country"] ?? string.Empty).Trim().ToLowerInvariant();
                    return "true";

                case "/score/location":
                    return JsonSerializer.Serialize(new { countryCode = s_Country }, s_Json);

                case "/score/submit_score":
                    return Submit(id, form["board"], form["score"], false, null, null) ? "true" : "false";

                case "/score/submit_score2":
                    return Submit(id, form["board"], form["score"], true, form["board2"], form["score2"]) ? "true" : "false";

                case "/score/leaderboard":
                    return LeaderBoard(id, form["board"], null, form["count"]);

                case "/score/leaderboard2":
                    return LeaderBoard(id, form["board"], form["board2"] ?? string.Empty, form["count"]);
            }
            return null;
        }

        private static User GetUser(string id)
        {
            User user;
            if (!s_Users.TryGetValue(id, out user))
            {
                user = new User();
                s_Users[id] = user;
            }
            return user;
        }

        private static string NameOf(string id)
        {
            User user;
            return s_Users.TryGetValue(id, out user) && !string.IsNullOrEmpty(user.Name) ? user.Name : id;
        }

        // A user without a name shows (and so holds) its id as its name.
        private static bool IsNameTaken(string name, string exceptId)
        {
            return s_Users.Keys.Any(id => id != exceptId
                                          && string.Equals(NameOf(id), name, StringComparison.OrdinalIgnoreCase));
        }

        private static string BoardKey(string board, string board2)
        {
            return board2 == null ? board : board + "\n" + board2;
        }

        private static bool Submit(string id, string board, string scoreText, bool isPair, string board2,
                                   string scoreText2)
        {
            int score, score2 = 0;
            if (id.Length == 0 || string.IsNullOrEmpty(board) || !int.TryParse(scoreText, out score)
                || (isPair && (string.IsNullOrEmpty(board2) || !int.TryParse(scoreText2, out score2))))
            {
                return false;
            }

            string key = BoardKey(board, board2);
            Dictionary<string, Best> rows;
            if (!s_Boards.TryGetValue(key, out rows))
            {
                rows = new Dictionary<string, Best>();
                s_Boards[key] = rows;
            }
            GetUser(id);
            s_Submits++;
            Best best;
            if (!rows.TryGetValue(id, out best))
            {
                rows[id] = new Best { Score = score, Score2 = score2, Order = s_Submits };
            }
            else if (score > best.Score || (score == best.Score && score2 > best.Score2))
            {
                best.Score = score;
                best.Score2 = score2;
                best.Order = s_Submits;
            }
            return true;
        }

        private static string LeaderBoard(string id, string board, string board2, string countText)
        {
            bool isPair = board2 != null;
            if (string.IsNullOrEmpty(board) || (isPair && board2.Length == 0))
            {
                return "false";
            }
            int count;
            if (!int.TryParse(countText, out count) || count < 0)
            {
                count = 50;
            }

            Dictionary<string, Best> rows;
            s_Boards.TryGetValue(BoardKey(board, board2), out rows);
            var ordered = (rows ?? new Dictionary<string, Best>())
                .OrderByDescending(r => r.Value.Score).ThenByDescending(r => r.Value.Score2)
                .ThenBy(r => r.Value.Order).ToList();

            int rank = ordered.FindIndex(r => r.Key == id) + 1;
            Best own = rank > 0 ? ordered[rank - 1].Value : new Best();
            User user;
            string country = s_Users.TryGetValue(id, out user) ? user.Country : string.Empty;
            var top = ordered.Take(count).Select(r => new Dictionary<string, object>
            {
                { "id", r.Key },
                { "name", NameOf(r.Key) },
                { "country", s_Users[r.Key].Country },
                { "score", r.Value.Score },
            }).ToList();

            var answer = new Dictionary<string, object> { { "rows", top }, { "rank", rank }, { "score", own.Score } };
            if (isPair)
            {
                for (int i = 0; i < top.Count; i++)
                {
                    top[i]["score2"] = ordered[i].Value.Score2;
                }
                answer["score2"] = own.Score2;
            }
            answer["country"] = country;
            return JsonSerializer.Serialize(answer, s_Json);
        }
    }
}
