/*
 * Drives the level screen by raising game events and calling Systems.HitPoint directly, then
 * checks labels, star sprites, the progress bar, the result panels and the logged events. Play
 * stores an index in S.Levels.currentIndex before raising its event, so the started level is that
 * index. Hit waits 120 frames after scoring so the bar and star animations have finished before
 * anything is read. Within each test, every step depends on the state left by the one before, so
 * the order of steps matters.
 */
using System.Linq;
using DORLAVIA;
using StoreServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = DORLAVIA.GameEvent;

namespace Tests;

public class LevelTests : SceneTest
{
    /// <summary>
    /// The index must be set before the event is raised, because the start event reads it; once the
    /// level screen is attached, the label shows index + 1 (Play(3) shows "4").
    /// </summary>
    void Play(int index, E e = E.TEST_START_NEW) { S.Levels.currentIndex = index; Raise(e); }
    void Hit(int damage) { Systems.HitPoint.OnHit(damage); EngineHost.Frames(120); }
    /// <summary>
    /// Reads the sprite names of Star1 to Star3, drops their first five characters and joins the
    /// rest with commas, giving strings such as "on,on,off".
    /// </summary>
    string Stars() => string.Join(",", new[] { 1, 2, 3 }.Select(i => SpriteOf("Star" + i)[5..]));
    float Fill() => S.Find<Image>("ProgressBar").fillAmount;

    [Fact]
    public void TabsActivateScreenAndAttachScore()
    {
        // After each tab click, starting level 30 leaves the label at its old value, so the level
        // screen no longer follows start events. A play event, alternating between
        // CLICK_PLAY_LEVEL and FIRST_TIME_PLAY, makes it follow them again, and Play(i + 1) then
        // shows i + 2.
        Play(0);
        E[] tabs = { E.CLICK_TAB_SHOP, E.CLICK_TAB_100_BALL, E.CLICK_TAB_CLASSIC, E.CLICK_TAB_BALL, E.CLICK_TAB_LB };
        for (int i = 0; i < tabs.Length; i++)
        {
            Raise(tabs[i]);
            Play(30);
            Assert.Equal($"{i + 1}", TextOf("LevelNumber"));
            Raise(i % 2 == 0 ? E.CLICK_PLAY_LEVEL : E.FIRST_TIME_PLAY);
            Play(i + 1);
            Assert.Equal($"{i + 2}", TextOf("LevelNumber"));
        }
        // With the score handler cleared, going to another tab and back to the level tab must
        // attach it again; otherwise the hit of 7 would not reach the Score label.
        Systems.HitPoint.OnTotalScore = null;
        Raise(E.CLICK_TAB_SHOP);
        Raise(E.CLICK_TAB_LEVEL);
        Systems.HitPoint.OnHit(7);
        Assert.Equal("7", TextOf("Score"));
    }

    [Fact]
    public void NewLevelResetsBarStarsAndScore()
    {
        // On level index 2 the bar is full at 750, so a score of 400 fills 400 / 750 ≈ 0.533 and
        // lights two stars.
        Play(2);
        Hit(400);
        Assert.Equal(("on,on,off", 400f / 750), (Stars(), Fill()));
        Raise(E.TEST_NEXT_TURN);
        Raise(E.TEST_WIN);
        Play(3, E.CLICK_NEXT_LEVEL);
        // The next level starts from zero: score "0", an empty bar, only the first star sprite on,
        // the clear star off, Star2 back at x −40 and ScoreLevel 0.
        Assert.Equal(("4", "0", 0f, "on,off,off", "star_ui_off", -40, 0),
            (TextOf("LevelNumber"), TextOf("Score"), Fill(), Stars(), SpriteOf("ClearStar1"),
             Mathf.RoundToInt(S.Find<Image>("Star2").rectTransform.anchoredPosition.x), S.Progress.ScoreLevel));
        Assert.False(Active("StageClear"));
        Systems.HitPoint.OnHit(10);
        Assert.Equal("10", TextOf("Score"));
    }

    [Fact]
    public void BarAnimatesToScoreStarsFollowItAndUndoGoesBack()
    {
        // BonusDam is added to each hit, so 45 + 5 shows "50" after one frame, while the bar has
        // only just started to move.
        Play(0);
        Systems.HitPoint.BonusDam = 5;
        Systems.HitPoint.OnHit(45);
        EngineHost.Frame();
        Assert.Equal("50", TextOf("Score"));
        Assert.InRange(Fill(), 0.001f, 0.1f);
        // 50 + 95 + 5 = 150, and on level 0 the bar is full at 250, so the fill is 150 / 250 = 0.6
        // with two stars.
        Hit(95);
        Assert.Equal(("on,on,off", 0.6f), (Stars(), Fill()));
        // The end of the turn stores the 150 as the level score, the last score and level 0's best
        // score, and this is the value that undo returns to.
        Raise(E.TEST_NEXT_TURN);
        Assert.Equal((150, 150, 150), (S.Progress.ScoreLevel, S.Progress.LastScore, S.Levels.levelStates[0].BestScore));
        Hit(100);
        Assert.Equal("on,on,on", Stars());
        Raise(E.SKILL_UNDO_SHOT);
        Assert.Equal(("150", "on,on,off", 0.6f), (TextOf("Score"), Stars(), Fill()));
        // This time the score shows "250" and not "255", so the end of the turn has reset BonusDam
        // to 0.
        Hit(100);
        Assert.Equal(("250", "on,on,on"), (TextOf("Score"), Stars()));
        Raise(E.SKILL_UNDO_SHOT);
        // 150 + 99 = 249 keeps two stars, and one more point reaches exactly 250 for the third, so
        // the third star's threshold is inclusive.
        Hit(99);
        Assert.Equal("on,on,off", Stars());
        Hit(1);
        Assert.Equal("on,on,on", Stars());
    }

