/*
 * Builds the placeholder prefabs once into static fields, then lays out the scenes that use them.
 * Stage gives every scene its camera with the Main component, an optional light, the ground, the
 * boundaries, the A* grid and the event system. Build and Story then add kittens, rocks, the
 * player and enemies on top. The scene builders read the static prefabs, so CreatePrefabs has to
 * run before any of them. Each enemy kind starts from Enemy's shared Unit setup and grows its own
 * skeleton through Bone, Limb, Weapon and Hip, which create missing transforms along
 * slash-separated paths.
 */
using Make = Build;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// The level scenes, the Story scene and the level-side prefabs, as blank placeholders (boxes, no art).
public static class Levels
{
    /// <summary>
    /// Filled by CreatePrefabs and read later by Player, which hands them to the PlayerController,
    /// and by Stage, which gives ZombiePrefab to Main.
    /// </summary>
    static GameObject TimerBomb, RemoteBomb, StickerBomb, Hammer, HammerInHand, UnplacedHammer, Swing, SwingInHand, UnplacedSwing,
        LineTurret, LineTurretInHand, UnplacedLineTurret, BlastTurret, BlastTurretInHand, UnplacedBlastTurret, Spike, SpikeInHand,
        UnplacedSpike, Slime, SlimeInHand, UnplacedSlime, Wall, WallInHand, ZombiePrefab;
    static Material Unplaceable;

