/*
 * Builds every scene of the game in code. Register makes the shared prefabs, keeps the player and
 * particle prefabs in static fields, then hands the Loading, Level1 and Level2 builders to Host.
 * Each builder creates GameObjects through New and Solid, and bundles repeated pieces through
 * Frame, Ground, Door, Talker and Enemy. Add sets component fields by name through reflection. All
 * positions are world coordinates, and each 24 by 10 frame matches a camera view that is 10 units
 * tall.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Spine.Unity;
using UnityStandardAssets.ImageEffects;

// The game's scenes, placed in code the way a level designer would place them in the editor.
// Level1 runs left to right: PlatformBox, IceBox, StartBox, FightBox (ground top at y 0); SecretBox sits above.
// Level2 lies 200 units to the right. Art and sounds are blank placeholders.
public static class Scenes
{
    /// <summary>
    /// Set in Register before any scene is added. Level1 hands player to GameMaster and Preset
    /// reads the particle transforms, so Register must run before those builders do.
    /// </summary>
    static GameObject player;
    static Transform stepParticles, slideParticles;

    public static void Register()
    {
        Host.AddResource("Prefabs/Interact Icon", Host.Prefab(() => New("Interact Icon", null, 0, 0, typeof(Animator), typeof(SkeletonAnimator))));
        player = Host.Prefab(Player);
        stepParticles = Host.Prefab(() =>
        {
            // The poof emitter is parented to the step particle object inside the factory, so it
            // is part of what the factory returns.
            GameObject g = New("Step Particles", null, 0, 0, typeof(ParticleSystem), typeof(BoneFollower));
            New("Step Poof Emitter", g, 0, 0, typeof(ParticleSystem));
            return g;
        }).transform;
        slideParticles = Host.Prefab(() => New("Slide Particles", null, 0, 0, typeof(ParticleSystem), typeof(BoneFollower))).transform;
        Host.AddScene("Loading", Loading);
        Host.AddScene("Level1", Level1);
        Host.AddScene("Level2", Level2);
    }

    static GameObject Player()
    {
        // A 1 by 2 box on the Player layer. Standing on a top at y 0 puts its centre at y 1, which
        // is the height used by most door targets below.
        GameObject p = Solid("Player", null, 0, 0, 1, 2, "Player");
        // Limits and forces per second; the body moves by its velocity each fixed step (0.02 s).
        Add<NewPlayer>(p, "mask", (LayerMask)Mask("Ground", "Enemy"), "ignoreLayers", (LayerMask)Mask("Enemy"),
            "persistentForce", new Vector2(0, -1), "maxSpeed", 5, "maxFall", 15, "friction", 2, "jumpForce", 14, "hasSword", true,
            "jumpSound", new[] { Clip("jump 1"), Clip("jump 2") }, "attackSounds", new[] { Clip("swing 1"), Clip("swing 2") },
            "hitSounds", new[] { Clip("ouch") });
        p.AddComponent<PlayerAnimator>();
        New("Spine GameObject (PeteSkeleton)", p, 0, 0, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>().AnimationName = "Stand";
        return p;
    }

    static void Loading()
    {
        GameObject root = New("Loading", null, 0, 0);
        GameObject bar = New("ProgressBar", root, 0, 0);
        bar.transform.localScale = new Vector3(4, .25f, 1);
        Add<GameStart>(root, "firstScene", "Level1", "progress", bar.transform);
    }

    static void Level1()
    {
        // The game's managers come first: they wake before the level's transitions register.
        GameObject fader = New("FadeLoader", null, 0, 0, typeof(FadeLoader)), canvas = New("Canvas", fader, 0, 0);
        New("Fader", canvas, 0, 0, typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 1);
        New("Overlay", canvas, 0, 0, typeof(Image)).SetActive(false);
        New("Dialogue", canvas, 0, 0, typeof(Text)).SetActive(false);
        Add<AudioPool>(New("AudioPool", null, 0, 0), "master", new AudioMixer("Level1", "Level2"));
        New("InputHandler", null, 0, 0, typeof(InputHandler), typeof(OldInputHandler));
        StepperLibrary sl = New("StepperLibrary", null, 0, 0, typeof(StepperLibrary)).GetComponent<StepperLibrary>();
        // Preset order is the stepperType index: Normal is 0 and Ice is 1. Ground's type argument
        // picks one by that number.
        sl.stepperPresets.Add(Preset("Normal", null));
        sl.stepperPresets.Add(Preset("Ice", Clip("ice slide")));
        // startingFrame names the StartBox frame built further down.
        Add<GameMaster>(New("GameMaster", null, 0, 0), "playerPrefab", player, "startingFrame", "StartBox");

        // The camera starts at (0, 3), the centre of StartBox.
        GameObject root = Root("Level1", 0, 3, "HudHealth", "HudMap");
        GameObject global = New("Global Parallax", root, 0, 40);
        // An int cannot bind to the Type params, so the number after y goes to z: FarMountains
        // sits at z 20 and Clouds at z 8.
        New("FarMountains", global, 0, 42, 20);
        New("Clouds", global, 0, 44, 8);
        GameObject title = New("Title", root, 0, 6), menu = New("Menu", title, 0, 6);
        GameObject play = MenuButton("PlayButton", menu), quit = MenuButton("QuitButton", menu);
        play.AddComponent<DestroyTitle>();
        Add<SelectButton>(menu, "button", play.GetComponent<UnityEngine.UI.Button>());
        Add<SelectButton>(title, "button", quit.GetComponent<UnityEngine.UI.Button>());

        // Frames are 24 wide and meet edge to edge. StartBox spans x -12 to 12, FightBox 12 to 36,
        // IceBox -36 to -12 and PlatformBox -60 to -36. The grounds below follow those edges.
        GameObject start = Frame("StartBox", root, 0, 3, 24, 10);
        Ground("StartGround", start, -12, 12, 0);
        New("StartHills", start, 0, 4, 10);
        New("StartBush", start, 3, 0, -3);
        Solid("Ledge", start, -2.5f, 1.35f, 3, .3f, "Platform", typeof(Stepper));
        // The ledge top is at 1.35 + .3 / 2 = 1.5, so a 2-tall player standing there has its
        // centre at 2.5, inside this 1 by 1 door. The target (192, 1) is a standing spot in
        // L2StartBox, which spans 188 to 212.
        Door("ToLevel2", start, -2.5f, 2.5f, "Level2", 192, 1, TriggerRefresh.OnSceneLoad);
        Add<AudioOneShot>(Solid("Chime", start, -7, 1, 1, 1), "sound", Clip("chime"), "volume", 1, "pan", true, "refresh", TriggerRefresh.OnScreenChange);
        // DialogueParser shows each line of the text as one box, so the Npc speaks three boxes.
        // The Sign starts by itself and has the shorter range.
        Talker("Npc", start, 4, 1, 2, false, "Hello there!\nThe ice is to the west.\nMind the enemy to the east.");
        Talker("Sign", start, 9, 1, 1.5f, true, "East: the fight.\nWest: the ice.");
        Add<SwordOverlay>(New("SwordPickup", start, 1, 1), "icon", Art(), "activateSound", Clip("sword get"), "iconPos", new Vector2(0, 50), "iconScale", 2);
        New("Banner", start, 0, 6, typeof(SpriteRenderer), typeof(FadeInOut));
        Add<RotateSprite>(New("Windmill", start, -5, 5), "speed", 90, "tickInterval", .5f, "tickSound", Clip("tick"));
        New("Flowers", start, 2, .3f, typeof(Animator), typeof(RandomAnimatorSpeed));
        Add<ChangeSortingLayer>(New("Tree", start, 6, 2, typeof(SpriteRenderer)), "sortingLayer", "Foreground", "sortingOrder", 2);
        Add<SetAnimBool>(New("Lamp", start, -9, 3, typeof(Animator)), "whichBool", "Lit", "trueOrFalse", true);
        // The bar starts inactive and is handed to AnimatorFunctions as its activateObject.
        GameObject gate = New("Gate", start, 10, 2, typeof(MeshRenderer)), gateBar = New("GateBar", gate, 10, 2);
        gateBar.SetActive(false);
        Add<AnimatorFunctions>(gate, "audioClip1", Clip("gate 1"), "audioClip2", Clip("gate 2"), "audioClip3", Clip("gate 3"),
            "audioClip4", Clip("gate 4"), "audioClipVariations", new[] { Clip("creak 1"), Clip("creak 2") }, "setToForeground", true,
            "activateObject", gateBar, "particles", New("GateDust", gate, 10, 1, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            "emitAmount", 4);
        GameObject mega = New("MegaDoor", start, -10, 1);
        // The teleporter's two targets are children on either side of it, at x -11 and -9.
        Add<MegaDoorTeleporter>(mega, "targets", new[] { New("MegaDoorLeft", mega, -11, 1).transform, New("MegaDoorRight", mega, -9, 1).transform });

        GameObject fight = Frame("FightBox", root, 24, 3, 24, 10);
        Ground("FightGround", fight, 12, 36, 0);
        // Centre .75 and height 1.5 put the box's bottom on the ground top at 0.
        Add<WoodenBox>(Solid("WoodenBox", fight, 20, .75f, 1.5f, 1.5f, "Ground", typeof(SpriteRenderer)), "mask", (LayerMask)Mask("Ground", "Swing"),
            "ignoreLayers", (LayerMask)Mask("Swing"), "health", 3, "states", new List<Sprite> { Art(), Art() });
        Enemy("Enemy", fight, 30);
        // The target is in the same scene, so Transition fades screens instead of loading. (-4,
        // 38) is a standing spot on SecretFloor, whose top is 37.
        Door("Door", fight, 35.5f, 1, "Level1", -4, 38, TriggerRefresh.OnScreenChange);

        GameObject ice = Frame("IceBox", root, -24, 3, 24, 10);
        Ground("IceGroundA", ice, -18, -12, 0);
        // Type 1 picks the Ice preset, whose slide clip Stepper plays. The ice runs from x -32 to
        // -18, between two normal grounds.
        Stepper slide = Ground("Ice", ice, -32, -18, 0, 1);
        slide.slippery = true;
        // The jump point sits at x -31, near the west end of the ice.
        slide.jumpPoint = New("JumpPoint", slide.gameObject, -31, 1, typeof(JumpTrigger)).transform;
        slide.bestJump = new Vector2(1.5f, 1.3f);
        Ground("IceGroundB", ice, -36, -32, 0);
        GameObject ball = Solid("RollableFatty", ice, -14, .5f, 1, 1);
        New("Art", ball, -14, .5f, typeof(SpriteRenderer));
        Add<RollableFatty>(ball, "mask", (LayerMask)Mask("Ground", "Player"));

        GameObject pit = Frame("PlatformBox", root, -48, 3, 24, 10);
        Ground("PlatformGroundA", pit, -44, -36, 0);
        Ground("PlatformGroundB", pit, -58, -48, 0);
        // The wall spans x -61 to -60 and y -30 to 10. PlatformGroundB stops at -58, leaving a
        // 2-unit gap.
        Solid("PlatformWall", pit, -60.5f, -10, 1, 40, "Ground"); // and a hole before it to fall out of the level
        // Centre -.25 and height .5 put the platform's top at 0, level with the grounds. It fills
        // the gap from -48 to -44 between them.
        GameObject mp = Solid("MovingPlatform", pit, -46, -.25f, 4, .5f, "Ground");
        mp.tag = "Moving";
        mp.AddComponent<Stepper>();
        // The lever is a child of the platform, so Lever's GetComponentInParent finds this
        // MovingPlatform.
        Add<Lever>(Solid("Lever", mp, -47.5f, 1, 1, 1), "isVisual", true, "refresh", TriggerRefresh.OnScreenChange);
        // topY equals the height the platform is placed at. bottomY lies 2 units lower.
        Add<MovingPlatform>(mp, "topY", -.25f, "bottomY", -2.25f, "leftGear", Gear("LeftGear", mp, -47.5f), "rightGear", Gear("RightGear", mp, -44.5f),
            "squeak", Clip("squeak"), "stop", Clip("stop"), "moving", Clip("moving"), "launching", Clip("launching"));
        GameObject fatty = Solid("Fatty", pit, -54, .5f, 3, 1, "Ground", typeof(SpriteRenderer));
        Add<Fatty>(fatty, "popSound", Clip("pop"));
        // Stepper calls stepActions from TriggerStep, so a step on the fatty runs its Shrink.
        fatty.AddComponent<Stepper>().stepActions += fatty.GetComponent<Fatty>().Shrink;

        // The secret room uses the global parallax (a box with no children); its floor and exit sit outside it.
        Frame("SecretBox", root, 0, 40, 18, 10);
        Ground("SecretFloor", root, -9, 9, 37);
        // The exit lands at (32, 1) in FightBox, just east of the enemy at x 30.
        Door("SecretExit", root, 7, 38, "Level1", 32, 1, TriggerRefresh.OnScreenChange);
    }

    static void Level2()
    {
        // The camera starts at (200, 3), the centre of L2StartBox.
        GameObject root = Root("Level2", 200, 3, "HudLevel2");
        GameObject start = Frame("L2StartBox", root, 200, 3, 24, 10);
        Ground("L2Ground", start, 188, 212, 0);
        New("L2Hills", start, 200, 5, 12);
        // The target (2, 1) is a standing spot in StartBox, east of the ledge.
        Door("ToLevel1", start, 188.5f, 1, "Level1", 2, 1, TriggerRefresh.OnSceneLoad);
        GameObject bird = Talker("Bird", start, 196, 2, 2.5f, false, "Tweet!\nLet me out of here!");
        // The Bird component goes on the same object that Talker built, next to its dialogue
        // parts.
        Add<Bird>(bird, "frames", new[] { Art(), Art() }, "animSpeed", .25f, "gateUnlock", Clip("gate unlock"));
        New("Insulin Sprite", New("Insulin Graphic", start, 198, 1.5f, typeof(BoneFollower)), 198, 1.5f, typeof(SpriteRenderer));
        // A player standing on L2Ground below the chain has its centre at y 1, which is 3.5 from
        // the chain at 4.5. That is more than the length of 3, so the chain catches only a player
        // higher up.
        Add<TestChain>(New("Chain", start, 205, 4.5f), "length", 3);

        GameObject lab = Frame("L2LabBox", root, 224, 3, 24, 10);
        Ground("L2LabGround", lab, 212, 236, 0);
        GameObject box = Solid("TestBox", lab, 218, 2, 1, 1, "Default", typeof(SpriteRenderer));
        // Add returns the TestBox it made, which then becomes CreateTether's pb field.
        Add<CreateTether>(box, "pb", Add<TestBox>(box, "mask", (LayerMask)Mask("Ground"), "maxSpeed", 5, "maxFall", 15));
        // The Charger's Animator gets a single parameter named Charge.
        Enemy("Charger", lab, 230).GetComponent<Animator>().parameters = new[] { new AnimatorControllerParameter { name = "Charge" } };
    }

    // The level root (named like its scene, with its mixer snapshot) and its camera with a canvas of items to lend.
    static GameObject Root(string scene, float x, float y, params string[] items)
    {
        GameObject root = New(scene, null, 0, 0);
        Add<SceneHandler>(root, "snapshotName", scene);
        // The camera sits at z -10. An orthographicSize of 5 gives a view 10 units tall, which is
        // the height of every Frame.
        GameObject cam = New(scene + "Camera", root, x, y, -10, typeof(Camera), typeof(CameraMovement), typeof(CameraSettings), typeof(BloomOptimized));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 5;
        // New already added BloomOptimized, so Add finds it through GetComponent and only sets its
        // fields.
        Add<BloomOptimized>(cam, "threshold", .5f, "intensity", .3f);
        GameObject canvas = New("Canvas", cam, x, y);
        // Each item name becomes an Image on the camera's canvas, placed at the camera's position.
        foreach (string item in items) New(item, canvas, x, y, typeof(Image));
        return root;
    }

    static GameObject Frame(string name, GameObject root, float x, float y, float w, float h)
    {
        GameObject g = New(name, root, x, y);
        // lastCamPos starts at the box's centre.
        Add<ScreenBox>(g, "center", new Vector2(x, y), "width", w, "height", h, "lastCamPos", new Vector3(x, y, 0));
        return g;
    }

    // A block of ground 4 deep whose top is at y.
    static Stepper Ground(string name, GameObject parent, float x0, float x1, float top, int type = 0)
    {
        // For StartGround (-12 to 12, top 0), the box is centred at (0, -2) and is 24 by 4, so it
        // spans y -4 to 0.
        return Add<Stepper>(Solid(name, parent, (x0 + x1) / 2, top - 2, x1 - x0, 4, "Ground"), "stepperType", type);
    }

    static Transition Door(string name, GameObject parent, float x, float y, string scene, float tx, float ty, TriggerRefresh refresh)
    {
        // The door is a 1 by 1 box on the Default layer. Trigger fires when the player's position
        // falls inside it.
        return Add<Transition>(Solid(name, parent, x, y, 1, 1), "targetScene", scene, "targetPosition", new Vector2(tx, ty),
            "fadeOut", .5f, "fadeIn", .5f, "refresh", refresh);
    }

    static GameObject Talker(string name, GameObject parent, float x, float y, float range, bool automatic, string lines)
    {
        GameObject g = New(name, parent, x, y, typeof(SpriteRenderer));
        Add<DialogueParser>(g, "dialogue", new TextAsset(lines));
        // The start sound is the clip named after the talker plus " talk".
        Add<DialogueTrigger>(g, "range", range, "automatic", automatic, "startSound", Clip(name + " talk"));
        return g;
    }

    static GameObject Enemy(string name, GameObject parent, float x)
    {
        // Centre .7 and height 1.4 put the enemy's bottom on the ground top at 0.
        GameObject g = Solid(name, parent, x, .7f, 1.2f, 1.4f, "Enemy", typeof(Animator));
        Add<EnemyBase>(g, "mask", (LayerMask)Mask("Ground", "Swing"), "ignoreLayers", (LayerMask)Mask("Swing"), "maxSpeed", 3, "health", 2,
            "attackHitSound", Clip("bite"));
        return g;
    }

    static Transform Gear(string name, GameObject platform, float x)
    {
        // The gears sit at y -.75, below the platform's bottom edge at -.5.
        GameObject g = New(name, platform, x, -.75f, typeof(SpriteRenderer));
        g.GetComponent<SpriteRenderer>().sprite = Art();
        New(name + "Particles", g, x, -.75f, typeof(ParticleSystem));
        return g.transform;
    }

    static GameObject MenuButton(string name, GameObject menu)
    {
        GameObject b = New(name, menu, 0, 6, typeof(UnityEngine.UI.Button), typeof(Animator), typeof(Text));
        Add<UIButton>(b, "startColor", Color.white);
        return b;
    }

    static StepperLibrary.StepperObject Preset(string name, AudioClip slide)
    {
        // Only a preset with a slide clip gets slide particles. The Normal preset passes null, so
        // its slidePrefab stays null.
        return new StepperLibrary.StepperObject
        {
            name = name, stepSounds = { Clip(name + " step 1"), Clip(name + " step 2") }, jumpSounds = { Clip(name + " jump") },
            landSounds = { Clip(name + " land") }, slideSound = slide, particlePrefab = stepParticles, slidePrefab = slide ? slideParticles : null
        };
    }

    static GameObject New(string name, GameObject parent, float x, float y, params Type[] components)
    {
        return New(name, parent, x, y, 0, components);
    }

    static GameObject New(string name, GameObject parent, float x, float y, float z, params Type[] components)
    {
        GameObject g = new GameObject(name, components);
        // The parent is set before the position is written, so the position is in world
        // coordinates. That is why children repeat their parent's numbers.
        if (parent) g.transform.SetParent(parent.transform);
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    public static GameObject Solid(string name, GameObject parent, float x, float y, float w, float h, string layer = "Default", params Type[] components)
    {
        GameObject g = New(name, parent, x, y, components);
        // The collider is w by h and centred on the object's position.
        g.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        g.layer = LayerMask.NameToLayer(layer);
        return g;
    }

    // Adds a component and sets its fields by name, as the inspector would (private serialized ones too).
    static T Add<T>(GameObject g, params object[] fields) where T : Component
    {
        // An existing component of that type is reused, so fields can be set on one that New
        // already added.
        T c = g.GetComponent<T>() ?? g.AddComponent<T>();
        // fields alternates names and values. Each pair sets one field.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo f = null;
            // GetField does not return private fields declared in base types, so the loop walks up
            // the type chain. A name that no type in the chain declares ends in an exception once
            // t becomes null.
            for (Type t = c.GetType(); f == null; t = t.BaseType)
                f = t.GetField((string)fields[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Convert.ToSingle lets int literals such as maxSpeed 5 fill float fields. Any other
            // value must already have the field's exact type.
            f.SetValue(c, f.FieldType == typeof(float) ? Convert.ToSingle(fields[i + 1]) : fields[i + 1]);
        }
        return c;
    }

    public static int Mask(params string[] layers)
    {
        int m = 0;
        // Each layer name sets the bit at its layer index.
        foreach (string l in layers) m |= 1 << LayerMask.NameToLayer(l);
        return m;
    }

    static AudioClip Clip(string name) { return new AudioClip(name, .5f); }

    static Sprite Art() { return new Sprite(new Vector2(1, 1)); }
}
