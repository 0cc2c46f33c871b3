// In the run (scene 2): track pickups (coins, the magnet, the shield), the rocket portal's flight, the item buttons
// of the fight screen, the tap attack on a monster, a fleeing monster from the track's cache, the boss fight and
// its shots, what keeps to the new heading after a corner, the stage missions starred on the fight screen, and a
// new player's tutorial run.
using System;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;
using static GameHost;

public class RunActorsTests
{
    const float Dt = 1f / 60f;

    /// <summary>Boots to home (guide done), gives the saved items, chooses the stage as UIStageInfo does and
    /// loads scene 2 until the camera intro has ended.</summary>
    static playerControl StartRun(int stageId, params int[] items)
    {
        GameHost.StartRun(stageId, () =>
        {
            for (int i = 0; i + 1 < items.Length; i += 2)
                LuaManager.callFunction("localdata/localitemlist", "LocalItemList.ItemChange", items[i], items[i + 1]);
        });
        GameHost.RunIntro();
        return playerControl.instance;
    }

    static string Label(string name)
    {
        foreach (UILabel l in GameObject.Find("ui_Fight").GetComponentsInChildren<UILabel>(true)) if (l.name == name) return l.text;
        return null;
    }

    static int ItemValue(int id) { return Util.Int(((LuaTable)LuaManager.callFunction("xlsdata/ld_item", "LuaData_item.getValueTable", id)[0])["value"]); }

    /// <summary>Takes the track's props within the given distance of the runner away.</summary>
    static void Clear(Transform player, float distance)
    {
        foreach (Item other in UnityEngine.Object.FindObjectsOfType(typeof(Item)))
            if (Vector3.Distance(other.transform.position, player.position) < distance) UnityEngine.Object.Destroy(other.gameObject);
        Engine.Frame(Dt);
    }