    // Call inside Engine.Build, after UiPrefabs.Create.
    public static void CreatePrefabs()
    {
        // TimerBomb marks that the whole set exists, so a second call returns without making
        // duplicate prefabs.
        if (TimerBomb != null) return;
        var blast = Prefab(Blast("Detonation"));
        TimerBomb = Prefab(Bomb("TimerBomb", null));
        TimerBomb.AddComponent<Timerbomb>().Detonation = blast;
        Make.Audio(TimerBomb, "Ticking", 1);
        RemoteBomb = Prefab(Bomb("RemoteBomb", "RemoteBomb"));
        var remote = RemoteBomb.AddComponent<Remotebomb>();
        remote.Detonation = blast;
        // The mask names the same layer that the RemoteBomb prefab was put on through Bomb's layer
        // argument.
        remote.RemoteBombLayerMask = LayerMask.GetMask("RemoteBomb");
        StickerBomb = Prefab(Bomb("StickerBomb", "JumpOverTrap"));
        StickerBomb.AddComponent<Stickerbomb>().StickerDetonation = blast;

        Hammer = Prefab(HammerTrap("Hammer", false));
        Swing = Prefab(HammerTrap("SwingingHammer", true));
        HammerInHand = Prefab(InHand("HammerInHand", 0.3f, 0.6f, 0.3f));
        SwingInHand = Prefab(InHand("SwingingHammerInHand", 0.3f, 0.6f, 0.3f));
        UnplacedHammer = Prefab(Make.Obj("UnplacedHammer"));
        UnplacedSwing = Prefab(Make.Obj("UnplacedSwingingHammer"));

        LineTurret = Prefab(MakeLineTurret());
        LineTurretInHand = Prefab(InHand("LineTurretInHand", 0.4f, 0.4f, 0.4f));
        UnplacedLineTurret = Prefab(Make.Obj("UnplacedLineTurret"));

        BlastTurret = Prefab(MakeBlastTurret());
        BlastTurretInHand = Prefab(InHand("BlastTurretInHand", 0.4f, 0.4f, 0.4f));
        UnplacedBlastTurret = Prefab(Make.Obj("UnplacedBlastTurret"));
        // Only the unplaced blast turret gets a material and spawn points; its bullet spawn point
        // sits at z 0.6, while the placed turret's is at 0.8.
        Material(UnplacedBlastTurret, new Color(0, 1, 0, 0.5f));
        Make.Obj("BulletSpawnPoint", UnplacedBlastTurret, 0, 0.5f, 0.6f);
        Make.Obj("ShellSpawnPoint", UnplacedBlastTurret, 0.5f, 0.5f, 0); // as on the placed turret: off the player's collider, where the facing ray starts
        // Red at half alpha, against the unplaced turret's green at half alpha; Player hands it to
        // the controller as the blast turret's unplaceable material.
        Unplaceable = new Material(Shader.Find("Standard")) { color = new Color(1, 0, 0, 0.5f) };

        Spike = Prefab(Make.Obj("SpikeTrap", null, 0, 0, 0, "ObjectInGround", "JumpOverTrap"));
        // The root trigger is 0.8 by 0.2 by 0.8 at ground level, while the Needles child reaches
        // higher: a height of 0.6 centred at 0.3 spans 0 to 0.6.
        Make.Box(Spike, 0.8f, 0.2f, 0.8f, true);
        Spike.AddComponent<SpikeTrap>();
        Make.Anim(Spike, 0.5f, false, "Anim_TrapNeedle_Play");
        var needles = Make.Obj("Needles", Spike);
        Make.Box(needles, 0.8f, 0.6f, 0.8f, true, 0.3f);
        needles.AddComponent<SpikeTrapHit>();
        SpikeInHand = Prefab(InHand("SpikeTrapInHand", 0.5f, 0.1f, 0.5f));
        UnplacedSpike = Prefab(Make.Obj("UnplacedSpikeTrap"));

        // The slime and its unplaced copy both sit 0.01 above the origin, and the Slime layer
        // matches the SlowTrapMask that Player gives the controller.
        Slime = Prefab(Make.Obj("Slime", null, 0, 0.01f, 0, "ObjectInGround", "Slime"));
        Make.Box(Slime, 1, 0.2f, 1, true);
        Make.Audio(Slime, "Slime", 1);
        Slime.AddComponent<SlowTrap>();
        SlimeInHand = Prefab(InHand("SlimeInHand", 0.5f, 0.1f, 0.5f));
        UnplacedSlime = Prefab(Make.Obj("UnplacedSlime", null, 0, 0.01f, 0));

        // Raised by 0.5 with a box 1 high, the wall's bottom sits at y 0; its Unwalkable layer is
        // the one the A* grid's unwalkableMask selects.
        Wall = Prefab(Make.Obj("Wall", null, 0, 0.5f, 0, null, "Unwalkable"));
        Make.Box(Wall, 1, 1, 0.3f);
        Material(Wall, Color.gray);
        WallInHand = Prefab(InHand("WallInHand", 0.5f, 0.5f, 0.15f));

        ZombiePrefab = Prefab(Zombie("Zombie", 0, 0, null));
    }

    static GameObject Prefab(GameObject go) => UiPrefabs.Prefab(go);

