/*
 * Per-level star thresholds and best scores, plus the selected level index. GetCurrent does not
 * check the index, so an index outside levelStates throws.
 */
using UnityEngine;

namespace DORLAVIA
{
    [System.Serializable]
    public class LevelState
    {
        public int Star2Score;
        public int Star3Score;
        public int BestScore;
    }

    public class ListLevelsData : ScriptableObject
    {
        public LevelState[] levelStates;
        public int currentIndex;

        public LevelState GetCurrent()
        {
            return levelStates[currentIndex];
        }
    }
}
