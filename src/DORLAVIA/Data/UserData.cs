/*
 * Asset holding the player's rubies, skill counts and no-ads flag.
 */
using UnityEngine;

namespace DORLAVIA
{
    public class UserData : ScriptableObject
    {
        public int Ruby;
        public int LightningSkillCount;
        public int AddBallSkillCount;
        public int UndoSkillCount;
        public bool IsNoAds;
    }
}