    static void Material(GameObject go, Color color)
    {
        go.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = color };
    }

    // A blast: a short-lived trigger that wakes up and hits the enemy bodies inside it.
    static GameObject Blast(string name)
    {
        var go = Make.Obj(name, null, 0, 0, 0, "ColliderEnabler");
        Make.Box(go, 2.5f, 2, 2.5f, true);
        go.AddComponent<SpikeTrapHit>();
        go.AddComponent<ParticleSystem>();
        go.AddComponent<Lifetime>().Seconds = 0.5f;
        return go;
    }

    static GameObject Bomb(string name, string layer)
    {
        var go = Make.Obj(name, null, 0, 0, 0, "ObjectInHand", layer);
        Make.Box(go, 0.4f, 0.3f, 0.4f, true);
        return go;
    }

    static GameObject InHand(string name, float sx, float sy, float sz)
    {
        var go = Make.Obj(name, null, 0, 0, 0, "ObjectInHand");
        Make.Box(go, sx, sy, sz, true);
        return go;
    }

    // The swinging maul hangs from the top of its frame: at the bottom of its swing the head, wide across the swing,
    // passes just above the ground. The children left on the ground stand there in either kind.
    static GameObject HammerTrap(string name, bool swinging)
    {
        // The swinging kind's root is lifted to 1.5, and the ground children subtract the pivot:
        // the unwalkable box sits at local 0.25 - 1.5 = -1.25, which is world 0.25 in both kinds.
        float pivot = swinging ? 1.5f : 0;
        var go = Make.Obj(name, null, 0, pivot, 0);
        var reach = Make.Obj("Reach", go, 0, 0, 0, "ColliderEnabler", "Ignore Raycast");
        Make.Audio(go, "Smash", 0.5f);
        if (swinging)
        {
            Make.Box(go, 1.6f, 0.8f, 0.5f, false, 1);
            // The head box is centred 1 above the pivot, and the 3 by 3 by 3 reach trigger is
            // centred on the pivot itself.
            Make.Box(reach, 3, 3, 3, true);
            go.AddComponent<SwingingHammerTrap>();
        }
        else
        {
            // The fixed hammer's box is centred 0.6 up, spanning 0.4 to 0.8 in height and 1.2
            // along z; its reach covers 2.4 by 2.4 from the ground up to 1.
            Make.Box(go, 0.4f, 0.4f, 1.2f, false, 0.6f);
            Make.Box(reach, 2.4f, 1, 2.4f, true, 0.5f);
            // global:: is needed because inside Levels the name HammerTrap refers to this method,
            // not to the component type.
            go.AddComponent<global::HammerTrap>();
        }
        // The unwalkable box gives the A* grid a 0.6 by 0.6 footprint; the pole, 1.5 high and
        // centred at 0.75, stands from the ground in both kinds.
        Make.Box(Make.Obj("unwalkablebox", go, 0, 0.25f - pivot, 0, null, "Unwalkable"), 0.6f, 0.5f, 0.6f);
        Make.Box(Make.Obj("MetalPole", go, 0, 0.75f - pivot, 0), 0.1f, 1.5f, 0.1f);
        return go;
    }

    static GameObject MakeLineTurret()
    {
        // The root stands 0.9 up, and the base goes back down by 0.9: its box, 0.8 high and
        // centred at 0.4, spans 0 to 0.8 above the ground.
        var go = Make.Obj("LineTurret", null, 0, 0.9f, 0);
        Make.Box(Make.Obj("Base", go, 0, -0.9f, 0, null, "Unwalkable"), 0.7f, 0.8f, 0.7f, false, 0.4f);
        var head = Make.Obj("MovingTurretHead", go);
        var bolt = Make.Obj("LightningBolt", head, 0, 0, 0.4f).AddComponent<LightningBolt>();
        // The bolt starts inactive; LightningAttack gets the bolt, the hit effect and the head
        // through the fields set below.
        bolt.gameObject.SetActive(false);
        var hit = Make.Obj("LightningHit", go);
        hit.AddComponent<ParticleSystem>();
        var zap = go.AddComponent<LightningAttack>();
        zap.strikeableMask = LayerMask.GetMask("Default");
        zap.lightningBolt = bolt;
        zap.lightningHit = hit;
        zap.MovingTurretHead = head;
        Make.Audio(go, "Zap", 0.5f);
        return go;
    }

    static GameObject MakeBlastTurret()
    {
        var go = Make.Obj("BlastTurret", null, 0, 0, 0, null, "Unwalkable");
        Make.Box(go, 0.8f, 0.8f, 0.8f, false, 0.4f);
        Make.Obj("BulletSpawnPoint", go, 0, 0.5f, 0.8f);
        Make.Obj("ShellSpawnPoint", go, 0.5f, 0.5f, 0);
        // global:: picks the component type over this class's BlastTurret field.
        var turret = go.AddComponent<global::BlastTurret>();
        var bullet = Prefab(Make.Obj("Bullet"));
        Make.Box(bullet, 0.1f, 0.1f, 0.2f, true);
        bullet.AddComponent<Bullet>().Detonation = Prefab(Blast("BulletDetonation"));
        turret.BulletPrefab = bullet;
        turret.ShellPrefab = Prefab(Make.Obj("Shell"));
        Make.Audio(go, "Shot", 0.5f);
        return go;
    }

    // The stage every level shares: camera, light, ground, boundaries, the A* grid and the event system.
    static void Stage(float width, float depth, bool light)
    {
        var cam = Make.Obj("Main Camera", null, 0, 12, -7, "MainCamera");
        // Pitched 60 degrees down from 12 up and 7 back, the view axis meets y 0 at about -7 + 12
        // / tan 60 = -0.07, near the middle of the ground.
        cam.transform.rotation = Quaternion.Euler(60, 0, 0);
        cam.AddComponent<Camera>();
        var music = Make.Audio(cam, "Music", 120);
        music.playOnAwake = music.loop = true;
        cam.AddComponent<RecordGifMaterial>();
        // Main receives the UI prefabs from UiPrefabs and the zombie prefab made in CreatePrefabs,
        // so both must exist before a stage is built.
        var main = cam.AddComponent<Main>();
        main.MainMenuPrefab = UiPrefabs.MainMenu;
        main.PlacementDialogPrefab = UiPrefabs.PlacementDialog;
        main.Canvas2DPrefab = UiPrefabs.Canvas2D;
        main.UIOnTopOfUnitsPrefab = UiPrefabs.UIOnTopOfUnits;
        main.BlockedTextPrefab = UiPrefabs.BlockedText;
        main.AnimatedArrowPrefab = UiPrefabs.AnimatedArrow;
        main.BronzePrefab = UiPrefabs.Bronze;
        main.SilverPrefab = UiPrefabs.Silver;
        main.GoldPrefab = UiPrefabs.Gold;
        main.SpawnedEnemyPrefab = ZombiePrefab;
        if (light) Make.Obj("Directional light", null, 0, 10, 0).AddComponent<Light>().intensity = 1f;
        Make.Obj("EventSystem").AddComponent<EventSystem>();

        // The ground is 0.1 thick and centred at -0.05, so its top face is at y 0.
        Make.Box(Make.Obj("Ground", null, 0, 0, 0, null, "Ground"), width, 0.1f, depth, false, -0.05f);
        // The boundaries are 1 thick and centred half a unit outside the ground's edge: a width of
        // 20 gives x = 10.5, a wall spanning 10 to 11.
        float x = width / 2 + 0.5f, z = depth / 2 + 0.5f;
        Make.Box(Make.Obj("WestBoundary", null, -x, 0, 0), 1, 1, depth);
        Make.Box(Make.Obj("EastBoundary", null, x, 0, 0), 1, 1, depth);
        Make.Box(Make.Obj("SouthBoundary", null, 0, 0, -z), width, 1, 1);
        Make.Box(Make.Obj("NorthBoundary", null, 0, 0, z), width, 1, 1);
        Make.Box(Make.Obj("BottomLeftBoundary", null, -x, 0, -z), 1, 1, 1);

        var astar = Make.Obj("A*", null, 0, 0, 0, "A*");
        var grid = astar.AddComponent<Grid>();
        grid.gridWorldSize = new Vector2(width, depth);
        // A node radius of 0.15 gives the 0.3 cells that the player's start position is chosen
        // against.
        grid.nodeRadius = 0.15f;
        grid.unwalkableMask = LayerMask.GetMask("Unwalkable");
        astar.AddComponent<Pathfinding>();
        astar.AddComponent<PathRequestManager>();
    }

    static void Rock(float x, float z, float sx, float sz)
    {
        // A rock is 1 high and raised 0.5, so it rests on the ground, and it is Unwalkable for the
        // A* grid.
        Make.Box(Make.Obj("Rock", null, x, 0.5f, z, null, "Unwalkable"), sx, 1, sz);
    }

    // Levels 1..10 as the demo plays them; above 10 (tests only) graveyards and Champions.
    public static void Build(int level)
    {
        // Graveyard levels get no light and spawn no enemies here; they get only kittens, rocks
        // and the player.
        bool graveyard = level == 14 || level == 16 || level == 21 || level == 24;
        // Width is 20 below level 10, 30 at level 10 and 32 above; depth is 12 up to level 10 and
        // 18 beyond.
        float w = level < 10 ? 20 : level == 10 ? 30 : 32, d = level <= 10 ? 12 : 18;
        Stage(w, d, !graveyard);
        float right = w / 2;
        // The red border stands 4 units in from the east edge: a width of 20 gives x = 6.
        Make.Box(Make.Obj("RedBorder", null, right - 4, 0.5f, 0, "PlayerWall", "Unwalkable"), 0.2f, 1, d);

        // Kittens sit in houses on the left (mid-ground in graveyards), their doors facing the right.
        var kittens = new List<Transform>();
        int kittenCount = level <= 10 ? 1 : level == 16 ? 0 : 3; // on 16 the player is the one to protect
        for (int i = 0; i < kittenCount; i++)
        {
            // Outside graveyards each house stands 2 in from the west edge, x = -8 for a width of
            // 20, with houses 4 apart in z; graveyards use x = -3 and z = -6, -1 and 4.
            float kx = graveyard ? -3 : 2 - right, kz = graveyard ? -6 + i * 5 : -2 + i * 4;
            kittens.Add(Kitten("Kitten" + (i + 1), kx, kz).transform);
            // Two rocks run along z + 1.5 and z - 1.5, and one closes the west side at x - 1.5,
            // leaving the east side open.
            Rock(kx + 0.25f, kz + 1.5f, 3.5f, 0.4f);
            Rock(kx + 0.25f, kz - 1.5f, 3.5f, 0.4f);
            Rock(kx - 1.5f, kz, 0.4f, 3.4f);
        }
        // One rock is added per level beyond the first, at most five, on alternating sides: i = 1
        // gives (-3.8, -4.5) and i = 2 gives (-1.6, 2.5).
        for (int i = 1; i < level && i < 6; i++) Rock(i * 2.2f - 6, (i % 2 == 0 ? 2.5f : -4.5f), 1, 1);
        Player(graveyard ? 4.05f : 0.05f, 0.15f); // inside one 0.3 A* cell: a start on a cell border puts a click on the player's own spot in the next cell

        if (graveyard) return;
        // Levels up to 10 have as many enemies as their number; later ones have six.
        int enemies = level <= 10 ? level : 6;
        for (int i = 0; i < enemies; i++)
        {
            // Enemies alternate between two columns 1.4 apart and step down 1.7 in z, wrapping
            // within d - 3: at width 20 and depth 12, i = 0, 1 and 2 stand at (8.8, 4.5), (7.4,
            // 2.8) and (8.8, 1.1).
            float ex = right - 1.2f - (i % 2) * 1.4f, ez = d / 2 - 1.5f - (i * 1.7f) % (d - 3);
            // From level 3 on, every third enemy (i = 2, 5, 8) waits 5 seconds before starting.
            float delay = level > 2 && i % 3 == 2 ? 5 : 0;
            // Targets cycle through the kittens; level 16, the only level without kittens, is a
            // graveyard and has already returned, so the count is never zero here.
            Transform target = kittens[i % kittens.Count];
            // Above level 11, every odd-indexed enemy is a Champion instead of a Goblin.
            if (level > 11 && i % 2 == 1) Champion("Champion" + (i + 1), ex, ez, target, delay);
            else Goblin("Goblin" + (i + 1), ex, ez, target, delay);
        }
        if (level == 23)
        {
            var fountain = Make.Obj("Fountain", null, 0, 0.5f, d / 2 - 2);
            Make.Box(fountain, 2, 1, 2, true);
            // On level 23, a 2 by 2 trigger near the north edge carries EnemyInTarget and is given
            // the success text prefab.
            fountain.AddComponent<EnemyInTarget>().SuccessTextOnTop = UiPrefabs.SuccessText;
        }
    }

    public static void Story()
    {
        // A 20 by 12 stage with one kitten at (4, -3) and eight goblins in two columns from z -4.5
        // upward, all aimed at that kitten with no delay.
        Stage(20, 12, true);
        var kitten = Kitten("Kitten", 4, -3);
        Make.Obj("RunToSpot", null, 0, 0, -3);
        Make.Obj("JumpCoin", null, -2, 0, -1);
        Make.Obj("JumpTarget", null, -4, 1, 1);
        for (int i = 0; i < 8; i++) Goblin("Goblin" + (i + 1), 8.5f - (i % 2) * 1.4f, -4.5f + i * 1.2f, kitten.transform, 0);
        var story = Make.Obj("Storyscene");
        Make.Ui("Backdrop", story);
        Make.Ui("Frame", story);
        Make.Ui("Caption", story);
        Make.Image("Banner", story).gameObject.SetActive(false);
        story.AddComponent<Storyscene>();
    }

    static GameObject Player(float x, float z)
    {
        var p = Make.Obj("Player", null, x, 0, z, "Player");
        Make.Box(p, 0.6f, 1.8f, 0.6f, false, 0.9f);
        // Two calls add looping Walk and Idle clips and a one-shot Plant clip to the same
        // Animation component.
        Make.Anim(p, 1, true, "Walk", "Idle");
        Make.Anim(p, 0.5f, false, "Plant");
        Make.Obj("WeaponSlot", p, 0, 1, 0);
        var unit = p.AddComponent<Unit>();
        unit.MoveAnimationName = "Walk";
        unit.IdleAnimationName = "Idle";
        unit.AffectedBySlowName = "";
        p.AddComponent<DropObject>();
        var pc = p.AddComponent<PlayerController>();
        pc.WalkAnimSpeed = 1;
        pc.PlacedObjects = "";
        pc.SlowTrapMask = LayerMask.GetMask("Slime");
        pc.TimerBombPrefab = TimerBomb;
        pc.MagneticBombPrefab = RemoteBomb;
        pc.StickerBombPrefab = StickerBomb;
        pc.HammerinHandPrefab = HammerInHand;
        pc.HammerPrefab = Hammer;
        pc.UnplacedHammerPrefab = UnplacedHammer;
        pc.LineTurretinHandPrefab = LineTurretInHand;
        pc.LineTurretPrefab = LineTurret;
        pc.UnplacedLineTurretPrefab = UnplacedLineTurret;
        pc.BlastTurretinHandPrefab = BlastTurretInHand;
        pc.BlastTurretPrefab = BlastTurret;
        pc.UnplacedBlastTurretPrefab = UnplacedBlastTurret;
        pc.UnplaceableBlastTurretMaterial = Unplaceable;
        pc.SwingingHammerinHandPrefab = SwingInHand;
        pc.SwingingHammerPrefab = Swing;
        pc.UnplacedSwingingHammerPrefab = UnplacedSwing;
        pc.SpikeTrapPrefab = Spike;
        pc.SpikeTrapUnplacedPrefab = UnplacedSpike;
        pc.SpikeTrapinHandPrefab = SpikeInHand;
        pc.SlimePrefab = Slime;
        pc.SlimeUnplacedPrefab = UnplacedSlime;
        pc.SlimeinHandPrefab = SlimeInHand;
        pc.WallPrefab = Wall;
        pc.WallinHandPrefab = WallInHand;
        return p;
    }

    /// <summary>
    /// Each path ends at a bone that gets a limb; Bone creates the intermediate bones once and
    /// reuses them, so paths with a shared prefix share those transforms.
    /// </summary>
    static readonly string[] KittenBones = { "kittenRoot/Hips", "kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/Neck/Head",
        "kittenRoot/Hips/RightUpLeg", "kittenRoot/Hips/RightUpLeg/RightLeg/RightFoot/RightToeBase/RightFootIndex1",
        "kittenRoot/Hips/LeftUpLeg", "kittenRoot/Hips/LeftUpLeg/LeftLeg/LeftFoot/LeftToeBase/LeftFootIndex1",
        "kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/LeftShoulder",
        "kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/LeftShoulder/LeftArm/LeftForeArm/LeftHand/LeftFingerBase",
        "kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/RightShoulder",
        "kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/RightShoulder/RightArm/RightForeArm/RightHand/RightFingerBase" };

    static GameObject Kitten(string name, float x, float z)
    {
        var k = Make.Obj(name, null, x, 0, z, "Protected");
        foreach (var path in KittenBones) Limb(k, path, 0.15f);
        Make.Anim(k, 2, false, "Idle", "Ithcing", "Meow", "IdleSit");
        Make.Anim(k, 1, true, "Run", "Jump");
        Make.Audio(k, "Meows", 12);
        k.AddComponent<KittenController>();
        return k;
    }

    // Finds or makes the bone at a path below the root.
    static Transform Bone(GameObject root, string path)
    {
        Transform t = root.transform;
        // Each segment is looked up among the current transform's children and created at its
        // local origin when absent: after a/b is built, a later a/c reuses a and adds only c.
        foreach (var part in path.Split('/'))
            t = t.Find(part) ?? Make.Obj(part, t.gameObject).transform;
        return t;
    }

    // A ragdoll part: kinematic body, collider off until the unit is hit.
    static Transform Limb(GameObject root, string path, float size)
    {
        var t = Bone(root, path);
        t.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Make.Box(t.gameObject, size, size, size).enabled = false;
        return t;
    }

    static void Weapon(GameObject root, string path, int colliders = 1)
    {
        var t = Bone(root, path);
        // Each call adds the given number of disabled 0.1 by 0.1 by 0.6 trigger boxes; goblins
        // take three per hand.
        for (int i = 0; i < colliders; i++) Make.Box(t.gameObject, 0.1f, 0.1f, 0.6f, true).enabled = false;
    }

    // The hip: the trigger that feels traps and other units, reaching down to the ground.
    static void Hip(GameObject root, string path, float height)
    {
        var t = Bone(root, path);
        // The box is twice the height and centred on the lifted bone, so it reaches from the
        // root's level upward: a height of 0.8 spans 0 to 1.6.
        t.localPosition = new Vector3(0, height, 0);
        Make.Box(t.gameObject, 0.6f, height * 2, 0.6f, true);
        t.gameObject.AddComponent<UnitColliding>();
    }

    static GameObject Enemy(string name, float x, float z, Transform target, float delay, string move, string idle, int sounds)
    {
        var e = Make.Obj(name, null, x, 0, z, "Enemy");
        // A yaw of -90 turns the enemy's forward axis to -x, toward the kittens' side.
        e.transform.rotation = Quaternion.Euler(0, -90, 0);
        for (int i = 0; i < sounds; i++) Make.Audio(e, name + "Sound" + i, 0.5f);
        var unit = e.AddComponent<Unit>();
        unit.target = target;
        unit.StartDelay = delay;
        unit.MoveAnimationName = move;
        unit.IdleAnimationName = idle;
        unit.AffectedBySlowName = "";
        unit.TextOnTop = UiPrefabs.WaitText;
        return e;
    }

    static GameObject Goblin(string name, float x, float z, Transform target, float delay)
    {
        var g = Enemy(name, x, z, target, delay, "run", "idle", 4);
        Make.Anim(g, 0.6f, true, "run", "walk", "idle");
        Make.Anim(g, 0.8f, false, "attack1", "attack2");
        Hip(g, "Goblin_armature/Hips_ctrl", 0.8f);
        Limb(g, "Goblin_armature/Hips_ctrl/spine_1/Upper_leg.L/Bottom_leg.L/Foot.L/Toe.L", 0.4f);
        Limb(g, "Goblin_armature/Hips_ctrl/spine_1/Upper_leg.R/Bottom_leg.R/Foot.R/Toe.R", 0.4f);
        Weapon(g, "Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.L/Upper_arm.L/Bottom_arm.L/Hand.L/Weapon_bone.L/WeaponCollider", 3);
        Weapon(g, "Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.R/Upper_arm.R/Bottom_arm.R/Hand.R/Weapon_bone.R/WeaponCollider", 3);
        foreach (var part in new[] { "Neck/Head", "Clavicle.L/Upper_arm.L", "Clavicle.L/Upper_arm.L/Bottom_arm.L", "Clavicle.R/Upper_arm.R",
            "Clavicle.R/Upper_arm.R/Bottom_arm.R" })
            Limb(g, "Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/" + part, 0.15f);
        return g;
    }

    static GameObject Champion(string name, float x, float z, Transform target, float delay)
    {
        var c = Enemy(name, x, z, target, delay, "run", "idle", 4);
        c.GetComponent<Unit>().speed = 5;
        Make.Anim(c, 0.6f, true, "run", "walk", "idle");
        Make.Anim(c, 0.8f, false, "attack(1)", "attack(2)", "attack(4)");
        Hip(c, "CATRigHub001", 1.05f);
        const string chest = "CATRigHub001/CATRigSpine1/CATRigSpine2/CATRigHub002/";
        Limb(c, chest + "CATRigSpine/CATRigHub003", 0.5f);
        Weapon(c, chest + "CATRigRArmCollarbone/CATRigRArm1/CATRigRArm21/CATRigRArm22/CATRigRArmPalm/Low_weapons");
        // The feet are moved to 1 below the hub and 0.15 to each side.
        Limb(c, "CATRigHub001/CATRigLLeg1/CATRigLLeg2/CATRigLLegAnkle/CATRigLLegDigit11", 0.2f).localPosition = new Vector3(-0.15f, -1, 0);
        Limb(c, "CATRigHub001/CATRigRLeg1/CATRigRLeg2/CATRigRLegAnkle/CATRigRLegDigit11", 0.2f).localPosition = new Vector3(0.15f, -1, 0);
        return c;
    }

    static GameObject Zombie(string name, float x, float z, Transform target)
    {
        var zb = Enemy(name, x, z, target, 0, "walk", "idle", 7);
        Make.Anim(zb, 1, true, "walk", "idle");
        Make.Anim(zb, 1, false, "attack");
        Hip(zb, "Bip01/Bip01 Pelvis", 0.9f);
        // The pelvis, which already has Hip's trigger, also gets a kinematic Rigidbody; goblin and
        // champion hips do not get one.
        zb.transform.Find("Bip01/Bip01 Pelvis").gameObject.AddComponent<Rigidbody>().isKinematic = true;
        const string spine = "Bip01/Bip01 Pelvis/Bip01 Spine/";
        Limb(zb, spine + "Bip01 Spine1/Bip01 Neck/Bip01 Head", 0.4f);
        Limb(zb, spine + "Bip01 L Thigh/Bip01 L Calf/Bip01 L Foot/Bip01 L Toe0/LFootCollider", 0.2f);
        Limb(zb, spine + "Bip01 R Thigh/Bip01 R Calf/Bip01 R Foot/Bip01 R Toe0/RFootCollider", 0.2f);
        Weapon(zb, spine + "Bip01 Spine1/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
        Weapon(zb, spine + "Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
        return zb;
    }
}

// Stands in for an effect asset's own end: removes its object after a while.
public class Lifetime : MonoBehaviour
{
    public float Seconds = 1;

    void Start()
    {
        Destroy(gameObject, Seconds);
    }
}
