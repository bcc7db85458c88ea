using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using DORLAVIA;
using EnhancedUI.EnhancedScroller;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DORLAVIA.GameEvent;

namespace Tests;

public class LeaderBoardTests : SceneTest
{
    [Fact]
    public void TabShowsNoticeLoginOrTable()
    {
        // Reachability is restored but the tab is clicked again without leaving it, and the notice
        // stays: the check is redone only on entering the tab.
        EngineHost.Reachability = NetworkReachability.NotReachable;
        Raise(CLICK_TAB_LB);
        EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Raise(CLICK_TAB_LB);
        Assert.Equal("NoInternet", Shown("NoInternet", "LBLogin", "LBTable"));
        Raise(CLICK_TAB_SHOP); Raise(CLICK_TAB_LB);
        Assert.Equal("LBLogin", Shown("NoInternet", "LBLogin", "LBTable"));
        Guest();
        // Friend board and Classic mode are chosen before leaving; after re-entering, the world
        // table and Level mode are back.
        Click("FriendLBBtn");
        Click("ClassicLBBtn");
        Raise(CLICK_TAB_SHOP); Raise(CLICK_TAB_LB);
        EngineHost.Settle();
        Assert.Equal("LBTable WorldTable", Shown("LBLogin", "LBTable", "WorldTable", "FriendTable"));
        Assert.Equal("lb_level_on", SpriteOf("LevelLBBtn"));
    }

    [Fact]
    public void GuestChecksNameThenShowsTableAndSubmitsCountry()
    {
        Raise(CLICK_TAB_LB);
        Click("GuestLoginBtn");
        // The name dialog locks both login buttons, and closing it unlocks them.
        Assert.True(Active("EnterName") && Open() == (false, false));
        Click("CloseNameBtn");
        Assert.True(!Active("EnterName") && Open() == (true, true));
        Click("GuestLoginBtn");
        // Both names are nine letters and digits, passing the length and character checks, so
        // taken fails only because the server already holds it.
        string taken = "t" + U(), nick = "g" + U();
        Post("submit_nick_name", "fbId", taken);
        // Blank, five characters, an underscore, then a held name: each gives the alert asserted
        // below, in that order, and frees the login buttons.
        foreach (string name in new[] { "  ", "abc12", "abc_def", taken })
        {
            Click("GuestLoginBtn");
            Confirm(name);
            Assert.Equal((true, true), Open());
        }
        Assert.Equal(new[]
        {
            ("Sorry!", "Nickname cannot be empty."),
            ("Invalid", "Your nickname must be between 6 and 12 characters."),
            ("Invalid", "Your nickname must contain only letter or digit."),
            ("Sorry!", "Nickname has been used.")
        }, NativeToolkit.Alerts);
        Assert.Equal("EnterName", Shown("EnterName", "LBTable"));
        Confirm(nick);
        Assert.Equal("LBTable", Shown("EnterName", "LBTable"));
        // The guest's nickname doubles as its user id.
        Assert.Equal((nick, "vn"), (ServicesManager.Login().GetUserId(), ServicesManager.Login().GetCountry()));
    }

    [Fact]
    public void FacebookWithoutServerNameAsksForOneThenShowsTable()
    {
        string id = "f" + U(), name = "n" + U(), taken = "t" + U();
        // Gives taken to another id, so the server refuses it for this one.
        Post("submit_name", "fbId", "o" + U(), "name", taken);
        FB.TestUserId = id;
        Raise(CLICK_TAB_LB);
        EngineHost.Click(Btn("FacebookLoginBtn"));
        Assert.False(Btn("FacebookLoginBtn").interactable); // locked while check_facebook is pending
        // The server has no name for this id, so the name dialog opens.
        EngineHost.Settle();
        Assert.Equal("EnterName", Shown("EnterName", "LBTable"));
        Confirm(taken); // a rejected name does not sign in
        Raise(CLICK_TAB_SHOP); Raise(CLICK_TAB_LB);
        Assert.Equal("EnterName", Shown("EnterName", "LBTable"));
        Confirm(name);
        Assert.Equal("LBTable", Shown("EnterName", "LBTable"));
        // The accepted name is stored under the login id, as check_facebook returns it.
        Assert.Contains(name, Post("check_facebook", "fbId", id));
        Assert.Equal("vn", ServicesManager.Login().GetCountry());
    }

    [Fact]
    public void FacebookRefusedReopensLoginAndKnownNameShowsTable()
    {
        Raise(CLICK_TAB_LB);
        // No test user id: the login is refused, the buttons come back and neither the dialog nor
        // the table shows.
        FB.TestUserId = null;
        Click("FacebookLoginBtn");
        Assert.Equal((true, true), Open());
        Assert.Equal("", Shown("EnterName", "LBTable"));
        string id = "f" + U(), name = "n" + U();
        // With a server name for this id, login skips the dialog and the own row shows it.
        Post("submit_name", "fbId", id, "name", name);
        FB.TestUserId = id;
        Click("FacebookLoginBtn");
        Assert.Equal("LBTable", Shown("EnterName", "LBTable"));
        Assert.Equal((name, "us"), (TextOf("MyRowName"), SpriteOf("MyRowFlag")));
    }

