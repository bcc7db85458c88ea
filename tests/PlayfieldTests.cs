/*
 * Builds small scenes from standalone components: alarm effects, rotators, obstacle pulses,
 * lasers, screen anchors, aspect scalers, a scene loader, local reminders, JSON handling and
 * resource loading. Add creates a GameObject at (1, y) with one component. Private serialized
 * fields are set by name through Set, and F steps the engine a given number of frames. R rounds to
 * two decimals, so animated alpha and scale values can be compared exactly. The constructor gives
 * SceneTest a setup action that sends one local notification.
 */
using System;
using System.IO;
using DORLAVIA;
using DORLAVIA.Battle;
using Root;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DORLAVIA.GameEvent;
using static Start.SceneBuilder;
using static Xunit.Assert;

namespace Tests;

public class PlayfieldTests : SceneTest
{
    // A stale reminder.
    public PlayfieldTests() : base(() => LocalNotification.SendNotification(9, 1, "", "", Color.white, false, false, false, "", "", "", "")) { }

    static T Add<T>(string n, float y = 0) where T : Component { var go = new GameObject(n); go.transform.position = new Vector3(1, y); return go.AddComponent<T>(); }
    static float R(float v) => MathF.Round(v, 2);
    static void F(int n) => EngineHost.Frames(n);

    [Fact]
    public void AlarmFitsLoopsStaggersStops()
    {
        var root = Add<SpriteRenderer>("Alarm"); (root.sprite, root.transform.localScale) = (Spr("alarm"), new Vector3(2, 0.5f, 1));
        var subs = new[] { Add<SpriteRenderer>("S0"), Add<SpriteRenderer>("S1") };
        foreach (var s in subs) s.transform.SetParent(root.transform);
        var fx = root.gameObject.AddComponent<AlarmEffect>();
        // Each field name is built as "m_" plus the short name; setting white colours and times of
        // 1 s and 0.5 s gives the alpha values checked below.
        foreach (var (f, v) in new (string, object)[] { ("AlertColor", Color.white), ("AlertTime", 1f), ("SubAlertColor", Color.white), ("SubAlertTime", 0.5f) }) Set(fx, "m_" + f, v);
        object State() => (R(root.color.a), R(subs[0].color.a), R(subs[1].color.a), root.gameObject.activeSelf);
        // Calling Stop before Play shows that Play restarts from a known state: root alpha 1,
        // first child 0, second child 1.
        fx.Stop(); fx.Play();
        // Width 10 x 1080/1920, ratio 1:4 kept; child 2 starts 0.25 s later.
        Equal((new Vector3(5.625f, 1.40625f, 1), (1f, 0f, 1f, true)), (root.transform.localScale, State()));
        F(24); Equal((0.36f, 0.52f, 0.85f, true), State());
        // Stop leaves the alphas where they were and deactivates the object within 10 frames.
        fx.Stop(); F(10); Equal((0.36f, 0.52f, 0.85f, false), State());
    }

