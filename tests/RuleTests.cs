using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Xunit;
using static Scenes;

// Rules and branches the jobs rest on, each played in the example's game or called on the project's classes.
public class RuleTests
{
    class StickyBody : PhysicsBase { public void Stick(float full, float range) { fullStickSlope = full; stickRange = range; } }
    class Spring : Springer { public float C => current; public float V => v; public void Init() { UpdateMath(); } }

    static T Body<T>(string name, float x, float y, int mask, int ignore = 0) where T : PhysicsBase
    {
        T b = Solid(name, null, x, y, 1, 1).AddComponent<T>();
        b.mask = mask;
        b.ignoreLayers = ignore;
        b.persistentForce = new Vector2(0, -1);
        b.maxSpeed = 5;
        b.maxFall = 15;
        return b;
    }

    static Vector3 Player => NewPlayer.p.transform.position;

    // Boots a game with extra empty scenes to preload; returns the order scenes load in from frame 6 on.
    static List<string> BootWithExtras(params string[] names)
    {
        Program.Boot();
        foreach (string n in names) Host.AddScene(n, () => new GameObject(n));
        Host.Step(6);
        List<string> loaded = new List<string>();
        SceneManager.sceneLoaded += (s, m) => loaded.Add(s.name);
        return loaded;
    }

    // An enemy whose animator has Charge starts its attack from that trigger, and leaps only when the animation calls StartAttack.
    [Fact]
    public void ChargerLeapsOnlyFromItsAnimation()
    {
        Play.Start();
        Play.Run("left+jump 25", "wait 50");
        Play.Teleport(226, 1, 30);
        EnemyBase charger = Play.Get<EnemyBase>("Charger");
        Assert.True(charger.isAttacking && charger.anim.GetBool("Charge"));
        float y = charger.transform.position.y;
        Play.Run("wait 60");
        Assert.Equal(y, charger.transform.position.y, 2);
        Play.Run("send Charger StartAttack", "wait 5");
        Assert.True(charger.transform.position.y > y + 0.3f);
    }

    // A move longer than the box is checked in steps of half its smaller side, so a fast body stops at a thin wall.
    [Fact]
    public void FastBodyStopsAtAWallThinnerThanItsMove()
    {
        Play.Start();
        Solid("Wall", null, 2.5f, 20, .2f, 4, "Ground");
        PhysicsBase b = Body<PhysicsBase>("Bullet", 0, 20, Mask("Ground"));
        b.persistentForce = Vector2.zero;
        b.maxSpeed = 1000;
        b.velocity = new Vector2(3, 0);
        Host.Step(5);
        Assert.Equal(1.9f, b.transform.position.x, 3);
    }

    // A kinematic body moves by god-mode impulses alone; an ignored layer is left out of the re-cast
    // even when another ignored layer is not in the mask.
    [Fact]
    public void KinematicBodyTakesGodModeImpulses_AndIgnoredLayersAreCastThrough()
    {
        Play.Start();
        PhysicsBase ghost = Body<PhysicsBase>("Ghost", 0, 20, Mask("Ground"));
        ghost.kinematic = true;
        ghost.persistentForce = Vector2.zero;
        ghost.AddImpulse(new Vector2(.1f, 0));
        Host.Step(5);
        Assert.Equal(0f, ghost.transform.position.x);
        ghost.AddImpulse(new Vector2(.1f, 0), true);
        Host.Step(5);
        Assert.True(ghost.transform.position.x > .3f);
        Solid("Foe", null, 5, 18, 4, .5f, "Enemy");
        PhysicsBase faller = Body<PhysicsBase>("Faller", 5, 20, Mask("Ground", "Enemy"), Mask("Enemy", "Swing"));
        Host.Step(60);
        Assert.True(faller.transform.position.y < 17);
    }

