// The run in scene 2: GameRunScene's loading screen, then the camera with the track builder ("trag"), the runner
// and the fight screen; swipes (as the example's swipe command draws them), the track pieces and an obstacle.
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class BattleTests
{
    const float Dt = 1f / 60f;

    static string Label(string name)
    {
        foreach (UILabel l in GameObject.Find("ui_Fight").GetComponentsInChildren<UILabel>()) if (l.name == name) return l.text;
        return null;
    }

    static float Lateral(Transform player)
    {
        return Vector3.Dot(player.position - GameAttribute.gameAttribute.RoadPos, player.right);
    }

    [Fact]
    public void RunStartsFromScene2WithTheStageAndRole()
    {
        StartRun(150000);
        Assert.Null(GameObject.Find("ui_runloading"));
        GameObject player = GameObject.Find("Player");
        Assert.NotNull(player.GetComponent<playerControl>());
        Assert.Same(player.GetComponent<playerControl>(), FightUIControll.m_instance.player);
        Assert.Equal(1, Util.Int(FightUIControll.m_instance.m_stage["Type"]));
        Assert.NotNull(GameObject.Find("GamerunCamera").GetComponentInChildren<CameraFollow>());

        // the intro holds the runner while the camera swings round, then the stage's speed applies
        Engine.RunFrames(30);
        float z0 = player.transform.position.z;
        Engine.RunFrames(30);
        Assert.Equal(0, GameAttribute.gameAttribute.moveSpeed);
        Assert.Equal(z0, player.transform.position.z);
        RunIntro();
        Assert.Equal(new DataMonsterLevel(1, 1).Speed, GameAttribute.gameAttribute.moveSpeed);

        int score = int.Parse(Label("ScoreLabel"));
        float slider = FightUIControll.m_instance.stageDistanceSlider.value;
        float z = player.transform.position.z;
        Engine.RunFrames(60);
        Assert.True(player.transform.position.z > z + 10);
        Assert.True(int.Parse(Label("ScoreLabel")) > score);
        Assert.True(FightUIControll.m_instance.stageDistanceSlider.value > slider);
        // the chase camera stays behind and above the runner
        Transform cam = CameraFollow.instance.transform;
        Assert.InRange(player.transform.position.z - cam.position.z, 5f, 9f);
        Assert.InRange(cam.position.y - player.transform.position.y, 4f, 6f);

        // coins reach the label and the stage's coin mission completes through CheckMission (1001: 100 coins)
        int coins = FightUIControll.m_instance.Coin;
        Assert.Equal(coins.ToString(), Label("CoinLabel"));
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_AddCoin", 100);
        Engine.Frame(Dt);
        Assert.Equal((coins + 100).ToString(), Label("CoinLabel"));
        Assert.Contains(0, FightUIControll.m_instance.m_completeIndex);
        Assert.Equal("收集100个金币", Label("MissionName"));

        // its banner slides in, stays a moment and goes
        GameObject banner = GameObject.Find("ui_Fight/Anchor_Top/MissionNode");
        Assert.True(banner.activeSelf);
        Engine.RunFrames(60);
        Assert.True(banner.activeSelf);
        Assert.InRange(banner.transform.localPosition.x, -300f, -180f);
        Engine.RunFrames(180);
        Assert.False(banner.activeSelf);
    }

    [Fact]
    public void OnAScreenWiderThanTheDesignTheFightScreenFitsItsHeight()
    {
        Screen.width = 1280;
        try
        {
            StartRun(150000);
            UIRoot root = GameObject.Find("ui_Fight").GetComponent<UIRoot>();
            Assert.True(root.fitHeight);
            Assert.False(root.fitWidth);
        }
        finally
        {
            Screen.width = 640;
        }
    }

    [Fact]
    public void SwipesChangeLaneAndJump()
    {
        StartRun(150000);
        playerControl player = GameObject.Find("Player").GetComponent<playerControl>();
        // no touch during the intro
        Swipe(-40, 3);
        Assert.Equal(playerControl.Position.Middle, player.positionStand);
        RunIntro();

        float lane = float.Parse(DataConst.getConstValue("road_width"), System.Globalization.CultureInfo.InvariantCulture) / 3 - 0.2f;
        Swipe(-40, 3);
        Engine.RunFrames(20);
        Assert.Equal(playerControl.Position.Left, player.positionStand);
        Assert.Equal(-lane, Lateral(player.transform), 2);
        // no lane beyond the left one
        Swipe(-40, 3);
        Engine.RunFrames(20);
        Assert.Equal(playerControl.Position.Left, player.positionStand);
        Assert.Equal(-lane, Lateral(player.transform), 2);
        Swipe(40, 3);
        Engine.RunFrames(20);
        Assert.Equal(playerControl.Position.Middle, player.positionStand);
        Assert.Equal(0f, Lateral(player.transform), 2);

        // up jumps and lands; a second swipe up in the air does nothing for a role without the double jump
        Swipe(3, 40);
        Assert.False(player.IsGround());
        Swipe(3, 40);
        float top = 0;
        for (int i = 0; i < 90 && !player.IsGround(); i++) { Engine.Frame(Dt); top = Mathf.Max(top, player.transform.position.y); }
        Assert.InRange(top, 1.5f, player.jumpSpeed * player.jumpSpeed / (2 * player.gravity) + 0.01f);
        Assert.True(player.IsGround());
        Assert.Equal(0f, player.transform.position.y);

        // a tap (no stroke) shoots once attacks are open, then waits for the cooldown
        Engine.RunFrames(60);
        Assert.True(FightUIControll.m_instance.m_enableattack);
        Tap();
        Assert.NotNull(GameObject.Find("Bullet"));
        Assert.False(FightUIControll.m_instance.m_enableattack);
    }

    [Fact]
    public void TrackPiecesComeThroughTurnsAndGoBackToTheCache()
    {
        StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;   // not to die on the random track
        patternsystem track = GameObject.Find("trag").GetComponent<patternsystem>();
        Assert.Equal(7, track.road_list.Count);
        Assert.NotNull(GameObject.Find("staterplatform[0]"));
        RunIntro();

        playerControl player = GameObject.Find("Player").GetComponent<playerControl>();
        int turns = 0;
        playerControl.WorldDirection heading = player.curDirection;
        for (int i = 0; i < 60 * 60 && (turns < 1 || track.road_index < 12); i++)
        {
            Engine.Frame(Dt);
            if (player.curDirection != heading) { turns++; heading = player.curDirection; }
        }
        Assert.True(turns >= 1);
        Assert.True(track.road_index >= 12);
        Assert.Equal(7, track.road_list.Count);
        Assert.Null(GameObject.Find("staterplatform[0]"));
        // the runner is on the current piece's line, facing along it (on a corner piece, once past its corner)
        Transform trag = GameObject.Find("trag").transform;
        for (int i = 0; i < 120 && trag.parent.eulerAngles.y != player.transform.eulerAngles.y; i++) Engine.Frame(Dt);
        Transform piece = trag.parent;
        Assert.Equal(piece.eulerAngles.y, player.transform.eulerAngles.y);
        Assert.InRange(Mathf.Abs(Lateral(player.transform)), 0f, 0.7f);
        // the old pieces' floor tiles wait in the cache, inactive, named by their image
        Transform cache = GameObject.Find("GameCache").transform;
        Assert.True(cache.childCount > 0);
        Assert.False(cache.GetChild(0).gameObject.activeSelf);
        Assert.True(int.Parse(cache.GetChild(0).name) > 0);
    }

    [Fact]
    public void AfterARightAndALeftCornerTheCameraFollowsBehindAlongTheNewHeading()
    {
        // stage 1's second grade: a right corner piece is always followed by a left one, before the boss comes
        StartRun(150000);
        GamePlugin.UnDead = true;   // no hit, so no camera shake, on the random track
        try
        {
            RunIntro();
            playerControl player = playerControl.instance;
            CameraFollow follow = CameraFollow.instance;
            string turns = "";
            playerControl.WorldDirection heading = player.curDirection;
            for (int i = 0; i < 60 * 60 && turns.Length < 2; i++)
            {
                Engine.Frame(Dt);
                if (player.curDirection == heading) continue;
                heading = player.curDirection;
                turns += GameAttribute.gameAttribute.Dir == GameAttribute.TurnDir.E_Right ? "R" : "L";
                Engine.RunFrames(30);
                Transform p = player.transform, cam = follow.transform;
                Vector3 offset = cam.position - p.position;
                Assert.Equal(follow.m_distance, Vector3.Dot(offset, p.forward), 2);
                Assert.Equal(0f, Vector3.Dot(offset, p.right), 2);
                Assert.Equal(follow.m_height, offset.y, 2);
                Vector3 look = cam.forward;
                look.y = 0;
                Assert.InRange(Vector3.Angle(look, p.forward), 0f, 1f);
                // a hit shakes the camera (ActiveShake); through the shake it stays behind the runner,
                // moving sideways only by the jitter of at most 0.05 a frame
                follow.ActiveShake();
                float side = 0;
                for (int f = 0; f < 60 && follow.shake; f++)
                {
                    offset = cam.position - p.position;
                    Assert.Equal(follow.m_distance, Vector3.Dot(offset, p.forward), 2);
                    Assert.InRange(Vector3.Dot(offset, p.right) - side, -0.051f, 0.051f);
                    side = Vector3.Dot(offset, p.right);
                    Assert.Equal(follow.m_height, offset.y, 2);
                    Engine.Frame(Dt);
                }
                Assert.False(follow.shake);
            }
            Assert.Equal("RL", turns);
        }
        finally { GamePlugin.UnDead = false; }
    }

    [Fact]
    public void AnObstacleCostsItsAttackUnlessRolledUnder()
    {
        StartRun(150000);
        RunIntro();
        Transform player = GameObject.Find("Player").transform;
        playerControl control = player.GetComponent<playerControl>();
        int level = Util.Int(((LuaTable)LuaManager.callFunction("xlsdata/ld_role", "LuaData_role.getValueTable", 10000)[0])["level"]);

        // a road block in the runner's lane, as patternsystem places one from the preloaded props
        float hp = GameAttribute.gameAttribute.CurRoleHP;
        GameObject block = Place(40000, player);
        for (int i = 0; i < 30 && block != null; i++) Engine.Frame(Dt);
        Assert.True(block == null);
        DataObstacle data = new DataObstacle(40000);
        Assert.Equal(hp - (data.Attack + data.AttackGrow * level), GameAttribute.gameAttribute.CurRoleHP);
        Assert.Equal(GameAttribute.gameAttribute.CurRoleHP / GameAttribute.gameAttribute.MaxRoleHp, FightUIControll.m_instance.hpSlider.value, 3);

        // a rolling obstacle passes over a rolling runner and stays
        hp = GameAttribute.gameAttribute.CurRoleHP;
        Swipe(3, -40);
        Assert.True(control.isRoll);
        GameObject bar = Place(40002, player);
        Engine.RunFrames(15);
        Assert.True(bar != null);
        Assert.True(bar.transform.position.z < player.position.z);
        Assert.Equal(hp, GameAttribute.gameAttribute.CurRoleHP);
    }

    /// <summary>A prop of the track 2 units ahead of the runner, with nothing else of the track near it.</summary>
    static GameObject Place(int id, Transform player)
    {
        foreach (Item other in UnityEngine.Object.FindObjectsOfType(typeof(Item)))
            if (Mathf.Abs(other.transform.position.z - player.position.z) < 8) UnityEngine.Object.Destroy(other.gameObject);
        Engine.Frame(Dt);
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(UIGameLoading.GameObj[id]);
        go.transform.position = player.position + player.forward * 2;
        return go;
    }

    /// <summary>Observers of the hub's message whose handler belongs to an object of the given type.</summary>
    static int Observers(string msg, System.Type target)
    {
        var list = (System.Collections.Generic.List<UNotificationObserver>)typeof(UNotificationCenter)
            .GetField("m_observers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(UNotificationCenter.sharedNotificationCenter());
        return list.FindAll(o => o.getName() == msg && o.getHandler() != null && o.getHandler().Target != null
            && o.getHandler().Target.GetType() == target).Count;
    }

    [Fact]
    public void ANextRoadListWithAZeroEntryKeepsGivingRoadsAndANewStageReleasesTheOldLevel()
    {
        // scene 1's second grade without its boss, where the pieces that go on to 2001 or 2002 also list an empty
        // ("0") entry
        StartRun(150000, () =>
        {
            LuaScriptMgr lua = LuaManager.Instance.getMgr();
            lua.DoString(@"
                local get = LuaData_scene.getValueTableByIndex
                LuaData_scene.getValueTableByIndex = function(i)
                    local t = get(i)
                    if t ~= nil and t.id == 1 and t.grade == 1 then
                        t.boss_obstacle_id = 0
                        if t.next_road_id == '2001|2002' then t.next_road_id = '2001|2002|0' end
                    end
                    return t
                end");
            // the table's functions are taken by name once, when its script is loaded
            LuaManager.Instance["xlsdata/ld_scene"].setFunction("LuaData_scene.getValueTableByIndex", lua.GetLuaFunction("LuaData_scene.getValueTableByIndex"));
        });
        patternsystem track = GameObject.Find("trag").GetComponent<patternsystem>();
        Assert.Equal(7, track.road_list.Count);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        RunIntro();
        for (int i = 0; i < 60 * 60 && track.road_index < 12; i++) Engine.Frame(Dt);
        Assert.True(track.road_index >= 12);
        Assert.Equal(7, track.road_list.Count);

        // the next stage builds a new level; the old one no longer listens
        Assert.Equal(1, Observers("Msg_BossDead", typeof(DataLevels)));
        DataLevels old = track.Level_DataLevels;
        GameAttribute.StageId = 150000;
        SceneController.replaceScene(2);
        patternsystem next = null;
        for (int i = 0; i < 600 && (next == null || next.Level_DataLevels == null); i++)
        {
            Engine.Frame(Dt);
            next = GameObject.Find("trag") == null ? null : GameObject.Find("trag").GetComponent<patternsystem>();
            if (next == track) next = null;
        }
        Assert.NotNull(next.Level_DataLevels);
        Assert.NotSame(old, next.Level_DataLevels);
        foreach (string msg in new[] { "Msg_BossDead", "Msg_RocketPrepare", "Msg_RocketTimeEnd", "Msg_StageFinish" })
            Assert.Equal(1, Observers(msg, typeof(DataLevels)));
    }
}
