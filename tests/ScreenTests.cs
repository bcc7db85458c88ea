/*
 * Tests the menu and in-game screens: the placement of the tabs and separator lines, swipes, the
 * pause and setting popups, the continue popup with its countdown and rising prices, skills paid
 * by count, rubies or the shop, ruby labels, the reward effect and the outside link. Do clears the
 * event log, runs an action and returns the logged events joined by commas, after skipping the
 * first ones. Each class passes its own remote-config or layout setup to SceneTest, so the same
 * scene is checked under the continue variants 0 and 1, the banner group 1 and a shorter screen.
 */
using System;
using System.Linq;
using DORLAVIA;
using StoreServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using E = DORLAVIA.GameEvent;

namespace Tests;

public class ScreenTests : SceneTest
{
    public ScreenTests() : base(() => RemoteConfig.Set("ABTestContinue", 0)) {}

    /// <summary>
    /// The log is cleared first, so the result holds only what the action raised. For example,
    /// Do(() =&gt; Click("SettingBtn")) returns "CLICK_SETTING,TEST_PAUSE".
    /// </summary>
    string Do(Action a, int skip = 0) { S.Log.Events.Clear(); a(); return string.Join(",", S.Log.Events.Skip(skip)); }
    // The events it raised in turn.
    string Do(E e) => Do(() => Raise(e), 1);
    /// <summary>
    /// Fill of the continue countdown ring; it starts at 1 and falls as time runs out.
    /// </summary>
    float Fill => S.Find<Image>("CountRing").fillAmount;

    [Fact]
    public void TabEventsPlaceBigTabAndLines()
    {
        string[] names = { "Shop", "100Ball", "Level", "Classic", "Leaderboard" };
        E[] events = { E.CLICK_TAB_SHOP, E.CLICK_TAB_100_BALL, E.CLICK_TAB_LEVEL, E.CLICK_TAB_LB, E.CLICK_TAB_CLASSIC, E.CLICK_TAB_BALL };
        // Maps each event to a tab slot: leaderboard and ball both go to slot 4, classic to slot
        // 3.
        int[] slots = { 0, 1, 2, 4, 3, 4 };
        var big = S.Find<RectTransform>("BigTab");
        for (int k = 0; k < 6; k++)
        {
            int i = slots[k];
            string n = names[i].ToLower();
            Raise(events[k]);
            Assert.Equal(i, big.GetSiblingIndex());
            Assert.Equal("tab_icon_" + n, SpriteOf("BigTabIcon"));
            Assert.Equal("tab_name_" + n, SpriteOf("BigTabName"));
            // The big tab moves 175 per slot from −350, so slot 2 sits at 0.
            Assert.Equal(-350f + 175 * i, big.anchoredPosition.x);
            for (int t = 0; t < 5; t++)
            {
                // The small tab at the chosen slot is hidden and every other one is shown.
                Assert.Equal(t != i, Active("Tab" + names[t]));
            }
            for (int c = 0; c < 4; c++)
            {
                // The lines left of the big tab move 125 further left. For slot 2 they are at
                // −325, −150, 150 and 325.
                Assert.Equal((c < i ? -325f : -200f) + 175 * c, S.Find<RectTransform>("Line" + c).anchoredPosition.x);
            }
        }
    }

    [Fact]
    public void SmallTabsAndSwipeChooseTabs()
    {
        var swipe = S.Find<SwipeMenu>("Tab");
        Assert.Equal("CLICK_TAB_SHOP", Do(() => Click("TabShop")));
        // A swipe steps one slot from the current tab and passes false with the event. Past the
        // last tab, the swipe raises nothing.
        Assert.Equal("CLICK_TAB_100_BALL False", Do(() => swipe.Swipe(1)));
        Assert.Equal("CLICK_TAB_LB", Do(() => Click("TabLeaderboard")));
        Assert.Equal("", Do(() => swipe.Swipe(1)));
        Assert.Equal("CLICK_TAB_CLASSIC False", Do(() => swipe.Swipe(-1)));
    }

