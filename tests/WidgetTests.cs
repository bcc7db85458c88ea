/*
 * Builds small UI trees by hand and attaches widget components to them: store rows, ball rows,
 * daily rewards, pack popups, the classic result panel, tweens and buttons. The test then checks
 * their texts, sprites, active states, tween values and raised events. Node names follow a fixed
 * scheme, so widgets that find their children by position receive them in the order they expect.
 * Clicked clears the log, clicks the button and requires exactly one logged event equal to the
 * expected one. Store runs the shared checks for every store row type through dynamic calls.
 */
using System;
using DG.Tweening;
using DORLAVIA;
using StoreServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DORLAVIA.GameEvent;
using static Start.SceneBuilder;
using static Xunit.Assert;

namespace Tests;

public class WidgetTests : SceneTest
{
    /// <summary>
    /// Single throws unless exactly one event was logged, so a click that raises nothing, or raises
    /// two events, fails here.
    /// </summary>
    void Clicked(Button b, string ev) { S.Log.Events.Clear(); EngineHost.Click(b); Equal(ev, Single(S.Log.Events)); }

    string[] T(params string[] n) => Array.ConvertAll(n, TextOf);
    static void F(int n) => EngineHost.Frames(n);
    static Transform N(string n, Transform p = null) => UI(n, p, 200, 60).transform;
    static Text X(string n, Transform p) => Txt(n, p, "");
    // Node n; its child k is the Text n + "T".
    static void At(string n, Transform p, int k = 1) { var t = N(n, p); for (int i = 0; i < k; i++) N(n + i, t); X(n + "T", t); }
    /// <summary>
    /// A button whose price text is its child named n + "P".
    /// </summary>
    static Button Buy(string n, Transform p) { var b = Btn(n, p, null); X(n + "P", b.transform); return b; }

    static IapItem Item(string id, float price)
    {
        var i = ScriptableObject.CreateInstance<IapItem>();
        (i.Id, i.Name, i.Price, i.Ruby, i.Lightning, i.AddBall, i.Undo) = (id, "Pack", price, 500, 2, 3, 4);
        return i;
    }

    void Store(MonoBehaviour row, IapItem item, Button buy, string ev, string price)
    {
        dynamic r = row;
        // No-ads rows keep their item in a field with a different name from pack and ruby rows.
        Set(row, row is IapNoAdsUI ? "m_NoAdsItem" : "m_IapItem", item);
        var t = buy.GetComponentInChildren<Text>();
        // SetData is called twice to show that a repeated call still gives the same price text.
        r.SetData(); r.SetData(); Equal(price, t.text);
        Clicked(buy, ev);
        // A localized price of 1.5 is shown as "$1.50", and the length of that text is 5.
        IapStore.Products[item.Id] = 1.5m; r.SetLocalizedPrice();
        t.resizeTextForBestFit = true; var gen = new TextGenerator(); r.SetGenerationSettings(gen);
        Equal(("$1.50", 5, 40, 60), (t.text, (int)r.GetLengthPrice(), (int)r.GetBestFitSize(), gen.fontSizeUsedForBestFit));
        // A fixed font size turns best fit off.
        r.SetFontSize(25); Equal((false, 25), (t.resizeTextForBestFit, t.fontSize));
    }

    [Fact]
    public void StoreRowsPriceClickAndFit()
    {
        // The fail panel is shown by hand so that its remove-ads button can be clicked.
        S.Find("StageFail").SetActive(true); Clicked(S.Find<Button>("FailRemoveAds"), "IAP_NOADS_CLICK");
        Raise(CLICK_PAUSE);
        Store(S.Find<IapNoAdsUI>("PauseRemoveAds"), S.NoAds, S.Find<Button>("PauseRemoveAdsBuyBtn"), "IAP_NOADS_CLICK", "$2.99");

        var p = N("Pk"); X("PkName", p); N("PkIcon", p);
        var rows = N("PkRows", p);
        // The four rows are given the item's ruby, lightning, add-ball and undo amounts, in that
        // order.
        for (int i = 0; i < 4; i++) At("Pk" + i, rows);
        Store(p.gameObject.AddComponent<IapPackUI>(), Item("pack", 4.99f), Buy("PkBuy", p), "IAP_PACK_CLICK", "$4.99");
        Equal(new[] { "Pack", "500", "2", "3", "4" }, T("PkName", "Pk0T", "Pk1T", "Pk2T", "Pk3T"));

        // With k set to 0, "RbT" is the first child of "Rb" and receives the item's 500 rubies.
        var rb = N("Rb"); N("RbIcon", rb); At("Rb", rb, 0);
        Store(rb.gameObject.AddComponent<IapRubyUI>(), Item("ruby", 0.99f), Buy("RbBuy", rb), "IAP_RUBY_CLICK", "$0.99");
        Equal("500", TextOf("RbT"));
    }