    // Against a wall (angle 90) gravity turns into the wall within fullStickSlope, blends over stickRange, else pulls down.
    [Theory]
    [InlineData(0, 0, 13.12f)]
    [InlineData(100, 0, 19.98f)]
    [InlineData(80, 20, 15.63f)]
    public void GravityAgainstAWallFollowsTheStickSlopes(float full, float range, float y)
    {
        Play.Start();
        Solid("Wall", null, .55f, 20, .2f, 10, "Ground");
        StickyBody b = Body<StickyBody>("Climber", 0, 20, Mask("Ground"));
        b.Stick(full, range);
        Host.Step(30);
        Assert.Equal(-0.05f, b.transform.position.x, 3);
        Assert.Equal(y, b.transform.position.y, 2);
    }

    // The Ledge (layer Platform) lets a body walk into it from the side and the player jump up through it, then holds him.
    [Fact]
    public void LedgeIsPassedFromTheSideAndBelowAndStoodOnFromAbove()
    {
        Play.Start();
        PhysicsBase tall = Body<PhysicsBase>("Tall", 1, 1.3f, Mask("Ground"));
        tall.GetComponent<BoxCollider2D>().size = new Vector2(1, 2.6f);
        tall.friction = 0;
        Host.Step(2);
        tall.velocity = new Vector2(-.05f, 0);
        Host.Step(60);
        Assert.Equal(-2f, tall.transform.position.x, 2);
        Assert.Equal(1.3f, tall.transform.position.y, 3);
        Play.Run("left 10", "wait 10");
        Assert.InRange(Player.x, -2f, -1f);
        Assert.Equal(1f, Player.y, 2);
        Play.Run("jump 1", "wait 60");
        Assert.Equal(2.5f, Player.y, 2);
        Assert.Equal("Ledge", NewPlayer.p.step.name);
        Play.Run("wait 50");
        Assert.Equal(2.5f, Player.y, 2);
    }

    // A tether pulls a falling body back within its radius and follows its moving target; RemoveAllTethers lets it fall.
    [Fact]
    public void TetherKeepsABodyWithinItsRadiusUntilRemoved()
    {
        Play.Start();
        PhysicsBase b = Body<PhysicsBase>("Swing", 3, 20, Mask("Ground"));
        Transform hook = new GameObject("Hook").transform;
        hook.position = new Vector3(0, 22, 0);
        b.AddTether(hook, 2);
        for (int i = 0; i < 100; i++)
        {
            Host.Step();
            if (i > 2) Assert.True(Vector2.Distance(b.transform.position, hook.position) < 2.001f);
        }
        hook.position = new Vector3(6, 22, 0);
        Host.Step(30);
        Assert.True(Vector2.Distance(b.transform.position, hook.position) < 2.001f);
        b.RemoveAllTethers();
        Host.Step(30);
        Assert.True(b.transform.position.y < 17);
    }

    // Init measures from the origin to the box edge: vertical, horizontal, diagonal through a side or through the top.
    [Theory]
    [InlineData(0, .5f, 0, -1, 1.5f)]
    [InlineData(.2f, 0, 1, 0, .3f)]
    [InlineData(0, -.5f, -1, 1, .7071f)]
    [InlineData(-.2f, 0, 1, 3, 1.0541f)]
    public void RaycasterReachesTheBoxEdge(float ox, float oy, float dx, float dy, float distance)
    {
        Raycaster r = new Raycaster();
        r.Init(~0, new Vector2(ox, oy), new Vector2(dx, dy), new Vector2(1, 2), new GameObject("Ray").transform);
        Assert.Equal(distance, r.distance, 3);
    }

