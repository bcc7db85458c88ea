/*
 * Checks the reward bars on the clear, fail, classic and hundred-ball panels: how a finished game
 * adds to S.RewardData.CurrentScore, how the bar animates from the old value to the new one, and
 * which reward is granted when the bar fills. Update raises UPDATE_REWARD_PROGRESS with the clear
 * flag, false, and the reshow flag.
 */
using System.Linq;
using DORLAVIA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = DORLAVIA.GameEvent;

namespace Tests;

public class RewardTests : SceneTest
{
    void Update(bool clear, bool reshow = false) => Raise(E.UPDATE_REWARD_PROGRESS, clear, false, reshow);
    float Fill(string bar) => S.Find<Image>(bar + "Progress").fillAmount;

    [Fact]
    public void LevelClearAnimatesRewardBarFromOldToNewProgress()
    {
        // Starting from 40 points, a level score of 300 adds 30, which gives 70. The bar moves
        // from 0.4 to 0.7, so it holds 100 points. Because it never fills, the rubies stay at 300.
        S.RewardData.CurrentScore = 40;
        Raise(E.CLICK_PLAY_LEVEL);
        Raise(E.TEST_START_NEW);
        Systems.HitPoint.OnHit(300);
        Raise(E.TEST_NEXT_TURN);
        Raise(E.TEST_WIN);
        Assert.Equal(("reward_not_full", "ruby", "X50", 70), (SpriteOf("ClearRewardFrame"), SpriteOf("ClearRewardType"),
            TextOf("ClearRewardAmount"), S.RewardData.CurrentScore));
        Assert.InRange(Fill("ClearReward"), 0.4f, 0.41f);
        EngineHost.Frames(10);
        Assert.InRange(Fill("ClearReward"), 0.41f, 0.69f);
        EngineHost.Frames(120);
        Assert.Equal((0.7f, 300), (Fill("ClearReward"), S.User.Ruby));
    }

    [Fact]
    public void FullProgressGrantsEachRewardInTurn()
    {
        // Each update in classic mode fills the bar and grants the next reward in turn: rubies,
        // lightning, add-ball, undo. After the fourth, both the score and the reward index are
        // back at 0, and the rubies go from 300 to 350.
        S.Progress.LastTurnClassic = 50;
        Raise(E.CLICK_PLAY_CLASSIC);
        string[] icons = { "ruby", "skill_lightning", "skill_addball", "skill_undo" };
        foreach (string icon in icons)
        {
            Update(false);
            Assert.Equal((icon, "reward_not_full"), (SpriteOf("ClassicRewardType"), SpriteOf("ClassicRewardFrame")));
            EngineHost.Frames(150);
            Assert.Equal("reward_full", SpriteOf("ClassicRewardFrame"));
        }
        var u = S.User;
        Assert.Equal((350, 2, 3, 2, 0, 0), (u.Ruby, u.LightningSkillCount, u.AddBallSkillCount, u.UndoSkillCount,
            S.RewardData.CurrentScore, S.RewardData.CurrentIndex));
        Assert.True(Raised("SHOW_REWARD_EFFECT Ruby 50") && Raised("SHOW_REWARD_EFFECT Undo 1"));
        Assert.Equal(4, S.Log.Events.Count(e => e == "UPDATE_RUBY 350"));
    }

    [Fact]
    public void FailAndReshowAddNothingAndOnePointCanFillTheBar()
    {
        S.RewardData.CurrentScore = 99;
        S.Progress.ScoreLevel = 500;
        S.Progress.ScoreBalls100 = 10;
        Raise(E.FIRST_TIME_PLAY);
        // A fail adds nothing even with a level score of 500, and a reshow with clear set also
        // adds nothing, so CurrentScore stays at 99.
        Update(false);
        Assert.Equal(("X50", "", 99), (TextOf("FailRewardAmount"), TextOf("ClearRewardAmount"), S.RewardData.CurrentScore));
        Update(true, true);
        Assert.Equal(("X50", 99), (TextOf("ClearRewardAmount"), S.RewardData.CurrentScore));
        // In hundred-ball mode, a score of 10 adds 10 / 10 = 1 point, just as 300 gave 30 above.
        // That takes 99 to 100, fills the bar, grants 50 rubies (300 to 350) and resets the score
        // to 0.
        Raise(E.CLICK_PLAY_100);
        Update(false);
        Assert.True(TextOf("OneHundredRewardAmount") == "X50" && Raised("SHOW_REWARD_EFFECT Ruby 50"));
        EngineHost.Frames(150);
        Assert.Equal((350, 0), (S.User.Ruby, S.RewardData.CurrentScore));
    }
}