    [Fact]
    public void HundredBallBoardFillsCellsAndSyncsOwnBest()
    {
        // Scores near int.MaxValue put a, b and me next to each other in that order; c's 5 ranks
        // below.
        string me = Guest(), a = "a" + U(), b = "b" + U();
        // Only a gets a name and country, so b's row shows its id as the name and no flag.
        Post("submit_name", "fbId", a, "name", "Ann" + a);
        Post("submit_country", "fbId", a, "country", "jp");
        Seed(a, "balls100", 2000000002);
        Seed(b, "balls100", 2000000001);
        Seed("c" + U(), "balls100", 5);
        Seed(me, "balls100", 2000000000);
        // The local 12 is below the server's 2000000000 for me, so the own row and BestScore100
        // take the server value.
        Best("balls100", "12");
        Click("100BallLBBtn");
        Assert.Equal(("lb_onehundred_on", "lb_level_off", "lb_classic_off"), (SpriteOf("100BallLBBtn"), SpriteOf("LevelLBBtn"), SpriteOf("ClassicLBBtn")));
        var cells = Cells();
        Assert.Equal(new[] { "1", "2", "3", "<4" }, cells.Take(4).Select(Badge));
        var names = cells.Select(x => T(x, "m_UserName")).ToList();
        int ia = names.IndexOf("Ann" + a), ib = names.IndexOf(b), im = names.IndexOf(me);
        Assert.True(ia >= 0 && ia + 1 == ib && ib + 1 == im);
        Assert.Equal(("2000000002", "jp", true, false, null), (T(cells[ia], "m_Score100"), Flag(cells[ia]),
            On(cells[ia], "m_OneHundredMode"), On(cells[ia], "m_LevelMode"), Flag(cells[ib])));
        Assert.Equal((me, "2000000000", "vn"), (TextOf("MyRowName"), TextOf("MyRowScore100"), SpriteOf("MyRowFlag")));
        Assert.Equal(Badge(cells[im]), Badge(MyRow()));
        Assert.Equal(2000000000, S.Progress.BestScore100);
    }

    [Fact]
    public void ClassicBoardSubmitsBestAndRanksOwnRowPastFifty()
    {
        string me = Guest();
        // The server sorts scores descending, so fifty players at 13 rank above a submitted 12,
        // pushing the own rank past fifty.
        for (int i = 0; i < 50; i++) Seed("z" + U(), "classic", 13);
        Click("ClassicLBBtn"); // with the board loaded, the next click fetches only after its submit
        Best("classic", "12");
        Click("ClassicLBBtn");
        Assert.Equal(("lb_classic_on", "lb_level_off"), (SpriteOf("ClassicLBBtn"), SpriteOf("LevelLBBtn")));
        Assert.Equal(("12", "vn"), (TextOf("MyRowTurn"), SpriteOf("MyRowFlag")));
        Assert.Equal("MyRowClassic", Shown("MyRowClassic", "MyRowLevelMode"));
        string badge = Badge(MyRow());
        // A rank beyond the list shows as ">" and its number, at least 51 here.
        Assert.True(badge[0] == '>' && int.Parse(badge[1..]) > 50, badge);
        Assert.Equal(12, S.Progress.BestTurnClassic);
        var cells = Cells();
        // The fiftieth cell, index 49, shows "<50".
        Assert.True(cells.All(x => On(x, "m_ClassicMode") && !On(x, "m_LevelMode")) && Badge(cells[49]) == "<50");
    }

    [Fact]
    public void LevelBoardRanksLevelThenStarsFriendShowsPlaceholder()
    {
        string me = Guest(), a = "a" + U(), b = "b" + U();
        // a and b tie on level; the server orders ties by score2, the stars, so b with 3 precedes
        // a with 2.
        foreach (var (id, star) in new[] { (a, "2"), (b, "3") })
            Post("submit_score2", "fbId", id, "board", "level_best", "score", "2000000000", "board2", "level_star", "score2", star);
        Best("level_best", "12");
        Best("level_star", "3");
        var views = new[] { "WorldTable", "LBList", "FriendTable", "FriendComingSoon" };
        Click("FriendLBBtn");
        Assert.Equal("FriendTable FriendComingSoon", Shown(views));
        Click("WorldLBBtn");
        Assert.Equal("WorldTable LBList", Shown(views));
        Click("LevelLBBtn");
        var cells = Cells();
        var names = cells.Select(x => T(x, "m_UserName")).ToList();
        int ib = names.IndexOf(b);
        Assert.True(ib >= 0 && names.IndexOf(a) == ib + 1 && names.IndexOf(me) > ib + 1);
        Assert.Equal(("2000000000", "3"), (T(cells[ib], "m_Level"), T(cells[ib], "m_Star")));
        Assert.Equal((me, "12", "3", "vn"), (TextOf("MyRowName"), TextOf("MyRowLevel"), TextOf("MyRowStar"), SpriteOf("MyRowFlag")));
        Assert.Equal(Badge(cells[names.IndexOf(me)]), Badge(MyRow()));
    }