    // Keyboard axes: State is 0 inside the deadzone; Positive/Negative are 1 only on the frame the deadzone is passed.
    [Fact]
    public void KeyboardAxisEdgesAndDeadzone()
    {
        Play.Start();
        Host.SetAxis("Horizontal", .15f);
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal));
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Positive));
        Host.Step();
        Host.SetAxis("Horizontal", .5f);
        Assert.Equal(.5f, InputHandler.GetAxis(Axis.Horizontal));
        Assert.Equal(1, InputHandler.GetAxis(Axis.Horizontal, AxisState.Positive));
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Negative));
        Host.Step();
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Positive));
        Host.SetAxis("Horizontal", -1);
        Assert.Equal(1, InputHandler.GetAxis(Axis.Horizontal, AxisState.Negative));
        Host.Step();
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Negative));
    }

    // Gamepad: button edges from two snapshots, bools thresholded at the deadzone, horizontal flipped; raw getters unflipped.
    [Fact]
    public void GamepadEdgesFlipAndRawGetters()
    {
        Play.Start();
        Play.Run("pad Xbox Wireless Controller", "wait 110");
        Host.SetAxis("a1", -1);
        Host.SetAxis("a2", .1f);
        Host.SetAxis("b0", .3f);
        Host.SetAxis("b3", .2f);
        Host.Step();
        Assert.Equal(1, InputHandler.GetAxis(Axis.Horizontal));
        Assert.Equal(1, InputHandler.GetAxis(Axis.Horizontal, AxisState.Positive));
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Negative));
        Assert.Equal(0, InputHandler.GetAxis(Axis.Vertical));
        Assert.True(InputHandler.GetButton(Button.Jump, ButtonState.Down));
        Assert.False(InputHandler.GetButton(Button.Action));
        Assert.True(InputHandler.GetButtonRaw("A", ButtonState.Down));
        Assert.False(InputHandler.GetButtonRaw("LSx"));
        Assert.Equal(-1, InputHandler.GetAxisRaw("LSx"));
        Assert.Equal(1, InputHandler.GetAxisRaw("LSx", AxisState.Negative));
        Assert.Equal(0, InputHandler.GetAxisRaw("A"));
        Host.Step();
        Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal, AxisState.Positive));
        Assert.False(InputHandler.GetButton(Button.Jump, ButtonState.Down));
        Assert.True(InputHandler.GetButton(Button.Jump));
        Host.SetAxis("b0", 0);
        Host.SetAxis("a2", 1);
        Host.Step();
        Assert.True(InputHandler.GetButton(Button.Jump, ButtonState.Up));
        Assert.Equal(1, InputHandler.GetAxis(Axis.Vertical, AxisState.Positive));
    }

    // A patrolling enemy turns at the camera box's edge even over ground, and where the ground ahead ends.
    [Fact]
    public void EnemyTurnsAtTheCameraBoxEdgeAndAtTheGroundsEnd()
    {
        Play.Start();
        Solid("Bridge", null, 9, -2, 6, 4, "Ground");
        NewPlayer.p.disabled = true;
        Play.Teleport(20, 6, 3);
        GameObject.Find("WoodenBox").SetActive(false);
        Transform enemy = GameObject.Find("Enemy").transform;
        float min = 99, max = -99;
        for (int i = 0; i < 400; i++, Host.Step()) min = Mathf.Min(min, enemy.position.x);
        NewPlayer.p.Teleport(new Vector3(28, 6, 0));
        for (int i = 0; i < 500; i++, Host.Step()) max = Mathf.Max(max, enemy.position.x);
        Assert.InRange(min, 11.5f, 12.05f);
        Assert.InRange(max, 34f, 35.4f);
    }

    // The attack probe counts only the player as its first hit, so the WoodenBox between them blocks the attack.
    [Fact]
    public void EnemyAttackProbeIsBlockedByAWall()
    {
        Play.Start();
        Play.Teleport(18.75f, 1, 250);
        EnemyBase enemy = Play.Get<EnemyBase>("Enemy");
        Assert.Equal(21.35f, enemy.transform.position.x, 2);
        Assert.False(enemy.isAttacking);
        Assert.Equal(18.75f, Player.x, 2);
        GameObject.Find("WoodenBox").GetComponent<BoxCollider2D>().enabled = false;
        Host.Step(2);
        Assert.True(enemy.isAttacking);
    }

    // The camera centre maps the player's place past a 10% edge dead zone into bounds that keep the view in the box.
    [Fact]
    public void CameraStaysInsideItsBoxWithADeadZone()
    {
        Play.Start();
        NewPlayer.p.disabled = true;
        Transform cam = CameraMovement.c.transform;
        float Snap(float x, float y = 1)
        {
            Play.Teleport(24, 1, 2);
            Play.Teleport(x, y, 2);
            return cam.position.x;
        }
        Assert.Equal(3.111f, Snap(11, 7), 3);
        Assert.Equal(3f, cam.position.y, 3);
        Assert.Equal(1.944f, Snap(6), 3);
        Assert.Equal(-3.079f, Snap(-9.5f), 3);
        Assert.Equal(-3.111f, Snap(-10.5f), 3);
        GameObject.Find("StartBox").GetComponent<ScreenBox>().width = 10;
        Assert.Equal(0f, Snap(11), 3);
        Assert.Equal(0f, Snap(-11), 3);
    }

    // A layer moves by the camera's step times z/30: z 0 stays, z 15 goes half, z -3 goes a tenth the other way.
    [Fact]
    public void ParallaxLayersMoveByDepth()
    {
        Play.Start();
        Transform cam = CameraMovement.c.transform, hills = GameObject.Find("StartHills").transform;
        Transform ground = GameObject.Find("StartGround").transform, bush = GameObject.Find("ProceduralForegroundContainer").transform;
        hills.position = new Vector3(0, 4, 15);
        Play.Run("left 60");
        Assert.True(cam.position.x < -0.3f);
        Assert.Equal(cam.position.x / 2, hills.position.x, 4);
        Assert.Equal(0f, ground.position.x);
        Assert.Equal(-cam.position.x / 10, bush.position.x, 4);
    }

    // Preload inserts a scene at its priority, or appends past the queue's end; each scene loads once, in queue order,
    // and a Preload made while a scene loads leaves the running preload to go on.
    [Fact]
    public void PreloadQueueFollowsPriority()
    {
        List<string> loaded = BootWithExtras("A", "B", "C");
        FadeLoader.Preload("A", 9);
        FadeLoader.Preload("B", 0);
        FadeLoader.Preload("C", 1);
        FadeLoader.Preload("B", 9);
        for (int i = 0; i < 40 && !loaded.Contains("B"); i++) Host.Step();
        FadeLoader.Preload("A", 0);
        Host.Step(40);
        Assert.Equal(new[] { "Level2", "B", "C", "A" }, loaded);
    }

    // A used trigger comes back after a box change (OnScreenChange) or a scene load (OnSceneLoad); None stays off.
    [Theory]
    [InlineData(TriggerRefresh.None, false, false)]
    [InlineData(TriggerRefresh.OnScreenChange, true, true)]
    [InlineData(TriggerRefresh.OnSceneLoad, false, true)]
    public void UsedTriggersRefreshByTheirSetting(TriggerRefresh refresh, bool afterBoxChange, bool afterLoad)
    {
        Play.Start();
        AudioOneShot chime = Play.Get<AudioOneShot>("Chime");
        chime.isVisual = true;
        chime.refresh = refresh;
        Play.Run("left 50");
        Assert.False(chime.enabled);
        Assert.Contains("box=IceBox", Play.Run("left 40"));
        Assert.Equal(afterBoxChange, chime.enabled);
        FadeLoader.Load("Level2", new Vector2(192, 1), .1f, .1f);
        Assert.Contains("scene=Level2", Play.Run("wait 50"));
        Assert.Equal(afterLoad, chime.enabled);
    }

    // A load that completes while a preload is loading stops that preload and starts a new one that finishes.
    [Fact]
    public void LoadCompletingMidPreloadRestartsThePreload()
    {
        List<string> loaded = BootWithExtras("Extra1", "Extra2", "Extra3", "Extra4");
        foreach (string n in new[] { "Extra1", "Extra2", "Extra3", "Extra4" }) FadeLoader.Preload(n, 9);
        FadeLoader.Load("Level2", new Vector2(192, 1), 0, .1f);
        for (int i = 0; i < 40 && FadeLoader.activeScene != "Level2"; i++) Host.Step();
        Assert.Equal(new[] { "Level2", "Extra1", "Extra2" }, loaded);
        Host.Step(30);
        Assert.Contains("Extra4", loaded);
        Assert.False((bool)typeof(FadeLoader).GetField("isPreloading", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    // A second Load while the first and a preload run restarts the preload, which binds the scene it was
    // loading rather than loading it twice.
    [Fact]
    public void SecondLoadMidPreloadRestartsThePreload_AndLoadsTheSceneOnce()
    {
        List<string> loaded = BootWithExtras();
        FadeLoader.Load("Level2", new Vector2(192, 1), .5f, .1f);
        FieldInfo preloading = typeof(FadeLoader).GetField("isPreloading", BindingFlags.NonPublic | BindingFlags.Static);
        while (!(bool)preloading.GetValue(null)) Host.Step();
        Host.Step();
        FadeLoader.Load("Level2", new Vector2(192, 1), 0, .1f);
        Assert.Contains("scene=Level2", Play.Run("wait 60"));
        Assert.Equal(new[] { "Level2" }, loaded);
    }

    // A named loop fades from volume to target over fadeTime, stops at 0; null clip fades what plays; same clip goes on.
    [Fact]
    public void AudioLoopsFadeAndKeepTheirClip()
    {
        Play.Start();
        AudioClip hum = new AudioClip("hum", 10), buzz = new AudioClip("buzz", .5f);
        AudioPool.PlayLoop(hum, "test", .2f, 1, 1, true);
        AudioSource s = Play.Sound("hum");
        Assert.Equal(.2f, s.volume, 3);
        Host.Step(25);
        Assert.Equal(.6f, s.volume, 3);
        Host.Step(30);
        Assert.Equal(1f, s.volume, 3);
        AudioPool.PlayLoop(null, "test", 1, 0, .5f, true);
        Assert.Same(hum, s.clip);
        Host.Step(10);
        Assert.Equal(.6f, s.volume, 3);
        Assert.True(s.isPlaying);
        Host.Step(20);
        Assert.False(s.isPlaying);
        AudioPool.PlayLoop(buzz, "once", 1, 1);
        Host.Step(15);
        AudioPool.PlayLoop(buzz, "once", 1, 1);
        Host.Step(15);
        Assert.False(Play.Sound("buzz").isPlaying);
    }

    // SpringStep converges on its target; a vClamp limits each step's change of velocity.
    [Fact]
    public void SpringConvergesAndVClampLimitsVelocityChange()
    {
        Spring free = new GameObject("Free").AddComponent<Spring>(), held = new GameObject("Held").AddComponent<Spring>();
        free.Init();
        held.Init();
        for (int i = 0; i < 300; i++) free.SpringStep(1);
        Assert.Equal(1f, free.C, 4);
        Assert.Equal(0f, free.V, 4);
        // A target above cMax is stepped toward, not recursed on without end.
        for (int i = 0; i < 300; i++) free.SpringStep(2, 0, 1.5f);
        Assert.Equal(2f, free.C, 4);
        float prev = 0;
        for (int i = 0; i < 20; i++)
        {
            held.SpringStep(1, .01f);
            Assert.Equal(prev + .01f, held.V, 4);
            prev = held.V;
        }
    }

    // Stood on, the platform sinks by dropAmount and settles there; autoDrop lets it fall to the bottom instead.
    [Theory]
    [InlineData(false, -1.75f)]
    [InlineData(true, -2.25f)]
    public void PlatformDropsWhenStoodOn(bool autoDrop, float y)
    {
        Play.Start();
        Play.Teleport(-46, 3, 2);
        MovingPlatform mp = Play.Get<MovingPlatform>("MovingPlatform");
        mp.autoDrop = autoDrop;
        Play.Run("wait 200");
        Assert.Equal(y, mp.transform.position.y, 3);
        Assert.Equal(y + 1.25f, Player.y, 2);
    }

    // A platform at rest snaps to its end nearest the player on a screen transition.
    [Fact]
    public void RestingPlatformSnapsToItsNearestEndOnAScreenTransition()
    {
        Play.Start();
        Play.Teleport(-46, 3, 200);
        Transform platform = GameObject.Find("MovingPlatform").transform;
        Assert.Equal(-1.75f, platform.position.y, 3);
        Assert.Contains("box=IceBox", Play.Teleport(-20, 1, 2));
        Play.Teleport(-40, 1, 30);
        Assert.Equal(-0.25f, platform.position.y, 3);
    }

    // Automatic dialogue starts once per approach: not again while the player stays in range, again after leaving it.
    [Fact]
    public void AutomaticDialogueStartsOncePerApproach()
    {
        Play.Start();
        Assert.Contains("dialogue=\"East: the fight.\"", Play.Run("right 60"));
        Play.Run("action 1", "action 1");
        Assert.DoesNotContain("dialogue", Play.Run("wait 20", "right 5", "wait 5"));
        Assert.True(Player.x > 7.6f);
        Assert.DoesNotContain("dialogue", Play.Run("left 15"));
        Assert.True(Player.x < 7.5f);
        Assert.Contains("dialogue=\"East: the fight.\"", Play.Run("right 25"));
    }

    // On ice the Sliding animation stays on every frame, with or without horizontal input.
    [Fact]
    public void OnIceSlidingStaysOnEveryFrame()
    {
        Play.Start();
        Play.Teleport(-25, 1.5f, 20);
        Assert.True(NewPlayer.p.step.slippery);
        for (int i = 0; i < 20; i++)
        {
            if (i == 10) Host.SetAxis("Horizontal", -1);
            Host.Step();
            Assert.Equal("Sliding", Play.Anim(0));
        }
    }

    // Switching cameras returns every borrowed canvas item and borrows every item of the new camera's canvas.
    [Fact]
    public void EveryCameraCanvasItemIsBorrowedAndReturned()
    {
        Play.Start();
        CameraMovement first = CameraMovement.c;
        Transform canvas = first.transform.Find("Canvas");
        Assert.Equal(0, canvas.childCount);
        Assert.NotNull(FadeLoader.fl.canvas.Find("HudHealth"));
        Assert.NotNull(FadeLoader.fl.canvas.Find("HudMap"));
        GameObject cam = new GameObject("Cam2", typeof(CameraMovement)), items = new GameObject("Canvas");
        items.transform.SetParent(cam.transform);
        foreach (string n in new[] { "I1", "I2", "I3" }) new GameObject(n).transform.SetParent(items.transform);
        CameraMovement.c = cam.GetComponent<CameraMovement>();
        Assert.Equal(new[] { "HudHealth", "HudMap" }, Enumerable.Range(0, 2).Select(i => canvas.GetChild(i).name));
        Assert.Equal(0, items.transform.childCount);
        Assert.Equal(3, FadeLoader.fl.borrowedItems.Count(t => t.parent == FadeLoader.fl.canvas));
        CameraMovement.c = first;
        Assert.Equal(3, items.transform.childCount);
        Assert.Equal(0, canvas.childCount);
    }

    // Each emitter made for the player follows the "Base" bone; the prefab asset is left alone.
    [Fact]
    public void StepEmittersFollowTheBaseBone()
    {
        Play.Start();
        foreach (string n in new[] { "Normal Emitter", "Ice Emitter", "Ice Slide Emitter" })
        {
            BoneFollower f = NewPlayer.p.transform.Find(n).GetComponent<BoneFollower>();
            Assert.Equal("Base", f.boneName);
            Assert.Same(NewPlayer.p.GetComponentInChildren<SkeletonAnimation>(), f.skeletonRenderer);
        }
        Assert.Null(StepperLibrary.sl.stepperPresets[0].particlePrefab.GetComponent<BoneFollower>().boneName);
    }

    // A body whose ground cast starts inside an enemy (an ignored layer) keeps its height instead of rising.
    [Fact]
    public void BodyInsideAnEnemyKeepsItsHeight()
    {
        Play.Start();
        NewPlayer.p.disabled = true;
        Play.Teleport(14, 1, 3);
        Transform enemy = GameObject.Find("Enemy").transform;
        PhysicsBase b = Body<PhysicsBase>("Crate", enemy.position.x + .3f, .5f, Mask("Ground", "Enemy"), Mask("Enemy"));
        for (int i = 0; i < 40; i++)
        {
            Host.Step();
            Assert.Equal(.5f, b.transform.position.y, 3);
        }
    }
}