    [Fact]
    public void PauseAndSettingPopups()
    {
        // Opening either popup also pauses the game, and closing it resumes the game.
        Assert.Equal("CLICK_SETTING,TEST_PAUSE", Do(() => Click("SettingBtn")));
        Assert.True(Active("SettingPopup"));
        Assert.Equal("CLICK_CLOSE_SETTING,TEST_RESUME", Do(() => Click("CloseSettingBtn")));
        Assert.False(Active("SettingPopup"));
        Raise(E.TEST_START_NEW);
        Assert.Equal("CLICK_PAUSE,TEST_PAUSE", Do(() => Click("PauseBtn")));
        Assert.True(Active("PauseRemoveAds"));
        Assert.Equal("Remove Ads", TextOf("PauseRemoveAdsName"));
        Assert.Equal("$2.99", TextOf("PauseRemoveAdsPrice"));
        Assert.Equal("CLICK_CLOSE_PAUSE,TEST_RESUME", Do(() => Click("ClosePauseBtn")));
        Assert.False(Active("PausePopup"));
        // With no-ads already owned the remove-ads row is hidden when the popup opens, and
        // ACTIVE_NO_ADS also hides it while the popup is open.
        S.User.IsNoAds = true;
        Raise(E.CLICK_PAUSE);
        Assert.True(Active("PausePopup") && !Active("PauseRemoveAds"));
        Click("RetryBtn");
        Assert.False(Active("PausePopup"));
        S.User.IsNoAds = false;
        Raise(E.CLICK_PAUSE);
        Raise(E.ACTIVE_NO_ADS);
        Assert.False(Active("PauseRemoveAds"));
    }

