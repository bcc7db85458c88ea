/*
 * Keeps each board's best score locally and submits it. In ScoreModule, UpdateBestHighScore only
 * ever raises a stored best.
 */
using System;

namespace Root
{
    public interface IScoreService
    {
        void SubmitBestHighScore(string boardId, Action<bool> callback);

        void SubmitBestHighScore2(string boardId, string boardId2, Action<bool> callback);

        int GetBestHighScore(string boardId);

        void UpdateBestHighScore(string boardId, int score);
    }
}
