/*
 * Scripted play-throughs drive the game and then check the resulting state. Each fact begins with
 * Program.Boot or Play.Start, then feeds commands to Play.Run, such as "wait N", "right N", "jump
 * N", "attack N", "send Object Message" or "pad Name". The returned status text carries fields
 * like scene=, player=(x,y), ground=, box=, dialogue= and per-object counts, so most checks are
 * substring matches against it. Play.Teleport gives the same kind of text. Other checks read
 * static singletons such as NewPlayer.p, FadeLoader.fl, CameraMovement.c and
 * PlayerStats.inDialogue, or Host setters that hold keys, axes and joystick names between runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityStandardAssets.ImageEffects;
using Xunit;

// One short test a job, each played through the example's scenes.
public class JobTests
{
    [Fact]
    public void Start_LoadsLevel1WithProgressBar_FadesIn_AndSpawnsThePlayerAtTheStartingFrame()
    {
        Program.Boot();
        Assert.Contains("scene=Loading", Play.Run("wait 2"));
        // Two steps in, the Loading scene shows and the bar's x scale must lie between 1 and 3.9,
        // so loading has begun but not ended.
        Assert.InRange(GameObject.Find("ProgressBar").transform.localScale.x, 1f, 3.9f);
        // Thirty more steps must reach Level1 with the player grounded at (0,1) in StartBox. The
        // fader's alpha, between 0.5 and 0.95, shows the fade-in still running, and 150 more steps
        // must bring it to exactly 0.
        Assert.Contains("scene=Level1 player=(0.00,1.00) ground=True box=StartBox", Play.Run("wait 30"));
        Assert.InRange(FadeLoader.fl.fader.color.a, 0.5f, 0.95f);
        Play.Run("wait 150");
        Assert.Equal(0, FadeLoader.fl.fader.color.a);
    }

    [Fact]
    public void Keyboard_RunsJumpsLandsAndReturnsFromAFall()
    {
        Play.Start();
        // Thirty steps of right input move the player from x 0 to 4.44, an average of 0.148 a
        // step, and he is on the ground with Stand on track 0 once the input ends.
        Assert.Contains("player=(4.44,1.00) ground=True", Play.Run("right 30"));
        Assert.Equal("Stand", Play.Anim(0));
        // Ten steps of jump leave the ground with Jump on track 0 and Y Bounce on track 1. The
        // 40-step wait must land him back at y 1.
        Assert.Contains("ground=False", Play.Run("jump 10"));
        Assert.Equal("Jump", Play.Anim(0));
        Assert.Equal("Y Bounce", Play.Anim(1));
        Assert.Contains(",1.00) ground=True", Play.Run("wait 40"));
        // Dropping him at (4,-31) must end with his y between 7 and 8, well above where he was
        // put.
        Play.Teleport(4, -31, 1);
        Assert.InRange(NewPlayer.p.transform.position.y, 7, 8);
    }

    [Fact]
    public void Gamepad_SetsTheControlTypeFromItsNameAndMovesThroughItsBindings()
    {
        Play.Start();
        // Each pad name gets 110 steps before the control type is read. "Xbox Wireless Controller"
        // contains "Wireless Controller", so these two checks together fix which control type the
        // longer name gives.
        Play.Run("pad Xbox Wireless Controller", "wait 110");
        Assert.Equal(InputHandler.ControlType.Xbox, InputHandler.control);
        Play.Run("right 20");
        // Twenty steps right through the pad bindings must move him past x 2.
        Assert.True(NewPlayer.p.transform.position.x > 2);
        Assert.Contains("ground=False", Play.Run("jump 10"));
        Play.Run("pad Wireless Controller", "wait 110");
        Assert.Equal(InputHandler.ControlType.PS4, InputHandler.control);
        Play.Run("pad -", "wait 110");
        Assert.Equal(InputHandler.ControlType.PC, InputHandler.control);
    }

    [Fact]
    public void Sword_DamagesTheWoodenBoxThroughItsSpritesAndBreaksIt()
    {
        Play.Start();
        Play.Teleport(18.5f, 1, 30);
        WoodenBox box = Play.Get<WoodenBox>("WoodenBox");
        Sprite first = box.GetComponent<SpriteRenderer>().sprite;
        // Each ten-step attack lowers the box's count in the status text, 2, then 1, then 0. The
        // first two hits must each put a different sprite object on the renderer, and at 0 the
        // box's collider is switched off.
        Assert.Contains("WoodenBox=2", Play.Run("attack 10"));
        Sprite second = box.GetComponent<SpriteRenderer>().sprite;
        Assert.NotSame(first, second);
        Assert.Contains("WoodenBox=1", Play.Run("attack 10"));
        Assert.NotSame(second, box.GetComponent<SpriteRenderer>().sprite);
        Assert.Contains("WoodenBox=0", Play.Run("attack 10"));
        Assert.False(box.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void Enemy_LeapsAtThePlayerAndHurtsHim_ThenBreaksAndIsHarmless()
    {
        Play.Start();
        Play.Run("wait 130");
        Play.Teleport(26, 1, 30);
        BloomOptimized bloom = CameraMovement.c.GetComponent<BloomOptimized>();
        // Single steps, up to 250, run until the ouch sound exists, so the timing checks after the
        // loop start right at the hurt. The bite sound must exist by then too.
        for (int i = 0; i < 250 && Play.Sound("ouch") == null; i++) Play.Run("wait 1");
        Assert.NotNull(Play.Sound("bite"));
        float x = NewPlayer.p.transform.position.x;
        Play.Run("wait 4");
        // Four steps after the hurt, bloom intensity is above 0.3. Six steps later the player has
        // been pushed more than 0.5 along x from where he stood.
        Assert.True(bloom.intensity > 0.3f);
        Play.Run("wait 6");
        Assert.True(Mathf.Abs(NewPlayer.p.transform.position.x - x) > 0.5f);
        EnemyBase enemy = Play.Get<EnemyBase>("Enemy");
        // Up to ten rounds: the player is placed 1.2 left of the enemy, attacks for 5 steps and
        // waits 15, stopping as soon as health reaches 0.
        for (int i = 0; i < 10 && enemy.health > 0; i++)
        {
            Play.Teleport(enemy.transform.position.x - 1.2f, 1, 2);
            Play.Run("attack 5", "wait 15");
        }
        Assert.Equal(0, enemy.health);
        Assert.Equal(LayerMask.NameToLayer("Default"), enemy.gameObject.layer);
        Play.Run("wait 40");
        // The sound is fetched before the teleport, so the check afterwards shows that standing on
        // the broken enemy does not start it again.
        AudioSource ouch = Play.Sound("ouch");
        Play.Teleport(enemy.transform.position.x, 1, 10);
        Assert.False(ouch.isPlaying);
    }

    [Fact]
    public void Steppers_PlayPresetSoundsAndParticles_AndIceSlides()
    {
        Play.Start();
        Play.Run("spine Footstep");
        // The Footstep Spine event must emit 5 to 7 particles from the Normal emitter and play one
        // of the two normal step sounds.
        Assert.InRange(NewPlayer.p.transform.Find("Normal Emitter").GetComponent<ParticleSystem>().emitted, 5, 7);
        Assert.True(Play.Sound("Normal step 1") != null || Play.Sound("Normal step 2") != null);
        Play.Teleport(-16, 1, 20);
        Play.Run("left 20", "wait 10");
        // On the ice at x -16, after 20 steps left and 10 of waiting, the stepper is slippery,
        // track 0 shows Sliding and the ice slide sound is playing.
        Assert.True(NewPlayer.p.step.slippery);
        Assert.Equal("Sliding", Play.Anim(0));
        Assert.True(Play.Sound("ice slide").isPlaying);
        Play.Run("spine Slide");
        Assert.InRange(NewPlayer.p.transform.Find("Ice Slide Emitter").GetComponent<ParticleSystem>().emitted, 10, 14);
        Play.Teleport(-31, 1, 5);
        Play.Run("jump 1");
        // One jump step at x -31 must give a vertical velocity above 1.3 × 14 × 0.02 − 0.05 =
        // 0.314, and 10 steps later track 0 shows Flip.
        Assert.True(NewPlayer.p.velocity.y > 1.3f * 14 * 0.02f - 0.05f);
        Play.Run("wait 10");
        Assert.Equal("Flip", Play.Anim(0));
    }

    [Fact]
    public void Screens_ActivateTheBoxThePlayerEnters_AndTheCameraFollowsInsideIt()
    {
        Play.Start();
        GameObject npc = GameObject.Find("Npc");
        // Teleporting to x 16 makes FightBox the active box. The Npc goes inactive, WoodenBox
        // stays active and the camera x ends between 20.8 and 27.2.
        Assert.Contains("box=FightBox", Play.Teleport(16, 1, 60));
        Assert.False(npc.activeInHierarchy);
        Assert.True(GameObject.Find("WoodenBox").activeInHierarchy);
        Assert.InRange(CameraMovement.c.transform.position.x, 20.8f, 27.2f);
        Play.Teleport(-16, 1, 20);
        // Going out to -16 and back to 0 must make StartBox active again, and IceGroundA with it.
        Assert.Contains("box=StartBox", Play.Teleport(0, 1, 20));
        Assert.True(GameObject.Find("IceGroundA").activeInHierarchy);
    }

    [Fact]
    public void SceneTransition_PreloadsFadesAndSwitchesLevels_BothWays()
    {
        Play.Start();
        Play.Run("wait 150");
        // After 150 steps, 25 of left+jump and a 50-step wait carry the player into Level2 at
        // (192,1) in L2StartBox. The music clip, the camera and the HUD under FadeLoader/Canvas
        // must all switch with him.
        Assert.Contains("scene=Level2 player=(192.00,1.00) ground=True box=L2StartBox", Play.Run("left+jump 25", "wait 50"));
        Assert.Equal("Level2", AudioPool.ap.master.current.name);
        Assert.Equal("Level2Camera", CameraMovement.c.name);
        Assert.Equal("Canvas", GameObject.Find("HudLevel2").transform.parent.name);
        Assert.Equal("FadeLoader", GameObject.Find("HudLevel2").transform.parent.parent.name);
        // Forty steps left and a 60-step wait bring him back to Level1 at (2,1), with the fade
        // cleared to 0.
        Assert.Contains("scene=Level1 player=(2.00,1.00) ground=True box=StartBox", Play.Run("left 40", "wait 60"));
        Assert.Equal("Level1Camera", CameraMovement.c.name);
        Assert.Equal(0, FadeLoader.fl.fader.color.a);
        // Teleporting to x 35.5 must end in SecretBox at (-4,38).
        Assert.Contains("scene=Level1 player=(-4.00,38.00) ground=True box=SecretBox", Play.Teleport(35.5f, 1, 150));
    }

    [Fact]
    public void Dialogue_ShowsThePrompt_StartsOnAction_AdvancesLines_AndHoldsThePlayer()
    {
        Play.Start();
        Play.Run("right 30");
        Animator prompt = GameObject.Find("Interact Icon(Clone)").GetComponent<Animator>();
        // Thirty steps right uncover the interact prompt, and the action prefab carries the PC
        // skin.
        Assert.False(prompt.GetBool("Hidden"));
        Assert.Equal("Action - PC", InputHandler.interactPrefab.GetComponent<SkeletonAnimator>().initialSkinName);
        // One action step opens the first line and sets inDialogue.
        Assert.Contains("dialogue=\"Hello there!\"", Play.Run("action 1"));
        Assert.True(PlayerStats.inDialogue);
        Play.Run("wait 10");
        float x = NewPlayer.p.transform.position.x;
        Play.Run("right 10");
        // While the dialogue holds him, 10 steps of right input must leave x exactly unchanged.
        Assert.Equal(x, NewPlayer.p.transform.position.x);
        Assert.Contains("dialogue=\"The ice is to the west.\"", Play.Run("action 1"));
        // Two more actions end the talk and hide the prompt again. Walking 40 steps further right
        // must bring up a new line without any action press.
        Play.Run("action 1", "action 1");
        Assert.False(PlayerStats.inDialogue);
        Assert.True(prompt.GetBool("Hidden"));
        Assert.Contains("dialogue=\"East: the fight.\"", Play.Run("right 40"));
    }

    [Fact]
    public void Audio_OneShotTriggers_AnimatorSoundsLoopAndStop_ParticlesAndForeground()
    {
        Play.Start();
        GameObject chime = GameObject.Find("Chime");
        Play.Run("left 60");
        // Passing the chime 60 steps to the left plays its sound with a nonzero stereo pan and
        // leaves the Chime object inactive. GateBar must not exist yet.
        Assert.NotEqual(0, Play.Sound("chime").panStereo);
        Assert.False(chime.activeSelf);
        Assert.Null(GameObject.Find("GateBar"));
        Play.Run("send Gate PlaySound1", "send Gate EmitParticles", "send Gate ActivateObject", "wait 10");
        Assert.True(Play.Sound("gate 1").isPlaying);
        // The three messages must play gate 1, emit exactly 4 dust particles, create GateBar and
        // put the gate's mesh on Foreground. StopAllSounds must silence gate 1 within 2 steps.
        Assert.Equal(4, GameObject.Find("GateDust").GetComponent<ParticleSystem>().emitted);
        Assert.NotNull(GameObject.Find("GateBar"));
        Assert.Equal("Foreground", GameObject.Find("Gate").GetComponent<MeshRenderer>().sortingLayerName);
        Play.Run("send Gate StopAllSounds", "wait 2");
        Assert.False(Play.Sound("gate 1").isPlaying);
    }

    [Fact]
    public void MovingPlatform_DropsWhenStoodOn_AndTheLeverSendsItBackUp()
    {
        Play.Start();
        Play.Teleport(-45, 1.5f, 60);
        Transform platform = GameObject.Find("MovingPlatform").transform;
        // Standing on the platform for 60 steps drops it below y -0.5, and two jump-and-wait
        // rounds leave it at -2.25 to two decimals.
        Assert.True(platform.position.y < -0.5f);
        Play.Run("jump 1", "wait 60", "jump 1", "wait 60");
        Assert.Equal(-2.25f, platform.position.y, 2);
        Play.Run("left 20", "wait 60");
        // Walking 20 steps left and waiting 60 raises it by 2, to -0.25, with gear particles
        // emitted and the launching sound played.
        Assert.Equal(-0.25f, platform.position.y, 2);
        Assert.True(GameObject.Find("LeftGearParticles").GetComponent<ParticleSystem>().emitted > 0);
        Assert.NotNull(Play.Sound("launching"));
    }

    [Fact]
    public void Traps_FattyShrinksWhenSteppedOn_AndRollableFattyRolls()
    {
        Play.Start();
        Play.Teleport(-54, 2.5f, 60);
        Fatty fatty = Play.Get<Fatty>("Fatty");
        // After 60 steps standing at x -54, the Fatty has its collider off, is sorted on
        // Foreground and has shrunk to an x scale of 0.05.
        Assert.False(fatty.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal("Foreground", fatty.GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.Equal(0.05f, fatty.transform.localScale.x, 3);
        Play.Teleport(-12.5f, 1, 20);
        Transform ball = GameObject.Find("RollableFatty").transform;
        Play.Run("left 40");
        // From x -12.5, 40 steps left must push the ball past x -14.5 and turn its Art child about
        // z.
        Assert.True(ball.position.x < -14.5f);
        Assert.NotEqual(0, ball.Find("Art").localEulerAngles.z);
    }

    [Fact]
    public void Bird_FluttersCaged_ThenFollowsThePlayer_AndTakesTheHook()
    {
        Play.Start();
        Play.Run("left+jump 25", "wait 50", "right 15");
        SpriteRenderer bird = GameObject.Find("Bird").GetComponent<SpriteRenderer>();
        Sprite frame = bird.sprite;
        Play.Run("wait 13");
        // The bird is reached in Level2 after 15 steps right, and 13 steps later its sprite must
        // be a different frame.
        Assert.NotSame(frame, bird.sprite);
        Play.Run("send Bird FreeBird", "right 60", "wait 100");
        Assert.Equal("Player", bird.sortingLayerName);
        // Once freed, the bird moves to the Player sorting layer and ends within 2 units of the
        // player after 60 steps right and 100 of waiting.
        Assert.True(Vector2.Distance(bird.transform.position, NewPlayer.p.transform.position) < 2);
        Play.Run("send Bird SetHook true");
        // SetHook true must parent Insulin Graphic under the bird, and SetHook false must remove
        // it after one step.
        Assert.Equal(bird.transform, GameObject.Find("Insulin Graphic").transform.parent);
        Play.Run("send Bird SetHook false", "wait 1");
        Assert.Null(GameObject.Find("Insulin Graphic"));
    }

    [Fact]
    public void SwordOverlay_FadesInWithIconAndSound_WaitsForAButton_AndFadesOut()
    {
        Play.Start();
        Play.Run("send SwordPickup FadeIn", "wait 60");
        Image overlay = GameObject.Find("Overlay").GetComponent<Image>();
        // After FadeIn and 60 steps, the overlay is fully opaque, the temp icon exists and the
        // sword get sound has been created.
        Assert.Equal(1, overlay.color.a);
        Assert.NotNull(GameObject.Find("tempIcon"));
        Assert.NotNull(Play.Sound("sword get"));
        // inDialogue holds the player at x 0 through 20 steps of right input. One jump step, then
        // 40 steps, closes the overlay and releases him.
        Assert.Contains("player=(0.00,1.00)", Play.Run("right 20"));
        Assert.True(PlayerStats.inDialogue);
        Play.Run("jump 1", "wait 40");
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Null(GameObject.Find("tempIcon"));
        Assert.False(PlayerStats.inDialogue);
    }

    [Fact]
    public void Tethers_ClicksTetherTheTestBox_AndTheChainCatchesThePlayerUntilAJump()
    {
        Play.Start();
        Play.Run("left+jump 25", "wait 50");
        Play.Teleport(203.5f, 1, 20);
        Play.Run("right+jump 10");
        // In Level2 at x 203.5, ten steps of right+jump attach him to Chain, and a later
        // right+jump of 30 steps lets go.
        Assert.Equal("Chain", NewPlayer.p.tether.name);
        Play.Run("wait 30", "right+jump 30");
        Assert.Null(NewPlayer.p.tether);
        Play.Teleport(216, 1, 40);
        Transform box = GameObject.Find("TestBox").transform;
        Play.Run("click 640 600", "Horizontal2=1 100");
        Vector2 point = Camera.main.ScreenToWorldPoint(new Vector3(640, 600, 0));
        // After a left click at screen (640,600) and 100 steps of Horizontal2 = 1, TestBox must be
        // within 5.2 of that click's world point.
        Assert.True(Vector2.Distance(box.position, point) < 5.2f);
        Host.SetAxis("Vertical2", -1);
        Play.Run("wait 1");
        // Vertical2 held at -1 for one step must colour the box blue. The axis is reset before the
        // right click, which must take the box more than 5.2 away.
        Assert.Equal(Color.blue, box.GetComponent<SpriteRenderer>().color);
        Host.SetAxis("Vertical2", 0);
        Play.Run("click 640 600 right", "Horizontal2=1 100");
        Assert.True(Vector2.Distance(box.position, point) > 5.2f);
    }

    [Fact]
    public void OldInput_RestartsOnHeldStartCtrlSpaceAndIdle_QuitsOnEscape_AndReadsKeys()
    {
        Play.Start();
        FadeLoader first = FadeLoader.fl;
        Play.Run("Start=1 100");
        // The check reads the object's bool conversion: the first FadeLoader survives 100 steps of
        // Start held, but not 160 steps plus a 40-step wait.
        Assert.True(first);
        Play.Run("Start=1 160", "wait 40");
        Assert.False(first);
        FadeLoader second = FadeLoader.fl;
        // Holding LeftControl with two action steps must also replace the loader.
        Play.Run("LeftControl+action 2", "wait 40");
        Assert.False(second);
        FadeLoader third = FadeLoader.fl;
        Play.Run("right 5", "wait 5900");
        // The third loader survives 5 steps of input and 5900 idle steps, but is gone after 240
        // more. This puts the idle limit between 5905 and 6145 steps, and Level1 loads again
        // afterwards.
        Assert.True(third);
        Play.Run("wait 200", "wait 40");
        Assert.False(third);
        Assert.Contains("scene=Level1", Play.Run("wait 10"));
        Host.SetJoystickNames("");
        Host.SetKey(KeyCode.D, true);
        // With no joystick names set and D held, only GetRight is true. One Escape step must
        // request quit.
        Assert.True(OldInputHandler.GetRight() && !OldInputHandler.GetLeft());
        Play.Run("Escape 1");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void Menu_SelectsDeselectsShowsAndDestroysTheTitle()
    {
        Play.Start();
        Animator play = GameObject.Find("PlayButton").GetComponent<Animator>();
        Play.Run("send Menu Select");
        // Selecting Menu marks PlayButton Selected, and selecting Title moves the selection to
        // QuitButton.
        Assert.True(play.GetBool("Selected"));
        Play.Run("send Title Select");
        Assert.False(play.GetBool("Selected"));
        Assert.True(GameObject.Find("QuitButton").GetComponent<Animator>().GetBool("Selected"));
        // Hidden is set by hand first, so Show is seen to clear it and make the text white.
        play.SetBool("Hidden", true);
        Play.Run("send PlayButton Show");
        Assert.False(play.GetBool("Hidden"));
        Assert.Equal(Color.white, play.GetComponent<Text>().color);
        // Destroy plus one step must remove the Title object.
        Play.Run("send PlayButton Destroy", "wait 1");
        Assert.Null(GameObject.Find("Title"));
    }

    [Fact]
    public void VisualHelpers_FadeRotateRandomiseSortAndSetAnimatorValues()
    {
        Play.Start();
        SpriteRenderer banner = GameObject.Find("Banner").GetComponent<SpriteRenderer>();
        // Banner starts at alpha 0 and reaches 1, to one decimal, within 220 steps.
        Assert.Equal(0, banner.color.a);
        Play.Run("wait 220");
        Assert.Equal(1, banner.color.a, 1);
        Assert.NotEqual(0, GameObject.Find("Windmill").transform.localEulerAngles.z);
        // Flowers' animator speed must fall between 0.3 and 1.5, Tree's sortingOrder is 2 and the
        // Lamp's Lit is true.
        Assert.InRange(GameObject.Find("Flowers").GetComponent<Animator>().speed, 0.3f, 1.5f);
        Assert.Equal(2, GameObject.Find("Tree").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.True(GameObject.Find("Lamp").GetComponent<Animator>().GetBool("Lit"));
        Play.Run("send MegaDoor TeleportPlayer");
        // TeleportPlayer must put the player exactly on MegaDoorLeft's position.
        Assert.Equal(NewPlayer.p.transform.position, GameObject.Find("MegaDoorLeft").transform.position);
        Animator a = GameObject.Find("Lamp").GetComponent<Animator>();
        // With type Int, SetValue writes iValue 3 to the Open parameter.
        new AnimValue { valueName = "Open", type = AnimValue.valueType.Int, iValue = 3 }.SetValue(a);
        Assert.Equal(3, a.GetInteger("Open"));
    }
}