    /// <summary>A prop of the track (the loading screen's preloaded prefab) ahead of the runner, in lane -1/0/1.</summary>
    static GameObject Place(int id, Transform player, float ahead, int lane = 0)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(UIGameLoading.GameObj[id]);
        float w = float.Parse(DataConst.getConstValue("road_width"), System.Globalization.CultureInfo.InvariantCulture) / 3 - 0.2f;
        go.transform.position = player.position + player.forward * ahead + player.right * (w * lane);
        return go;
    }

    [Fact]
    public void PassingACoinRaisesTheCoinLabelByItsValue()
    {
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        int coins = int.Parse(Label("CoinLabel"));
        Clear(player.transform, 20);
        GameObject coin = Place(70000, player.transform, 3);
        for (int i = 0; i < 30 && coin != null; i++) Engine.Frame(Dt);
        Assert.True(coin == null);
        Assert.Equal((coins + ItemValue(70000)).ToString(), Label("CoinLabel"));
    }

    [Fact]
    public void AMagnetPickupPullsCoinsFromTheOtherLanes()
    {
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        Clear(player.transform, 40);
        int coins = int.Parse(Label("CoinLabel"));
        // without the magnet, coins in the other lanes stay on the track as the runner passes them
        GameObject left = Place(70000, player.transform, 5, -1);
        for (int i = 0; i < 30; i++) Engine.Frame(Dt);
        Assert.True(left != null);
        Assert.Equal(coins.ToString(), Label("CoinLabel"));

        GameObject magnet = Place(70012, player.transform, 2);
        GameObject a = Place(70000, player.transform, 12, -1), b = Place(70000, player.transform, 14, 1);
        for (int i = 0; i < 60 && (a != null || b != null); i++) Engine.Frame(Dt);
        Assert.True(magnet == null && a == null && b == null);
        Assert.Equal((coins + 2 * ItemValue(70000)).ToString(), Label("CoinLabel"));
    }

    static void Click(string name)
    {
        Assert.True(UICamera.Click(GameObject.Find(name)), name + " takes no touch");
        Engine.Frame(Dt);
    }

    [Fact]
    public void TheHpButtonSpendsASavedPotionAndRaisesHp()
    {
        playerControl player = StartRun(150000, 70006, 1);
        Assert.Equal("1", Label("HPNum"));
        // full HP: the press is refused and the potion kept
        Click("ItemHp");
        Assert.Equal(1, ItemNum(70006));

        Clear(player.transform, 20);
        GameObject block = Place(40000, player.transform, 2);
        for (int i = 0; i < 30 && block != null; i++) Engine.Frame(Dt);
        float hp = GameAttribute.gameAttribute.CurRoleHP;
        Assert.True(hp < GameAttribute.gameAttribute.MaxRoleHp);
        Click("ItemHp");
        Assert.Equal(Math.Min(hp + ItemValue(70006), GameAttribute.gameAttribute.MaxRoleHp), GameAttribute.gameAttribute.CurRoleHP);
        Assert.True(GameAttribute.gameAttribute.CurRoleHP > hp);
        Assert.Equal(0, ItemNum(70006));
        Assert.Equal("0", Label("HPNum"));
        Assert.NotNull(Child(player.transform, "HP"));

        // none left: after the cooldown the press does nothing
        for (int i = 0; i < 6 * 60; i++) Engine.Frame(Dt);
        GameAttribute.gameAttribute.CurRoleHP -= 20;
        hp = GameAttribute.gameAttribute.CurRoleHP;
        Click("ItemHp");
        Assert.Equal(hp, GameAttribute.gameAttribute.CurRoleHP);
        Assert.Equal(0, ItemNum(70006));
    }

    /// <summary>Once attacks are open: a monster of the track (id and grade as patternsystem sets them) ahead in the
    /// runner's lane.</summary>
    static MonsterControl PlaceMonster(playerControl player, float ahead)
    {
        for (int i = 0; i < 120 && !FightUIControll.m_instance.m_enableattack; i++) Engine.Frame(Dt);
        Clear(player.transform, ahead + 20);
        MonsterControl monster = Place(30000, player.transform, ahead).GetComponent<MonsterControl>();
        monster.MonsterId = 30000;
        monster.Grade = 1;
        Engine.Frame(Dt);
        return monster;
    }

    /// <summary>Taps, then runs until the monster is dead.</summary>
    static void ShootDown(MonsterControl monster)
    {
        Tap();
        for (int i = 0; i < 30 && !monster.IsDead(); i++) Engine.Frame(Dt);
    }

    [Fact]
    public void ATapAttackKillsAMonsterInReachAndPaysItsScore()
    {
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        MonsterControl monster = PlaceMonster(player, 15);
        int score = GameAttribute.gameAttribute.OtherScore, kills = GameAttribute.gameAttribute.MonsterNum;
        int coins = FightUIControll.m_instance.Coin;
        ShootDown(monster);
        Assert.True(monster.IsDead());
        Assert.True(Vector3.Dot(monster.transform.position - player.transform.position, player.transform.forward) > 3);
        DataMonster data = new DataMonster(30000);
        Assert.Equal(score + data.Score, GameAttribute.gameAttribute.OtherScore);
        Assert.Equal(kills + 1, GameAttribute.gameAttribute.MonsterNum);
        Assert.Equal(coins + new DataDrops(data.RewardId).getItemAtIndex(0).Number, FightUIControll.m_instance.Coin);
        Assert.NotNull(GameObject.Find("Score_Icon(Clone)"));
        // the dead monster goes after its clip and does not hurt the runner passing it
        float hp = GameAttribute.gameAttribute.CurRoleHP;
        for (int i = 0; i < 90; i++) Engine.Frame(Dt);
        Assert.True(monster == null);
        Assert.Equal(hp, GameAttribute.gameAttribute.CurRoleHP);
    }

    [Fact]
    public void AFleeingMonsterFleesOnEachUseFromTheCacheAndDiesOnceOnObstacles()
    {
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        for (int i = 0; i < 120 && !FightUIControll.m_instance.m_enableattack; i++) Engine.Frame(Dt);
        Clear(player.transform, 80);
        GameObject go = Place(30001, player.transform, 30);
        MonsterControl monster = go.GetComponent<MonsterControl>();
        monster.MonsterId = 30001;
        monster.Grade = 1;
        MonsterBehave behave = go.GetComponent<MonsterBehave>();
        Transform model = go.transform.GetChild(0);
        // in reach it turns its model round and runs off
        for (int i = 0; i < 120 && !behave.isEscape; i++) Engine.Frame(Dt);
        Assert.True(behave.isEscape);
        Assert.Equal(180f, model.localEulerAngles.y, 1);

        // back to the track's cache (patternsystem) and out again: it faces forward, also after a use without fleeing
        go.SetActive(false);
        go.SetActive(true);
        Engine.Frame(Dt);
        Assert.Equal(0f, model.localEulerAngles.y, 1);
        go.SetActive(false);
        go.SetActive(true);
        Engine.Frame(Dt);
        Assert.Equal(0f, model.localEulerAngles.y, 1);

        // laid ahead again, it flees again
        go.transform.position = player.transform.position + player.transform.forward * 30;
        for (int i = 0; i < 120 && model.localEulerAngles.y < 90; i++) Engine.Frame(Dt);
        Assert.True(behave.isEscape);
        Assert.Equal(180f, model.localEulerAngles.y, 1);

        // fleeing into an obstacle kills it, paying its coins; more obstacles or shots on the dying monster pay nothing
        int coins = FightUIControll.m_instance.Coin, score = GameAttribute.gameAttribute.OtherScore;
        int drop = new DataDrops(new DataMonster(30001).RewardId).getItemAtIndex(0).Number;
        for (int n = 0; n < 2; n++)
        {
            GameObject block = (GameObject)UnityEngine.Object.Instantiate(UIGameLoading.GameObj[40000]);
            block.transform.position = go.transform.position + player.transform.forward * 0.5f;
            for (int i = 0; i < 5 && !monster.IsDead(); i++) Engine.Frame(Dt);
            Assert.True(monster.IsDead());
            Assert.Equal(coins + drop, FightUIControll.m_instance.Coin);
        }
        Tap();
        Engine.RunFrames(20);
        Assert.Equal(coins + drop, FightUIControll.m_instance.Coin);
        Assert.Equal(score, GameAttribute.gameAttribute.OtherScore);
    }

    [Fact]
    public void AStageMissionMetDuringTheRunIsStarredOnce()
    {
        // stage 150000: 收集100个金币, 击败5个怪物, 到达宅博士家
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        Assert.Equal("击败5个怪物", new DataStageMission(1004).Name);
        for (int kill = 1; kill <= 6; kill++)
        {
            ShootDown(PlaceMonster(player, 15));
            Engine.Frame(Dt);
            Assert.Equal(kill >= 5, FightUIControll.m_instance.m_completeIndex.Contains(1));
            if (kill == 5) Assert.Equal("击败5个怪物", Label("MissionName"));
        }
        Assert.Single(FightUIControll.m_instance.m_completeIndex.FindAll(i => i == 1));
        Assert.Equal(FightUIControll.m_instance.m_completeIndex.Count, FightUIControll.m_instance.GetStarNum());
        Assert.DoesNotContain(2, FightUIControll.m_instance.m_completeIndex);
    }

    [Fact]
    public void ABossAppearsAtItsRoadTakesHitsDiesAndIsCountedOnce()
    {
        playerControl player = StartRun(150001);
        GameAttribute.gameAttribute.MaxRoleHp = GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        int appear = 0, deaths = 0;
        object[] dead = null;
        UNotificationEventHandler onBoss = (msg, param) => { if (msg == "Msg_BossAppear") appear++; else { deaths++; dead = param; } };
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossAppear", onBoss);
        UNotificationCenter.sharedNotificationCenter().addObserver("Msg_BossDead", onBoss);
        try
        {
            // the boss piece is built ahead with the boss hidden under the road; entering that piece brings it up
            for (int i = 0; i < 60 * 60 && appear == 0; i++) Engine.Frame(Dt);
            BossControl boss = (BossControl)UnityEngine.Object.FindObjectOfType(typeof(BossControl));
            Assert.False(boss.transform.Find("boss").gameObject.activeSelf);
            Engine.RunFrames(185);
            Assert.True(boss.transform.Find("boss").gameObject.activeSelf);
            Assert.Null(GameObject.Find("Boss_AppearEffect"));
            // ahead of the runner on its road, in one of the lanes
            Transform p = player.transform;
            Assert.InRange(Vector3.Dot(boss.transform.position - p.position, p.forward), 30f, 40f);
            Assert.InRange(Mathf.Abs(Vector3.Dot(boss.transform.position - GameAttribute.gameAttribute.RoadPos, p.right)), 0f, 1.1f);
            Assert.Equal(0f, boss.transform.position.y, 1);

            UIProgressBar bar = boss.transform.Find("boss_progress/Progress Bar").GetComponent<UIProgressBar>();
            int score = GameAttribute.gameAttribute.OtherScore;
            for (int i = 0; i < 60 * 90 && boss != null && !boss.m_isDead; i++)
            {
                if (FightUIControll.m_instance.m_enableattack && Time.timeScale == 1) Tap();
                else Engine.Frame(Dt);
                if (i == 600) Assert.InRange(bar.value, 0.01f, 0.99f);
            }
            Assert.True(boss.m_isDead);
            Assert.Equal(1, deaths);
            Assert.Equal(31000, Convert.ToInt32(dead[0]));
            Assert.Equal(1, GameAttribute.gameAttribute.BossNum);
            Assert.True(GameAttribute.gameAttribute.OtherScore >= score + new DataMonster(31000).Score);
            // stage 150001's second mission is "击败1个首领"
            Engine.Frame(Dt);
            Assert.Contains(1, FightUIControll.m_instance.m_completeIndex);
            // the dead boss takes no more hits and goes after its death clip
            for (int i = 0; i < 200; i++) { if (FightUIControll.m_instance.m_enableattack) Tap(); else Engine.Frame(Dt); }
            Assert.True(boss == null);
            Assert.Equal(1, deaths);
            Assert.Equal(1, GameAttribute.gameAttribute.BossNum);
        }
        finally
        {
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossAppear", onBoss);
            UNotificationCenter.sharedNotificationCenter().removeObserver("Msg_BossDead", onBoss);
        }
    }

    [Fact]
    public void ABossShotComesBackAtSpeedThreeAndGoesOncePastTheRunner()
    {
        playerControl player = StartRun(150000);
        GameAttribute.gameAttribute.MaxRoleHp = GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        Transform p = player.transform;
        Clear(p, 60);
        GameAttribute.gameAttribute.moveSpeed = 0;
        Engine.Frame(Dt);
        // the boss's first shot (BossControl.BossSkill1Bullet), cast from 36 ahead of the runner standing still
        GameObject shot = (GameObject)UnityEngine.Object.Instantiate(AssetsManager.Load("Prefabs/skill/skill_21000"));
        shot.name = "Boss_bullet";
        shot.transform.position = p.position + p.forward * 36;
        shot.AddComponent<BossBullet>();
        // iTween's MoveBy of 72 at speed 3 (24 s, easing out): about 31.5 of them after two seconds, toward the runner
        Engine.RunFrames(120);
        Assert.InRange(Vector3.Dot(shot.transform.position - p.position, p.forward), 36 - 32.5f, 36 - 30.5f);
        // 5 behind the runner it goes
        for (int i = 0; i < 60 * 5 && shot != null; i++) Engine.Frame(Dt);
        Assert.True(shot == null);
    }

    [Fact]
    public void AfterARightCornerTheUfoTheBossEntranceTheRocketSkyAndTheWinCameraKeepToTheNewHeading()
    {
        // stage 1's second grade: a right corner piece comes first
        playerControl player = StartRun(150000);
        GamePlugin.UnDead = true;
        try
        {
            playerControl.WorldDirection heading = player.curDirection;
            for (int i = 0; i < 60 * 60 && player.curDirection == heading; i++) Engine.Frame(Dt);
            Assert.Equal(90f, player.transform.eulerAngles.y, 1);
            // the runner stands there, before the left corner that follows
            GameAttribute.gameAttribute.moveSpeed = 0;
            Engine.RunFrames(30);
            Transform p = player.transform;
            Clear(p, 80);

            // a UFO laid facing the new heading, over the runner's head and passed: it comes up ahead and drops its shots
            // under itself
            GameObject ufo = Place(30010, p, -16);
            ufo.transform.position += Vector3.up * 3;
            ufo.transform.eulerAngles = new Vector3(0, 90, 0);
            MonsterControl control = ufo.GetComponent<MonsterControl>();
            control.MonsterId = 30010;
            control.Grade = 1;
            MonsterBehave behave = ufo.GetComponent<MonsterBehave>();
            behave.part_distance = 100000;
            for (int i = 0; i < 60 && !behave.IsInvoking("UFOAttack"); i++) Engine.Frame(Dt);
            Assert.True(behave.IsInvoking("UFOAttack"));
            // it keeps to a side lane from here
            behave.CancelInvoke("UFOMove");
            System.Reflection.FieldInfo lane = typeof(MonsterBehave).GetField("stateid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            while ((int)lane.GetValue(behave) == 1) behave.SendMessage("UFOMove");
            Engine.RunFrames(180);
            Vector3 centre = GameAttribute.gameAttribute.RoadPos;
            float ufoSide = Vector3.Dot(ufo.transform.position - centre, p.right);
            Assert.True(Mathf.Abs(ufoSide) > 0.9f);
            GameObject shot = null;
            foreach (BossBullet b in UnityEngine.Object.FindObjectsOfType(typeof(BossBullet)))
                if (b.name == "daoju_40006" && (shot == null || Vector3.Dot(b.transform.position - shot.transform.position, p.forward) > 0)) shot = b.gameObject;
            Assert.NotNull(shot);
            Assert.InRange(Vector3.Dot(shot.transform.position - centre, p.right) - ufoSide, -0.5f, 0.5f);
            UnityEngine.Object.Destroy(ufo);

            // the boss's entrance (BossControl.BossAppearEffect) comes up 40 ahead on the road and moves to 35 ahead
            GameObject effect = (GameObject)UnityEngine.Object.Instantiate(AssetsManager.Load("Prefabs/effect/His special effects"));
            effect.name = "Boss_AppearEffect";
            Vector3 at = p.position + p.forward * 40;
            at.y = 0;
            effect.transform.position = at;
            float side = Vector3.Dot(at - centre, p.right);
            Engine.RunFrames(60);
            Assert.Equal(35f, Vector3.Dot(effect.transform.position - p.position, p.forward), 1);
            Assert.Equal(side, Vector3.Dot(effect.transform.position - centre, p.right), 1);

            // the rocket's sky as the flight shows it (CameraFollow on Msg_RocketTime) keeps to its line across the new heading
            CameraFollow.instance.transform.Find("beijing_b").gameObject.SetActive(true);
            Engine.Frame(Dt);
            SkyEasesBackAfterALaneChange(p, 40);
            CameraFollow.instance.transform.Find("beijing_b").gameObject.SetActive(false);

            // the win (FightUIControll.StageWin): the runner turns round and the camera frames it from 5 ahead of its face, 3 up
            player.TurnBack();
            Engine.RunFrames(2);
            Vector3 offset = CameraFollow.instance.transform.position - p.position;
            Assert.Equal(5f, Vector3.Dot(offset, p.forward), 2);
            Assert.Equal(0f, Vector3.Dot(offset, p.right), 2);
            Assert.Equal(3f, offset.y, 2);
        }
        finally { GamePlugin.UnDead = false; }
    }

    [Fact]
    public void ANewPlayersTutorialRunTeachesEachMoveAndTransformsTheRunner()
    {
        // a new player, offline: home sends the guide's teach stage (149999) after a moment
        GameHost.Boot(1);
        Device.NetworkAvailable = false;
        DateTime end = DateTime.UtcNow.AddSeconds(30);
        while (GameObject.Find("ui_Fight") == null && DateTime.UtcNow < end) { Engine.Frame(Dt); System.Threading.Thread.Sleep(1); }
        Assert.Equal(149999, GameAttribute.StageId);
        Assert.True(GameAttribute.gameAttribute.isTeachMode);
        playerControl first = playerControl.instance;

        // each prompt freezes the run until its move: left, right, down, up, a tap, the skill
        string[] prompts = { "向左躲避~", "向右躲避~", "蹲下~", "跳起来~", "有坏蛋！点击屏幕打败它~", "这只怪物好强大，看我的开心铁拳！" };
        for (int step = 0; step < prompts.Length; step++)
        {
            for (int i = 0; i < 60 * 30 && Time.timeScale > 0; i++) Engine.Frame(Dt);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(prompts[step], Label(step < 4 ? "teachName" : "teachAttackName"));
            if (step == 0) Swipe(-40, 3);
            else if (step == 1) Swipe(40, 3);
            else if (step == 2) Swipe(3, -40);
            else if (step == 3) Swipe(3, 40);
            else if (step == 4) Tap();
            else Click("Skill1");
            Engine.Frame(Dt);
            Assert.True(Time.timeScale == 1, "step " + step);
        }
        // the teach track's obstacles and monsters lie after their prompts: each move avoids or clears its one
        Assert.Equal(GameAttribute.gameAttribute.MaxRoleHp, GameAttribute.gameAttribute.CurRoleHP);
        // at the transform the runner becomes the tutorial's hero, with its full HP; its skill clears the three
        // monsters ahead as an area hit, then the hero double-jumps and the run goes on to the home
        for (int i = 0; i < 60 * 30 && Time.timeScale > 0; i++) Engine.Frame(Dt);
        Assert.Equal(10110, GameAttribute.gameAttribute.TeachRoleId);
        Assert.Equal(300, GameAttribute.gameAttribute.MaxRoleHp);
        Assert.True(first == null);
        Assert.Same(playerControl.instance, FightUIControll.m_instance.player);
        Assert.Null(GameObject.Find("jijia"));
        string[] more = { "看我的！开心铁拳—白刃式！", "开心机甲可以二段跳", "继续跳" };
        for (int step = 0; step < more.Length; step++)
        {
            for (int i = 0; i < 60 * 30 && Time.timeScale > 0; i++) Engine.Frame(Dt);
            Assert.Equal(more[step], Label(step == 0 ? "teachAttackName" : "teachName"));
            if (step == 0) Click("Skill1");
            else Swipe(3, 40);
            Engine.Frame(Dt);
        }
        Assert.True(GameAttribute.gameAttribute.SkillKill >= 3);
        Assert.True(GameAttribute.gameAttribute.MonsterNum >= 5);
        for (int i = 0; i < 60 * 60 && GameObject.Find("ui_SettlementWin") == null; i++) Engine.Frame(Dt);
        Assert.NotNull(GameObject.Find("ui_SettlementWin"));
    }

    [Fact]
    public void LeavingTheHomeInEndlessStepsTheSpeedToTheTracksGrade()
    {
        StartRun(160000);
        GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        GameAttribute.gameAttribute.moveSpeed = 1;
        UNotificationCenter.sharedNotificationCenter().postNotification("Msg_Settlement");
        Engine.Frame(Dt);
        Assert.Equal(new DataMonsterLevel(Math.Max(DataLevels.Grade, 1), 1).Speed, GameAttribute.gameAttribute.moveSpeed);
    }

    [Fact]
    public void APortalFliesTheRunnerOverTheRocketSetUntilTheGateThenItRunsOn()
    {
        // the track's debug set lays the portal set (six straight pieces, the portal on the first) from the start;
        // the runner reaches the second one's portal
        try { GameHost.StartRun(150000, () => GamePlugin.BarriersId = 190020); }
        finally { GamePlugin.BarriersId = 0; }
        GameHost.RunIntro();
        playerControl player = playerControl.instance;
        GameAttribute.gameAttribute.MaxRoleHp = GameAttribute.gameAttribute.CurRoleHP = 1e6f;
        patternsystem track = (patternsystem)UnityEngine.Object.FindObjectOfType(typeof(patternsystem));
        string seen = "";
        UNotificationEventHandler log = (msg, param) => seen += msg + " ";
        string[] msgs = { "Msg_RocketHit", "Msg_RocketPrepare", "Msg_RocketTime", "Msg_RocketTimeEnd" };
        foreach (string m in msgs) UNotificationCenter.sharedNotificationCenter().addObserver(m, log);
        try
        {
            for (int i = 0; i < 60 * 30 && GameAttribute.gameAttribute.RocketState == 0; i++) Engine.Frame(Dt);
            Assert.Equal("Msg_RocketHit Msg_RocketPrepare Msg_RocketTime ", seen);
            // the flight set is the next piece, in line ahead of the runner; the floors are gone, the sky is the rocket's
            patternsystem.Objects rocket = track.road_list.Find(r => r.barriersId == 190021);
            Vector3 ahead = rocket.road.transform.position - player.transform.position;
            Assert.InRange(Vector3.Dot(ahead, player.transform.forward), 0f, 36f);
            Assert.InRange(Mathf.Abs(Vector3.Dot(ahead, player.transform.right)), 0f, 0.7f);
            Assert.All(track.road_list, r => Assert.False(r.road.transform.Find("Floors").gameObject.activeSelf));
            Assert.True(CameraFollow.instance.transform.Find("beijing_b").gameObject.activeSelf);
            int coins = FightUIControll.m_instance.Coin;
            Engine.RunFrames(30);
            Assert.Equal(player.rocketFlyHeight, player.transform.position.y, 1);
            // a lane change in flight: the rocket's sky (RocketSceneControll) eases back to its line, behind the camera
            SkyEasesBackAfterALaneChange(player.transform, -40);

            // the gate at its end brings the runner down: it takes the flight set's coins of its lane on the way
            for (int i = 0; i < 60 * 10 && GameAttribute.gameAttribute.RocketState == 1; i++) Engine.Frame(Dt);
            Assert.Equal("Msg_RocketHit Msg_RocketPrepare Msg_RocketTime Msg_RocketTimeEnd ", seen);
            Assert.Equal(coins + 4 * ItemValue(70000), FightUIControll.m_instance.Coin);
            Engine.RunFrames(60);
            Assert.Equal(0f, player.transform.position.y, 2);
            Assert.True(player.IsGround());
            Assert.All(track.road_list, r => Assert.True(r.road.transform.Find("Floors").gameObject.activeSelf));
            Assert.False(CameraFollow.instance.transform.Find("beijing_b").gameObject.activeSelf);
            float z = player.transform.position.z;
            Engine.RunFrames(60);
            Assert.True(player.transform.position.z > z + 5);
            Assert.Equal(0, GameAttribute.gameAttribute.RocketState);
        }
        finally
        {
            foreach (string m in msgs) UNotificationCenter.sharedNotificationCenter().removeObserver(m, log);
        }
    }

    /// <summary>Swipes sideways; the sky of the rocket flight (the camera's beijing_b, up) first goes along with the camera,
    /// then eases back to its line across the heading.</summary>
    static void SkyEasesBackAfterALaneChange(Transform p, float swipe)
    {
        Transform cam = CameraFollow.instance.transform, sky = cam.Find("beijing_b");
        Assert.True(sky.gameObject.activeInHierarchy);
        float camSide = Vector3.Dot(cam.position, p.right), skySide = Vector3.Dot(sky.position, p.right);
        Swipe(swipe, 3);
        Engine.RunFrames(20);
        float moved = Vector3.Dot(cam.position, p.right) - camSide, skyMoved = Vector3.Dot(sky.position, p.right) - skySide;
        Assert.True(Mathf.Abs(moved) > 0.3f);
        Assert.InRange(skyMoved / moved, 0.2f, 0.9f);
        Engine.RunFrames(60);
        Assert.InRange((Vector3.Dot(sky.position, p.right) - skySide) / moved, -0.15f, 0.15f);
    }

    /// <summary>A child that is there (Find would make a blank one on a placeholder prefab).</summary>
    internal static Transform Child(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++) if (parent.GetChild(i).name == name) return parent.GetChild(i);
        return null;
    }

    [Fact]
    public void AShieldPickupTakesTheNextHitAndTheShieldButtonWaitsMeanwhile()
    {
        playerControl player = StartRun(150000, 70022, 1);
        Clear(player.transform, 80);
        float hp = GameAttribute.gameAttribute.CurRoleHP;
        GameObject pickup = Place(70021, player.transform, 3);
        for (int i = 0; i < 30 && pickup != null; i++) Engine.Frame(Dt);
        Assert.True(pickup == null);
        Assert.True(player.hasShield);
        Assert.NotNull(Child(player.transform, "Shield skills"));
        // the buff bar shows the shield of item 70022 with its seconds left
        Engine.Frame(Dt);
        Transform grid = GameObject.Find("ui_Fight").transform.Find("Anchor_Bottom/Grid"), buff = Child(grid, "70022");
        Assert.Equal((ItemValue(70022) - 1) + "s", buff.Find("Seconds").GetComponent<UILabel>().text);
        // a shield is up: the button keeps the saved one
        Click("ItemShield");
        Assert.Equal(1, ItemNum(70022));
        Assert.Equal("1", Label("ShieldNum"));

        // it lasts the item's seconds: still up two seconds later, when an obstacle comes
        Engine.RunFrames(120);
        Assert.True(player.hasShield);
        GameObject block = Place(40000, player.transform, 3);
        for (int i = 0; i < 30 && block != null; i++) Engine.Frame(Dt);
        Assert.True(block == null);
        Assert.Equal(hp, GameAttribute.gameAttribute.CurRoleHP);
        Assert.False(player.hasShield);
        Engine.Frame(Dt);
        Assert.Null(Child(player.transform, "Shield skills"));
        Assert.NotNull(Child(player.transform, "shield"));
        Assert.Null(Child(grid, "70022"));
    }
}