    [Fact]
    public void ObstaclesTurnAndBallHitsPulse()
    {
        var rot = S.Find<RotateComponent>("Rotator");
        // 25 fixed steps, give or take 1.
        float Turn() { float z = rot.transform.eulerAngles.z; F(30); return (rot.transform.eulerAngles.z - z + 360) % 360; }
        // Before any start event, the rotator does not turn at all.
        Equal(0f, Turn());
        foreach (var ev in new[] { TEST_START_NEW, TEST_RESUME, TEST_SLOW })
        {
            // Start, resume and slow each leave the rotator turning clockwise, which reads as
            // about −45° wrapped to 313–317. Pause stops it completely every time.
            Raise(ev); InRange(Turn(), 313f, 317f); Raise(TEST_PAUSE); Equal(0f, Turn());
        }
        // With IsClockwise false, the same 30 frames give about +45°.
        Raise(TEST_RESUME); rot.IsClockwise = false; InRange(Turn(), 43f, 47f);

        var shadow = S.Find<SpriteRenderer>("Shadow1"); var sound = S.Find<AudioSource>("Sound").PlayedOneShots;
        int hit = S.Find("Obstacle1").GetInstanceID();
        object State() => (R(shadow.color.a), R(shadow.transform.localScale.x), S.Find<SpriteRenderer>("Shadow2").color.a, sound.Count);
        // The first hit on Obstacle1 shows its shadow at alpha 0.8 and scale 1 and plays
        // "ball_hit". A second hit six frames later restarts the pulse at alpha 0.8 with scale
        // 1.38. Shadow2 stays at alpha 0 throughout.
        S.Obstacles.OnBallHit(hit, 0); Equal(((0.8f, 1f, 0f, 1), "ball_hit"), (State(), sound[0].name));
        F(6); S.Obstacles.OnBallHit(hit, 0); Equal((0.8f, 1.38f, 0f, 2), State());
        // Hitting the rotator, which is not Obstacle1, still plays the sound, but Shadow1 is only
        // left to finish fading, to alpha 0 and scale 1.5.
        F(6); S.Obstacles.OnBallHit(rot.gameObject.GetInstanceID(), 0); Equal((0f, 1.5f, 0f, 3), State());
    }

    [Fact]
    public void LaserRestartsAndParticlesPlayInZone()
    {
        var laser = Add<LaserH>("Laser"); float Y() => R(laser.transform.localScale.y);
        // Firing again after 15 frames restarts the beam at full height 1. It then falls to 0.25
        // after 15 frames and to 0 after 30.
        laser.OnFire(); F(15); laser.OnFire(); Equal(1f, Y());
        F(15); Equal(0.25f, Y()); F(15); Equal(0f, Y());

        var ps = Add<ParticleSystem>("Spark"); ps.gameObject.AddComponent<ActiveVerticalZone>();
        // The particles stay alive only inside the vertical zone: at y 0 they are alive, at 1.9
        // and −2.8 they are stopped.
        foreach (var (y, on) in new[] { (0f, true), (1.9f, false), (-2.8f, false) })
        {
            ps.transform.position = new Vector3(0, y); F(1); Equal(on, ps.IsAlive());
        }
    }

    [Fact]
    public void AnchorsByCameraAndPlayArea()
    {
        // The camera sees 2.8125 each side.
        var sides = new[] { Add<AnchorByCamera>("L"), Add<AnchorByCamera>("R") };
        // Anchor 0 takes the left side and anchor 1 the right. With width 2 the centre sits half a
        // width outside the view: −2.8125 − 1 = −3.8125.
        for (int i = 0; i < 2; i++) { Set(sides[i], "m_Camera", Camera.main); Set(sides[i], "m_Width", 2f); Set(sides[i], "m_Anchor", i); }
        F(1); Equal((-3.8125f, 3.8125f), (sides[0].transform.position.x, sides[1].transform.position.x));

        // Area: centre (2, 2), 8 x 6; wall: 2 x 2, collider 0.5 up.
        var area = Add<BoxCollider2D>("Area", 2);
        (area.size, area.offset, area.transform.localScale) = (new Vector2(4, 6), new Vector2(0.5f, 0), new Vector3(2, 1, 1));
        // The area's edges are x −2 to 6 and y −1 to 5. On side 0 the wall's centre goes one
        // half-width left of the edge, to x −3, and its collider centre to y 2, so the transform
        // sits 0.5 lower, at 1.5. On side 2 it sits on top: 5 + 1 − 0.5 = 5.5, at x 2.
        foreach (var (side, x, y) in new[] { (0, -3f, 1.5f), (2, 2f, 5.5f) })
        {
            var wall = Add<BoxCollider2D>("Wall"); (wall.size, wall.offset, wall.transform.localScale) = (new Vector2(1, 2), new Vector2(0, 0.5f), new Vector3(2, 1, 1));
            var anchor = wall.gameObject.AddComponent<AnchorByPlayArea>();
            Set(anchor, "m_PlayArea", area); Set(anchor, "m_Anchor", side);
            anchor.UpdatePlayArea(); Equal(new Vector3(x, y), wall.transform.position);
        }
    }