    [Fact]
    public void BallRowLabelsLocksAndClicks()
    {
        var row = N("Bl"); N("BlIcon", row); var des = N("BlDes", row);
        foreach (string n in new[] { "Speed", "Size", "Bonus", "Skill" }) X("Bl" + n, des);
        var buy = Btn("BlBuy", row, null); At("BlLock", buy.transform, 0); N("BlOpen", buy.transform);
        var ui = row.gameObject.AddComponent<BallUI>(); var info = ScriptableObject.CreateInstance<BallInfo>();
        (info.Speed, info.Size, info.BallCount, info.Price) = (12.5f, 3f, 2, 150); ui.SetData(info);
        // The labels add units and prefixes: "mm/s", "mm", "+" for the ball count and "None" for
        // the skill. The price goes into the lock's text.
        Equal(new[] { "Speed: 12.5mm/s", "Size: 3mm", "Bonus: +2", "Skill: None", "150" }, T("BlSpeed", "BlSize", "BlBonus", "BlSkill", "BlLockT"));
        // With the first flag false, the lock is shown and the button can be clicked. With both
        // flags true, the open marker is shown and the button is disabled.
        ui.SetState(false, true); Equal((true, false, true), (Active("BlLock"), Active("BlOpen"), buy.interactable));
        ui.SetState(true, true); Equal((false, true, false), (Active("BlLock"), Active("BlOpen"), buy.interactable));
        ui.SetState(true, false); Clicked(buy, "SHOP_BALL_CLICK");
    }

    [Fact]
    public void DailyRewardIconAndClaim()
    {
        var d = N("Dy"); var icon = Img("DyIcon", d, null).transform; X("DyAmount", d); var tick = N("DyTick", N("DyClaimed", d));
        Img("DyBig", d, null); var ui = d.gameObject.AddComponent<DailyRewardUI>();
        Set(ui, "m_UndoIc", Spr("Undo")); Set(ui, "m_BigRubyIc", Spr("BigRuby"));
        object State() => (SpriteOf("DyIcon"), TextOf("DyAmount"), Active("DyClaimed"), Active("DyIcon"), Active("DyBig"), icon.localScale.x);
        ui.SetData(new Reward { type = RewardType.Undo, Amount = 3 }, true, false);
        // A claimed undo reward uses the undo icon at scale 0.5 with "X 3". A big ruby reward
        // hides the small icon, shows the big one and sets the scale to 0.25.
        Equal(("Undo", "X 3", true, true, false, 0.5f), State());
        ui.SetData(new Reward { type = RewardType.Ruby, Amount = 500 }, false, true);
        Equal(("BigRuby", "X 500", false, false, true, 0.25f), State());

        bool done = false; ui.PlayClaimEffect(() => done = true);
        // Thirty frames in, the tick has reached scale 1 but the callback has not run yet.
        F(30); Equal((true, 1f, false), (Active("DyClaimed"), tick.localScale.x, done));
        // With the time scale at 0, the callback still arrives between frames 55 and 65, so the
        // effect runs on unscaled time.
        Time.timeScale = 0f; F(25); False(done); F(10); True(done);
    }

    [Fact]
    public void PackAndRewardPopups()
    {
        var c = N("FxRows", N("Fx"));
        for (int i = 0; i < 4; i++) At("Fx" + i, c);
        // Init and then Hide leave the popup inactive until Show fills it with the item's four
        // amounts.
        var pack = c.parent.gameObject.AddComponent<EffectPack>(); pack.Init(); pack.Hide(); False(Active("Fx"));
        pack.Show(Item("", 1)); True(Active("Fx"));
        Equal(new[] { "x 500", "x 2", "x 3", "x 4" }, T("Fx0T", "Fx1T", "Fx2T", "Fx3T"));

        Raise(SHOW_REWARD_EFFECT, RewardType.Undo, 2);
        Equal((true, "skill_undo", "x 2"), (Active("EffectReward"), SpriteOf("EffectRewardIcon"), TextOf("EffectRewardAmount")));
        // An unknown reward type falls back to the ruby icon.
        Raise(SHOW_REWARD_EFFECT, (RewardType)9, 5); Equal("ruby", SpriteOf("EffectRewardIcon"));
        Raise(HIDE_REWARD_EFFECT); False(Active("EffectReward"));
    }

