using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// Progress toward the next reward: each game adds to it by its mode's rate, and reaching
    /// MaxScore grants the current reward and moves on to the next one.
    /// </summary>
    public class RewardData : ScriptableObject
    {
        public int MaxScore;
        public int CurrentScore;
        public int CurrentIndex;
        public Reward[] Rewards;

        [Header("Progress per point of each mode")]
        public float ClassicRate = 1f;
        public float LevelRate = 1f;
        public float OneHundredRate = 1f;

        public Reward CurrentReward
        {
            get { return Rewards[CurrentIndex % Rewards.Length]; }
        }

        public void UpdateRewardProgress(Mode mode, int value)
        {
            float rate = mode == Mode.Classic ? ClassicRate : mode == Mode.Level ? LevelRate : OneHundredRate;
            CurrentScore = Mathf.Min(CurrentScore + (int)(value * rate), MaxScore);
        }

        public void ResetProgress()
        {
            CurrentScore = 0;
            CurrentIndex = (CurrentIndex + 1) % Rewards.Length;
        }
    }
}
