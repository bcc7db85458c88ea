using UnityEngine;

namespace DORLAVIA
{
    public class GameProgressData : ScriptableObject
    {
        public int BestPassLevel;
        public int BestScore100;
        public int BestTurnClassic;
        public int LastTurnClassic;
        public int ScoreBalls100;

        // Level mode: the score of the finished turns, the score now, and the score at the turn's
        // start that an undo returns to.
        public int ScoreLevel;
        public int NewScore;
        public int LastScore;

        public void ResetScoreLevel()
        {
            ScoreLevel = 0;
            NewScore = 0;
            LastScore = 0;
        }

        /// <summary>
        /// Stores the level's score and keeps the best score of the current level.
        /// </summary>
        public void SetScoreLevel(int score, ListLevelsData levels)
        {
            ScoreLevel = score;
            LevelState current = levels.GetCurrent();
            current.BestScore = Mathf.Max(current.BestScore, score);
        }
    }
}