    [Fact]
    public void ClassicResultTurnsTweensRuby()
    {
        var des = N("ClDes", N("Cl"));
        // The children of ClDes are made in the order the panel expects them. ClBest gets two
        // children before its text, so that text is its third child.
        N("Cl0", des); At("ClRuby", des); N("Cl2", des); At("ClBest", des, 2); At("ClTurn", des); At("ClRow", des);
        N("Cl6", des); var retry = N("ClRetry", des); N("Cl8", des); var ads = N("ClAds", des);
        N("ClAdsIcon", ads); X("ClAdsName", ads); Buy("ClAdsBuy", ads);
        Set(ads.gameObject.AddComponent<IapNoAdsUI>(), "m_NoAdsItem", S.NoAds);
        // The reward row starts at y 40, and the show tween raises it to 50 within 30 frames.
        var reward = (RectTransform)S.Find("ClRowT").transform; reward.anchoredPosition = new Vector2(0, 40);
        var ui = des.parent.gameObject.AddComponent<ClassicResultUI>();
        foreach (var (ruby, text) in new[] { (9999, "9999"), (10000, "10K"), (10000000, "10M") }) { ui.UpdateRuby(ruby); Equal(text, TextOf("ClRubyT")); }
        ui.Init(); ui.Show(12, 7);
        Equal(new[] { "Remove Ads", "12", "7" }, T("ClAdsName", "ClBestT", "ClTurnT"));
        // The retry button has grown to 1.1 after 18 frames.
        F(18); Equal(1.1f, retry.localScale.x, 2); F(12); Equal(50f, reward.anchoredPosition.y, 1);
        // StopAllTween freezes every tween, so ten more frames change nothing.
        ui.StopAllTween(); var now = (retry.localScale, reward.anchoredPosition.y);
        F(10); Equal(now, (retry.localScale, reward.anchoredPosition.y));
        ui.ShowRemoveAdsBtn(false); False(Active("ClAds"));
    }

    [Fact]
    public void TweensCountUpAndPulse()
    {
        Text count = X("Up", null), small = X("Up2", null); Time.timeScale = 0f;
        // The count-ups run with the time scale at 0, so they use unscaled time. Both still show
        // "0" after 3 frames and reach 100 and 3 after 63.
        GeneralTween.StartTween(GeneralTween.TweenTextCountUp(count, 0, 100, 1f, 10));
        GeneralTween.StartTween(GeneralTween.TweenTextCountUp(small, 0, 3, 1f, 10));
        F(3); Equal(("0", "0"), (count.text, small.text)); F(60); Equal(("100", "3"), (count.text, small.text));

        Time.timeScale = 1f; Transform fail = N("Fail"), clear = N("Clear"), star = N("StarFx");
        Tween failTw = GeneralTween.TweeningFail((RectTransform)fail), clearTw = GeneralTween.TweeningClear((RectTransform)clear);
        var cfg = ScriptableObject.CreateInstance<EffectConfig>(); (cfg.StarClearTime, cfg.StarClearCurve) = (0.25f, Ease.Linear);
        GeneralTween.SetConfig(cfg); GeneralTween.TweeningStarClear(star);
        // After 18 frames the clear panel is at 1.2 and the fail panel at 1.4. The star's 0.25 s
        // linear tween has already reached 1.
        F(18); Equal((1.2f, 1.4f, 1f), (MathF.Round(clear.localScale.x, 1), MathF.Round(fail.localScale.x, 1), star.localScale.x));
        // Sixty frames later both panel tweens have finished, back at scale 1.
        F(60); Equal((1f, 1f, false, false), (fail.localScale.x, clear.localScale.x, failTw.IsPlaying(), clearTw.IsPlaying()));
    }

    [Fact]
    public void ButtonSpritesAndSound()
    {
        var b = Btn("Swap", null, null);
        b.spriteState = new SpriteState { pressedSprite = Spr("down"), disabledSprite = Spr("up") };
        var swap = b.gameObject.AddComponent<ButtonSpriteSwap>(); F(1);
        // Pressing shows the pressed sprite, and releasing shows the sprite set as disabled, named
        // "up" here.
        swap.OnPointerDown(); Equal("down", SpriteOf("Swap")); swap.OnPointerUp(); Equal("up", SpriteOf("Swap"));
        foreach (bool on in new[] { false, true })
        {
            // SetState shows the on object and hides the off object, or the other way round.
            S.Find<ButtonSound>("SoundBtn").SetState(on); Equal((on, !on), (S.Find("SoundOn").activeSelf, S.Find("SoundOff").activeSelf));
        }
        var tut = N("Tut").gameObject.AddComponent<ButtonTut>();
        Set(tut, "m_Normal", N("Normal", tut.transform).gameObject);
        Set(tut, "m_Pressed", N("Pressed", tut.transform).gameObject);
        tut.SetPressed(true); Equal((false, true), (Active("Normal"), Active("Pressed")));
        // SetPressed(true) shows only the pressed object, and Init returns to the normal one.
        tut.Init(); Equal((true, false), (Active("Normal"), Active("Pressed")));
    }
}
