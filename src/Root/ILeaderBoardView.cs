using System.Collections.Generic;

namespace Root
{
    /// <summary>
    /// Receives a single-score board: the rows keyed by user id, then the player's own rank.
    /// </summary>
    public interface ILeaderBoardView
    {
        void Show(string boardId, Dictionary<string, int> scores, Dictionary<string, string> names,
                  Dictionary<string, string> countries);

        void ShowRank(string boardId, string userId, int rank, int score, string country);
    }

    /// <summary>
    /// Receives a board ranked by two scores that travel together.
    /// </summary>
    public interface ILeaderBoardView2
    {
        void Show(string boardId, string boardId2, Dictionary<string, Score2> scores,
                  Dictionary<string, string> names, Dictionary<string, string> countries);

        void ShowRank2(string boardId, string boardId2, string userId, int rank, int score1, int score2,
                       string country);
    }

    public class Score2
    {
        public int score1;
        public int score2;
    }
}
