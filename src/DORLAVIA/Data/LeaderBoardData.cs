/*
 * Asset with the leaderboard ids, the normal and special flag sprites, and the user-row prefab.
 */
using UnityEngine;

namespace DORLAVIA
{
    public class LeaderBoardData : ScriptableObject
    {
        [Header("Board ids")]
        public string balls100Score;
        public string classicTurn;
        public string levelBest;
        public string levelStar;

        [Header("Flags, named by country code")]
        public Sprite[] flagNormal;
        public Sprite[] flagSpecial;

        public LBUserUI prefabUserUI;
    }
}