    [Fact]
    public void AspectScalerFitsParentAndGrid()
    {
        var parent = UI("FitP", null, 540, 1200).GetComponent<RectTransform>();
        var fit = UI("Fit", parent, 100, 100).AddComponent<AspectRatioScaler>();
        var grid = UI("Grid", parent, 100, 100).AddComponent<GridLayoutGroup>();
        var scaler = grid.gameObject.AddComponent<AspectRatioScaler>();
        // Fit-in-parent takes the smaller ratio of the parent to the 1080 × 1920 origin:
        // min(540/1080, 1200/1920) = 0.5.
        foreach (var s in new[] { fit, scaler }) { Set(s, "m_AspectMode", AspectRatioScaler.AspectMode.FitInParent); Set(s, "m_ParentOriginSize", new Vector2(1080, 1920)); }
        // With grid scaling on, the grid keeps scale 1 and the cells are scaled instead: 200 × 100
        // becomes 100 × 50, and spacing 10 × 20 becomes 5 × 10.
        Set(scaler, "m_IsScaleScrollGrid", true); Set(scaler, "m_CellSizeOrigin", new Vector2(200, 100)); Set(scaler, "m_CellSpaceOrigin", new Vector2(10, 20));
        F(1); Equal((0.5f, 1f, new Vector2(100, 50), new Vector2(5, 10)), (fit.transform.localScale.y, grid.transform.localScale.y, grid.cellSize, grid.spacing));
        // Resizing the parent to 1620 × 2880 gives min(1.5, 1.5) = 1.5 on the next frame.
        parent.sizeDelta = new Vector2(1620, 2880); F(1); Equal(1.5f, fit.transform.localScale.x);
    }

    [Fact]
    public void SceneLoadsAfterHalfASecond()
    {
        Add<ChooseSceneLoad>("Loader").sceneNormal = 3;
        // Nothing is loaded after 25 frames, and scene index 3 is loaded by frame 35.
        F(25); Empty(EngineHost.LoadedScenes); F(10); Equal(new[] { 3 }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void RemindersOnPauseAndResume()
    {
        var p = LocalNotification.Pending; Empty(p);
        DateTime now = DateTime.Now, tmr = now.AddDays(1);
        // The expected delay until 9:00 tomorrow, counted in whole minutes and turned into
        // milliseconds, which is why the check allows one minute less.
        long daily = (long)(new DateTime(tmr.Year, tmr.Month, tmr.Day, 9, 0, 0) - now).TotalMinutes * 60000;
        EngineHost.ApplicationPause(true); var (d, w) = (p[0], p[1]); InRange(d.DelayMs, daily - 60000, daily);
        // The daily reminder uses id 1 and the "noti_sound" sound. The weekly one uses id 2, a
        // delay of 604800000 ms (seven days) and no sound.
        Equal((1, true, "noti_sound", 2, 604800000L, false, (string)null), (d.Id, d.Sound, d.SoundName, w.Id, w.DelayMs, w.Sound, w.SoundName));
        EngineHost.ApplicationPause(false); Empty(p);
        // Resuming cancels every pending reminder. With the weekly config's isTest set, the next
        // pause schedules it with no delay.
        Get<NotiConfig>(S.Noti, "m_OneWeekNoti").isTest = true; EngineHost.ApplicationPause(true); Equal(0L, p[1].DelayMs);
    }

    [Fact]
    public void JsonAndPngResource()
    {
        var json = new UnityJsonModule(); string text = json.ToJson(new UserInfo { name = "Ann" });
        Equal(("{\"name\":\"Ann\"}", "Ann"), (text, json.FromJson<UserInfo>(text).name));

        // The PNG bytes are written into a temporary resources folder; loading "vn" must give
        // width 1, an empty name must give null, and the folder is removed at the end.
        EngineHost.ResourcesFolder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(EngineHost.ResourcesFolder + "/vn.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        var res = new UnityLoadResource(); Equal((1, null), (res.LoadTexture2D("vn").width, res.LoadTexture2D("")));
        Directory.Delete(EngineHost.ResourcesFolder, true);
    }
}