    [Fact]
    public void InGameFlowAndBackToMenuTab()
    {
        Raise(E.CLICK_TAB_CLASSIC);
        S.Continue.Count = 2;
        Systems.HitPoint.BonusDam = 1;
        // Starting a game resets the continue count and BonusDam to 0, and the screen changes to
        // the in-game background.
        Raise(E.TEST_START_NEW);
        Assert.True(Active("IngameScreen") && Active("BeforeShot") && Active("LogoTop"));
        Assert.False(Active("MenuScreen") || Active("AfterShot"));
        Assert.Equal("bg_ingame", SpriteOf("Background"));
        Assert.Equal(0, S.Continue.Count + Systems.HitPoint.BonusDam);
        Raise(E.TEST_SHOT_BALL);
        Assert.True(Active("AfterShot") && !Active("BeforeShot"));
        Systems.HitPoint.BonusDam = 1;
        // The end of a turn returns to the before-shot state and resets BonusDam again.
        Raise(E.TEST_NEXT_TURN);
        Assert.True(Active("BeforeShot") && !Active("AfterShot") && Systems.HitPoint.BonusDam == 0);
        Raise(E.CLICK_PAUSE);
        // The time scale is set to 0 to show that the menu button restores it to 1, hides the
        // pause popup and reopens the menu on the classic tab.
        Time.timeScale = 0f;
        Click("MenuBtn");
        Assert.True(Active("MenuScreen") && !Active("IngameScreen") && !Active("PausePopup"));
        Assert.Equal("bg_menu", SpriteOf("Background"));
        Assert.Equal("tab_icon_classic", SpriteOf("BigTabIcon"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ContinueCountdownEndsGame()
    {
        Raise(E.SHOW_CONTINUE);
        // Continue variant 0 shows the second title and no icon, and offers a continue for 50
        // rubies.
        Assert.True(Active("ContinuePopup") && Active("ContinueTitle2") && !Active("ContinueTitle1") && !Active("ContinueIcon1"));
        Assert.Equal("50", TextOf("ContinuePrice"));
        Assert.Equal("Continue for 50 rubies", TextOf("ContinueText"));
        // The ring is about half empty after 149 frames, and the game is over by about frame 304.
        EngineHost.Frames(149);
        Assert.Equal(0.5, Fill, 2);
        EngineHost.Frames(155);
        Assert.True(Raised("TEST_GAME_OVER") && !Active("ContinuePopup"));
    }

    [Fact]
    public void ContinuePaysOrOpensShop()
    {
        Raise(E.SHOW_CONTINUE);
        // Continue prices double each time: 50, 100, then 200. The rubies go 300 → 250, then 400 →
        // 300, then 300 → 100.
        Assert.Equal("CLICK_CONTINUE,UPDATE_RUBY 250,CONTINUE_AFTER_LOSE 0", Do(() => Click("ContinueBtn")));
        Assert.False(Active("ContinuePopup"));
        S.User.Ruby = 99;
        Raise(E.SHOW_CONTINUE);
        Assert.Equal("100", TextOf("ContinuePrice"));
        // With 99 rubies and a price of 100, the shop opens with "Continue" and the countdown is
        // held, so 320 frames later there is still no game over.
        Assert.Equal("OPEN_POPUP_SHOP Continue", Do(E.CLICK_CONTINUE));
        EngineHost.Frames(320);
        Assert.True(Active("ContinuePopup") && Fill > 0.99f && !Raised("TEST_GAME_OVER"));
        S.User.Ruby = 400;
        // Closing the shop restarts the countdown, so the ring drops below 0.85 within 60 frames.
        Raise(E.CLOSE_POPUP_SHOP);
        EngineHost.Frames(60);
        Assert.True(Active("ContinuePopup") && Fill < 0.85f);
        Assert.Equal("UPDATE_RUBY 300,CONTINUE_AFTER_LOSE 1", Do(E.CLICK_CONTINUE));
        Assert.Equal(0, Systems.HitPoint.BonusDam);
        Raise(E.SHOW_CONTINUE);
        Assert.Equal("UPDATE_RUBY 100,CONTINUE_AFTER_LOSE 2", Do(E.CLICK_CONTINUE));
        // The third continue sets BonusDam to 1, while the second leaves it at 0.
        Assert.Equal(1, Systems.HitPoint.BonusDam);
        // After three continues, a fourth SHOW_CONTINUE ends the game at once.
        Assert.StartsWith("TEST_GAME_OVER", Do(E.SHOW_CONTINUE));
        Assert.False(Active("ContinuePopup"));
    }

    [Fact]
    public void CloseContinueEndsGame()
    {
        Raise(E.SHOW_CONTINUE);
        Click("CloseContinueBtn");
        Assert.Single(S.Log.Events, "TEST_GAME_OVER");
        Assert.False(Active("ContinuePopup"));
    }

    [Fact]
    public void SkillsUseChargeRubiesOrShop()
    {
        Raise(E.TEST_START_NEW);
        Raise(E.TEST_SHOT_BALL);
        // The first use of each skill costs nothing. After that, undo and add-ball cost 100 rubies
        // and lightning costs 200. When there are not enough rubies, the shop opens with
        // "Playing".
        Assert.Equal("SKILL_UNDO_SHOT", Do(E.CLICK_SKILL_UNDO));
        Assert.True(Active("BeforeShot"));
        Raise(E.TEST_SHOT_BALL);
        Assert.True(Active("UndoPrice") && !Active("UndoCount"));
        Assert.Equal("CLICK_SKILL_UNDO,UPDATE_RUBY 200,SKILL_UNDO_SHOT", Do(() => Click("SkillUndo")));
        Assert.Equal("SKILL_ADD_BALLS", Do(E.CLICK_SKILL_ADDBALL));
        Assert.Equal("UPDATE_RUBY 100,SKILL_ADD_BALLS", Do(E.CLICK_SKILL_ADDBALL));
        Assert.Equal("SKILL_LIGHTNING", Do(E.CLICK_SKILL_LIGHTNING));
        Assert.Equal("OPEN_POPUP_SHOP Playing", Do(E.CLICK_SKILL_LIGHTNING));
        // Closing the shop during play must not open the continue popup.
        Raise(E.CLOSE_POPUP_SHOP);
        Assert.False(Active("ContinuePopup"));
        S.User.Ruby = 200;
        Assert.Equal("UPDATE_RUBY 0,SKILL_LIGHTNING", Do(E.CLICK_SKILL_LIGHTNING));
        Assert.Equal("OPEN_POPUP_SHOP Playing", Do(E.CLICK_SKILL_UNDO));
        Assert.Equal("OPEN_POPUP_SHOP Playing", Do(E.CLICK_SKILL_ADDBALL));
        // While the tutorial runs, lightning and add-ball work with no rubies left.
        Systems.Tutorial.SetRunTutorial(true);
        Assert.Equal("SKILL_LIGHTNING", Do(E.CLICK_SKILL_LIGHTNING));
        Assert.Equal("SKILL_ADD_BALLS", Do(E.CLICK_SKILL_ADDBALL));
    }

    [Fact]
    public void UpdateRubySetsBothLabels()
    {
        // Values below 10000 are shown in full. Larger ones are cut down to whole thousands or
        // millions: 15999 shows "15K".
        foreach (var (value, text) in new[] { (9999, "9999"), (15999, "15K"), (12345678, "12M") })
        {
            Raise(E.UPDATE_RUBY, value);
            Assert.Equal(text, TextOf("RubyMenu"));
            Assert.Equal(text, TextOf("RubyIngame"));
        }
    }

    [Fact]
    public void RewardEffectShowsAndHides()
    {
        string[] icons = { "ruby", "skill_addball", "skill_lightning", "skill_undo" };
        for (int i = 0; i < 4; i++)
        {
            // Reward types 0 to 3 map to the ruby, add-ball, lightning and undo icons. Each new
            // effect replaces the one before.
            Raise(E.SHOW_REWARD_EFFECT, (RewardType)i, i + 2);
            Assert.True(Active("EffectReward"));
            Assert.Equal(icons[i], SpriteOf("EffectRewardIcon"));
            Assert.Equal("x " + (i + 2), TextOf("EffectRewardAmount"));
        }
        Click("CloseRewardBtn");
        Assert.True(!Active("EffectReward") && Raised("HIDE_REWARD_EFFECT"));
    }

    [Fact]
    public void FacebookOpensPage()
    {
        Click("FacebookBtn");
        // The button opens exactly one page and no other URL.
        Assert.Equal(new[] { "https://www.facebook.com/examplegames/" }, EngineHost.OpenedUrls);
    }
}

public class ScreenVariantTests : SceneTest
{
    public ScreenVariantTests() : base(() => { RemoteConfig.Set("ABTestContinue", 1); RemoteConfig.Set("ABTestBanner", 1); }) {}

    [Fact]
    public void ContinueVariantOneHasNoCountdown()
    {
        // Variant 1 shows the first icon and title, and never counts down, even after 400 frames.
        // The next popup after a continue shows the second icon.
        Raise(E.SHOW_CONTINUE);
        Assert.True(Active("ContinueIcon1") && Active("ContinueTitle1") && !Active("ContinueTitle2"));
        EngineHost.Frames(400);
        Assert.True(Active("ContinuePopup") && !Raised("TEST_GAME_OVER"));
        Click("ContinueBtn");
        Raise(E.SHOW_CONTINUE);
        Assert.True(Active("ContinueIcon2") && !Active("ContinueIcon1"));
    }

    [Fact]
    public void BannerGroupOneDrivesBottomLogo()
    {
        // In banner group 1 the bottom logo is used instead of the top one. It is hidden when an
        // ad loads and shown again when loading fails.
        Raise(E.TEST_START_NEW);
        Assert.True(Active("LogoBot") && !Active("LogoTop"));
        Raise(E.HIDE_LOGO_AFTER_LOADED_AD);
        Assert.False(Active("LogoBot"));
        Raise(E.SHOW_LOGO_AD_LOAD_FAIL);
        Assert.True(Active("LogoBot"));
        // With no-ads owned, a loaded ad must not hide the logo. The test hides the logo itself
        // first, so the check sees the event turn it back on.
        S.User.IsNoAds = true;
        S.Find("LogoBot").SetActive(false);
        Raise(E.HIDE_LOGO_AFTER_LOADED_AD);
        Assert.True(Active("LogoBot"));
    }
}

public class ScreenLayoutTests : SceneTest
{
    // Changes the layout before the start and just after it.
    public class Nudge : MonoBehaviour
    {
        /// <summary>
        /// Runs before the scene starts: the in-game screen is set to 540 × 1200 and the play-area
        /// rect is moved to (1, 2).
        /// </summary>
        void Awake()
        {
            Rect("IngameScreen").sizeDelta = new Vector2(540, 1200);
            Rect("PlayAreaRect").localPosition = new Vector3(1, 2, 0);
        }

        /// <summary>
        /// Moves BigTab once on the first frame, then disables itself so the change is not
        /// repeated.
        /// </summary>
        void Update()
        {
            Rect("BigTab").anchoredPosition = new Vector2(9, 9);
            enabled = false;
        }

        /// <summary>
        /// Looks up the object by name among all engine objects; First throws if none is found.
        /// </summary>
        static RectTransform Rect(string name) => EngineHost.AllObjects.First(g => g.name == name).GetComponent<RectTransform>();
    }

    /// <summary>
    /// The screen height is set and Nudge is created in setup, so both are in place before the
    /// scene starts.
    /// </summary>
    public ScreenLayoutTests() : base(() => { EngineHost.ScreenHeight = 1620; new GameObject("Nudge").AddComponent<Nudge>(); }) {}

    [Fact]
    public void PlayAreaColliderFitsRect()
    {
        var box = S.Find<BoxCollider2D>("PlayArea");
        // In the 9:16 camera; fails now, FixPlayArea runs first.
        Assert.Equal(10.0 * 9 / 16 * 1000 / 540 * 0.5, box.size.x, 3);
        Assert.Equal(6.25, box.size.y, 3);
        // The collider follows the play-area rect that Nudge moved to (1, 2, 0).
        Assert.Equal("(1.0, 2.0, 0.0)", box.transform.position.ToString());
    }

    [Fact]
    public void WideScreenSetTo9By16()
    {
        // 1620 × 9 / 16 = 911.25, and the whole-number part is the width.
        Assert.Equal(911, Screen.width);
        Assert.Equal(0.5625f, Camera.main.aspect);
        // BigTab ends up back at x 0 even though Nudge moved it to (9, 9) on its first frame.
        Assert.Equal(0f, S.Find<RectTransform>("BigTab").anchoredPosition.x);
    }
}