    [Fact]
    public void WorldBoardLoadsTheModeChosenOnFriendBoard()
    {
        Guest();
        Click("ClassicLBBtn");
        // Level is picked on the friend board, yet returning to the world board shows Level rows
        // and the own level 5 and 12 stars.
        Best("level_best", "5"); Best("level_star", "12");
        Click("FriendLBBtn"); Click("LevelLBBtn"); Click("WorldLBBtn");
        var cells = Cells();
        Assert.True(cells.Count > 0 && cells.All(x => On(x, "m_LevelMode") && !On(x, "m_ClassicMode")));
        Assert.Equal(("MyRowLevelMode", "5", "12"), (Shown("MyRowClassic", "MyRowLevelMode"), TextOf("MyRowLevel"), TextOf("MyRowStar")));
    }

    [Fact]
    public void PauseSubmitsTheThreeBests()
    {
        string me = Guest();
        Best("balls100", "7"); Best("classic", "8"); Best("level_best", "9"); Best("level_star", "2");
        Raise(CLICK_PAUSE);
        EngineHost.Settle();
        JsonElement level = Own(me, "level_best", "level_star");
        Assert.Equal((7, 8, 9, 2), (I(Own(me, "balls100")), I(Own(me, "classic")), I(level), I(level, "score2")));
    }

    /// <summary>
    /// First 8 of 32 hex digits of a new Guid; with a one-letter prefix a name is 9 characters,
    /// within the 6 to 12 allowed.
    /// </summary>
    private static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);
    private Button Btn(string name) => S.Find<Button>(name);
    private (bool, bool) Open() => (Btn("FacebookLoginBtn").interactable, Btn("GuestLoginBtn").interactable);
    /// <summary>
    /// Active names in argument order, space-joined; empty when none is active.
    /// </summary>
    private string Shown(params string[] names) => string.Join(" ", names.Where(Active));
    private static void Best(string board, string score) => ServicesManager.DataNormal().SetString(board, score);
    private LBUserUI MyRow() => S.Find<LBUserUI>("MyRow");
    private List<LBUserUI> Cells() => S.Find<EnhancedScroller>("LBList").ActiveCellViews.Cast<LBUserUI>().ToList();
    private static string T(object o, string f) => Get<Text>(o, f).text;
    private static bool On(object o, string f) => Get<GameObject>(o, f).activeSelf;
    private static string Flag(LBUserUI u) => Get<Image>(u, "m_Flag").sprite?.name;
    /// <summary>
    /// Ranks 1 to 3 have own badges; otherwise the big or very big label's text gets "&lt;" or
    /// "&gt;"; "" when none is on.
    /// </summary>
    private static string Badge(LBUserUI u) => On(u, "m_Rank1") ? "1" : On(u, "m_Rank2") ? "2" : On(u, "m_Rank3") ? "3"
        : On(u, "m_RankBig") ? "<" + T(u, "m_RankBigTxt") : On(u, "m_RankVeryBig") ? ">" + T(u, "m_RankVeryBigTxt") : "";
    private static void Seed(string id, string board, int score) => Post("submit_score", "fbId", id, "board", board, "score", score.ToString());
    private static int I(JsonElement e, string p = "score") => e.GetProperty(p).GetInt32();
    /// <summary>
    /// Posts an empty board2 to leaderboard too, where the server does not read it.
    /// </summary>
    private static JsonElement Own(string id, string board, string board2 = "") => JsonDocument.Parse(
        Post(board2 == "" ? "leaderboard" : "leaderboard2", "fbId", id, "board", board, "board2", board2)).RootElement;

    private string Guest()
    {
        string nick = "g" + U();
        Raise(CLICK_TAB_LB); Click("GuestLoginBtn"); Confirm(nick);
        return nick;
    }

    private void Confirm(string name)
    {
        EngineHost.EndEdit(S.Find<InputField>("NameInput"), name); Click("ConfirmNameBtn");
    }

    // Other players' clients.
    private static string Post(string path, params string[] kv)
    {
        var form = new Dictionary<string, string>();
        // Arguments are name, value pairs; an odd count throws on the last name, and a repeated
        // name keeps its last value.
        for (int i = 0; i < kv.Length; i += 2) form[kv[i]] = kv[i + 1];
        using var http = new HttpClient();
        // Blocks on Result and returns the body whatever the status code.
        return http.PostAsync("http://apigame.example/score/" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }
}