    [Fact]
    public void WinShowsClearPanelWithGiftAndGameOverShowsFailPanel()
    {
        // With ABTestReward at 1 the clear panel shows the gift, but GiftAmount stays hidden until
        // a reward has been rolled and delivered through SET_REWARD_GO and REWARD_GO_DONE.
        RemoteConfig.Set("ABTestReward", 1);
        Play(0);
        Hit(150);
        Raise(E.TEST_NEXT_TURN);
        Raise(E.TEST_WIN);
        Assert.True(Active("StageClear") && Active("Gift") && Active("ClearRemoveAds") && !Active("GiftAmount"));
        Assert.Equal(("1", "150", "star_ui_on", "star_ui_on", "star_ui_off"), (TextOf("ClearLevel"), TextOf("ClearScore"),
            SpriteOf("ClearStar1"), SpriteOf("ClearStar2"), SpriteOf("ClearStar3")));
        Assert.True(Raised("RANDOM_REWARD_GO") && Raised("UPDATE_REWARD_PROGRESS True False False"));
        Raise(E.SET_REWARD_GO, RewardType.Lightning, 2);
        Raise(E.REWARD_GO_DONE);
        Assert.Equal(("skill_lightning", "x 2", true), (SpriteOf("GiftReward"), TextOf("GiftAmount"), Active("GiftAmount")));
        // With group 2, a later win shows no gift; the game-over panel repeats the same level and
        // score and raises the reward update with clear set to false.
        RemoteConfig.Set("ABTestReward", 2);
        Raise(E.TEST_WIN);
        Assert.False(Active("Gift"));
        Raise(E.TEST_GAME_OVER);
        Assert.True(Active("StageFail") && Active("FailRemoveAds") && Raised("UPDATE_REWARD_PROGRESS False False False"));
        Assert.Equal(("1", "150"), (TextOf("FailLevel"), TextOf("FailScore")));
    }

    [Fact]
    public void RatePromptOnEvery20thAndroidLevelUntilRated()
    {
        // Rate prompts appear only on Android, at level index 19 (level 20), on both a win and a
        // game over. Answer "1" stores Rate as false, so the prompt comes back. Answers "2" and
        // "0" store true and stop it, which is why the game over at the count of 3 adds nothing.
        // After Rate is cleared again, a Linux player still gets no prompt.
        var data = ServicesManager.DataNormal();
        EngineHost.Platform = RuntimePlatform.Android;
        Play(18, E.TEST_WIN);
        Assert.Empty(NativeToolkit.RatePrompts);
        NativeToolkit.RateAnswer = "1";
        Play(19, E.TEST_GAME_OVER);
        Assert.True(data.HasKey("Rate") && !data.GetBool("Rate", true));
        NativeToolkit.RateAnswer = null;
        Raise(E.TEST_WIN);
        Assert.False(data.GetBool("Rate", true));
        NativeToolkit.RateAnswer = "2";
        Raise(E.TEST_WIN);
        Assert.True(data.GetBool("Rate", false));
        Raise(E.TEST_GAME_OVER);
        Assert.Equal(3, NativeToolkit.RatePrompts.Count);
        data.SetBool("Rate", false);
        NativeToolkit.RateAnswer = "0";
        Raise(E.TEST_WIN);
        Assert.True(data.GetBool("Rate", false));
        data.SetBool("Rate", false);
        EngineHost.Platform = RuntimePlatform.LinuxPlayer;
        Raise(E.TEST_WIN);
        Assert.Equal(4, NativeToolkit.RatePrompts.Count);
    }

    [Fact]
    public void PanelsTakeRubyAndNoAdsLinesShowAndMenuScrollsToBest()
    {
        Raise(E.TEST_WIN);
        Raise(E.TEST_GAME_OVER);
        // 12345 rubies are shortened to "12K" on both panels.
        Raise(E.UPDATE_RUBY, 12345);
        Assert.Equal(("12K", "12K"), (TextOf("ClearRubyText"), TextOf("FailRubyText")));
        Click("ClearRemoveAds");
        Click("FailRemoveAds");
        Assert.Equal(2, S.Log.Events.Count(e => e.StartsWith("IAP_NOADS_CLICK")));
        Raise(E.ACTIVE_NO_ADS);
        Assert.False(Active("ClearRemoveAds") || Active("FailRemoveAds"));
        // The LineDown label does not simply repeat the raised value: 20 shows "7" and 5 shows
        // "0".
        Raise(E.UPDATE_LINEDOWN, 20);
        Assert.Equal("7", TextOf("LineDown"));
        Raise(E.UPDATE_LINEDOWN, 5);
        Assert.Equal("0", TextOf("LineDown"));
        // With best pass level 25, going back to the menu hides every level panel and scrolls the
        // list to zero-based index 24, with exactly one refresh.
        S.Progress.BestPassLevel = 25;
        Raise(E.CLICK_MENU);
        Assert.False(Active("StageClear") || Active("StageFail") || Active("LevelTopPanel"));
        var list = S.Find<LoopVerticalScrollRect>("LevelList");
        Assert.Equal((24, 1), (list.FirstIndex, list.RefreshCount));
    }
}
