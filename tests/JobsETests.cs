/*
 * Gameplay is tested in two ways here. In process, a test loads a level with InProcess.Load,
 * places objects through the scene's PlayerController, starts the wave with InProcess.Attack and
 * steps frames of 1/60 s. Out of process, a HostRun.Run command script runs and its output is
 * split at each "--- show". Walk is the shared setup: it loads level 13 with one moving enemy and
 * one trap and calls a callback every frame, and ChampionOver and the trap and turret tests read
 * their results through it. The static blastY is shared with NoteBlast, and each test resets it to
 * -1, so a negative value means no detonation seen yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 17-20: Champions' jumps, traps and weapons, win and loss, graveyard levels.
public class JobsETests
{
    /// <summary>
    /// Looked up anew on each access, so it always refers to the Player of whichever level was
    /// loaded last.
    /// </summary>
    static PlayerController Player => GameObject.Find("Player").GetComponent<PlayerController>();

    // Closes every kitten's house with three walls across its door, as a player could.
    static void WallUpKittens()
    {
        // Each Protected object gets three walls rotated 90°, placed 2.1 along +x and 0.5 up, at z
        // offsets -0.95, 0 and 0.95 as i runs from -1 to 1.
        foreach (var kitten in GameObject.FindGameObjectsWithTag("Protected"))
            for (int i = -1; i <= 1; i++)
                Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, 90, 0), kitten.transform.position + new Vector3(2.1f, 0.5f, i * 0.95f));
    }

    // Runs the seconds, noting where each new enemy appeared, what it aimed at and in which frame.
    static Dictionary<string, (Vector3, Transform, int)> Spawns(float seconds)
    {
        // Keyed by object name, so an enemy is recorded only in the first frame its name appears;
        // later frames never overwrite it, and two enemies sharing a name would count once.
        var seen = new Dictionary<string, (Vector3, Transform, int)>();
        // Runs seconds*60 frames; for example, 6.1 s gives 366 frames with f from 0 to 365.
        for (int f = 0; f < seconds * 60; f++)
        {
            // The frame is stepped before the scan, so the index stored for an enemy is the loop
            // count at the end of the frame that produced it.
            InProcess.Frames(1 / 60f);
            foreach (var z in GameObject.FindGameObjectsWithTag("Enemy"))
                if (!seen.ContainsKey(z.name)) seen[z.name] = (z.transform.position, z.GetComponent<Unit>().target, f);
        }
        return seen;
    }

    [Fact]
    public void Job20_GraveyardSpawnsZombiesOnTheEdgeAimedAtTheClosestKitten()
    {
        InProcess.Load(14);
        // The walls go in before Attack, so they already stand when the first zombies appear.
        WallUpKittens();
        InProcess.Attack();
        InProcess.Frames(1 / 60f);
        // After one frame the border is drawn as four segments given as vertex pairs: the z=9 and
        // z=-9 edges, then the x=-16 and x=16 edges, all at height 0.3.
        Assert.Equal(new[] { (-16, 9), (16, 9), (-16, -9), (16, -9), (-16, 9), (-16, -9), (16, 9), (16, -9) }.Select(c => new Vector3(c.Item1, 0.3f, c.Item2)), GL.LineVertices);
        var grid = GameObject.Find("A*").GetComponent<Grid>();
        var kittens = GameObject.FindGameObjectsWithTag("Protected").Select(k => k.transform).ToArray();
        var spawns = Spawns(6.1f);
        Assert.Equal(12, spawns.Count);
        // The first-seen frames must take more than three distinct values, so the twelve zombies
        // are not all released in one frame.
        Assert.True(spawns.Values.Select(s => s.Item3).Distinct().Count() > 3);
        foreach (var (at, target, _) in spawns.Values)
        {
            Node n = grid.NodeFromWorldPoint(at);
            // A spawn counts as on the edge when its node is walkable and at least one of its four
            // neighbours lies outside the grid, where NodeAt returns null.
            Assert.True(n.walkable && new[] { (-1, 0), (1, 0), (0, -1), (0, 1) }.Any(d => grid.NodeAt(n.gridX + d.Item1, n.gridY + d.Item2) == null), "off the edge: " + at);
            // OrderBy is stable, so if two kittens are equally close, the one listed first by
            // FindGameObjectsWithTag is the expected target.
            Assert.Equal(kittens.OrderBy(k => Vector3.Distance(at, k.position)).First(), target);
        }
    }

    [Fact]
    public void GraveyardsSpawn30And70ZombiesAimAtThePlayerOn16AndOthersDrawNoBorderAndAWon24LoadsLevel25()
    {
        InProcess.Load(16);
        // Level 16 starts with 60 s on the clock, and every zombie seen in its first 3 s aims at
        // the Player.
        Assert.Equal(60, Main.TimeLeft);
        InProcess.Attack();
        var spawns = Spawns(3);
        Assert.NotEmpty(spawns);
        Assert.All(spawns.Values, s => Assert.Equal("Player", s.Item2.name));
        // EnemiesLeft is read straight after Attack, so it holds the whole wave count: 30 for
        // level 21 and 70 for level 24. The loop leaves level 24 loaded for the run below.
        foreach (var (level, zombies) in new[] { (21, 30), (24, 70) })
        {
            InProcess.Load(level);
            WallUpKittens();
            InProcess.Attack();
            Assert.Equal(zombies, Main.EnemiesLeft);
        }
        // Level 24's zombies all stop blocked at the walls, so it is won and level 25 follows; none errs as it spawns.
        var errors = new System.IO.StringWriter();
        // Console.Error is swapped for a StringWriter for the 40 s of frames and restored before
        // asserting, so any error text written meanwhile is captured and must be empty.
        var error = Console.Error;
        Console.SetError(errors);
        InProcess.Frames(40);
        Console.SetError(error);
        Assert.Equal(("Level25", ""), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, errors.ToString()));
        // Level 13 draws no border: after its first frame LineVertices is empty.
        InProcess.Load(13);
        InProcess.Attack();
        InProcess.Frames(1 / 60f);
        Assert.Empty(GL.LineVertices);
    }

    // Level 13, only the named enemy walking west from (-2.05, -1.95) to the first kitten, a trap on its way at x (and a wall
    // across the line 1.2 past it once the path is set, if asked); runs the seconds, calling each per frame.
    static Unit Walk(string name, ObjectTypes trap, float seconds, Action each = null, float x = -7, float yaw = 0, float param = 0, bool wallBehind = false, bool slime = false)
    {
        // Reloading level 13 on every call clears whatever the previous call placed.
        InProcess.Load(13);
        // Every other enemy gets StartDelay 100, which keeps it idle through runs of a few
        // seconds, while the named one starts at once.
        foreach (var e in GameObject.FindGameObjectsWithTag("Enemy")) e.GetComponent<Unit>().StartDelay = e.name == name ? 0 : 100;
        var unit = GameObject.Find(name).GetComponent<Unit>();
        unit.transform.position = new Vector3(-2.05f, 0, -1.95f);
        unit.target = GameObject.Find("Kitten1").transform;
        // Line turrets sit at height 0.9 and other traps on the ground. Yaw and param go straight
        // to InstantiateObject, and the bomb tests pass their fuse as param.
        Player.InstantiateObject(trap, new Vector3(0, yaw, 0), new Vector3(x, trap == ObjectTypes.LineTurret ? 0.9f : 0, -1.95f), param);
        // The slime lies 1 unit east of the trap, so the enemy walking west reaches it first.
        if (slime) Player.InstantiateObject(ObjectTypes.SlowTrap, Vector3.zero, new Vector3(x + 1, 0, -1.95f));
        InProcess.Attack();
        for (int f = 0; f < seconds * 60; f++)
        {
            if (f == 6 && wallBehind)
            {
                // The wall sits 1.2 west of the trap, rotated like the kitten walls, and the grid
                // is rebuilt straight after it is placed.
                Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, 90, 0), new Vector3(x - 1.2f, 0.5f, -1.95f));
                GameObject.Find("A*").GetComponent<Grid>().CreateGrid(false);
            }
            InProcess.Frames(1 / 60f);
            // Called after each frame, so the callback sees the state that frame produced.
            each?.Invoke();
        }
        return unit;
    }

    // The champion's highest point, whether it was hit and whether the trap is still there.
    static (float, int, bool) ChampionOver(ObjectTypes trap, bool wallBehind = false)
    {
        // top starts at 0, so a champion that never leaves the ground reports 0.
        float top = 0;
        var champion = Walk("Champion2", trap, 1.6f, () => top = Math.Max(top, GameObject.Find("Champion2").transform.position.y), wallBehind: wallBehind);
        // The height is rounded to two places. The last item is true only while exactly one object
        // tagged ObjectInGround exists.
        return (MathF.Round(top, 2), champion.Dead, GameObject.FindGameObjectsWithTag("ObjectInGround").Length == 1);
    }

    [Fact]
    public void Job17_ChampionJumpsOverAStickerBomb()
    {
        // Over a sticker bomb the champion peaks at 0.95, is not hit, and the bomb remains.
        Assert.Equal((0.95f, 0, true), ChampionOver(ObjectTypes.StickerBomb));
    }

    [Fact]
    public void ChampionsJumpHigherOverSpikesAndOverSlimesButNotWhenTheLandingLineIsBlocked()
    {
        // Spikes give a higher peak of 1.08 and slime 0.95. With the wall behind there is no jump:
        // the sticker bomb hits and is used up, the spikes hit and stay, and the slime neither
        // hits nor goes.
        Assert.Equal((1.08f, 0, true), ChampionOver(ObjectTypes.SpikeTrap));
        Assert.Equal((0.95f, 0, true), ChampionOver(ObjectTypes.SlowTrap));
        Assert.Equal((0f, 1, false), ChampionOver(ObjectTypes.StickerBomb, true));
        Assert.Equal((0f, 1, true), ChampionOver(ObjectTypes.SpikeTrap, true));
        Assert.Equal((0f, 0, true), ChampionOver(ObjectTypes.SlowTrap, true));
        // After these runs the champion's speed is 5/3, about 1.67.
        Assert.Equal(5f / 3, GameObject.Find("Champion2").GetComponent<Unit>().speed);
    }

    static float blastY;
    const string Limbs = "Goblin_armature/Hips_ctrl/spine_1/";

    static void NoteBlast()
    {
        var blast = GameObject.Find("Detonation(Clone)");
        // Only the first detonation's height is kept, because blastY is written only while it is
        // still negative.
        if (blast && blastY < 0) blastY = blast.transform.position.y;
    }

    [Fact]
    public void Job18_BombsSpikesAndHammersHitTheEnemyOnItsWay()
    {
        // Each pair is a trap and the param passed as its fuse: 1 for the timer bomb and 0 for the
        // rest.
        foreach (var (trap, fuse) in new[] { (ObjectTypes.TimerBomb, 1f), (ObjectTypes.StickerBomb, 0f), (ObjectTypes.SpikeTrap, 0f),
            (ObjectTypes.HammerTrap, 0f), (ObjectTypes.SwingingHammerTrap, 0f) })
        {
            blastY = -1;
            Rigidbody toe = null;
            // As the tutorial teaches, a slime in front of the swinging maul slows the goblin into its swing.
            var goblin = Walk("Goblin1", trap, 3.2f, () =>
            {
                NoteBlast();
                // The hit frees a foot that the engine's physics would keep moving; the hammers push it six times faster.
                if (toe == null && Goblin.Dead == 1)
                    (toe = Goblin.transform.Find(Limbs + "Upper_leg.L/Bottom_leg.L/Foot.L/Toe.L").GetComponent<Rigidbody>()).velocity = Vector3.right;
            }, param: fuse, slime: trap == ObjectTypes.SwingingHammerTrap);
            // A second after the hit the goblin's head stops swinging.
            var head = goblin.transform.Find(Limbs + "spine_2/spine_3/Neck/Head").GetComponent<Rigidbody>();
            // trap <= StickerBomb depends on the enum order: traps at or before StickerBomb must
            // have detonated at height 0.2, while the others leave blastY at -1.
            Assert.Equal((trap, 1, trap <= ObjectTypes.StickerBomb ? 0.2f : -1, trap is ObjectTypes.HammerTrap or ObjectTypes.SwingingHammerTrap, 0.1f),
                (trap, goblin.Dead, MathF.Round(blastY, 2), toe.velocity.x >= 6, head.maxAngularVelocity));
        }
    }

    [Fact]
    public void RemoteBombWaitsForItsClickAndSlimeSlowsUntilLeft()
    {
        // This run uses the default x of -7, so the mouse below is held over the bomb.
        blastY = -1;
        int frame = 0;
        var goblin = Walk("Goblin1", ObjectTypes.MagneticBomb, 1.1f, () =>
        {
            NoteBlast();
            // frame is counted from 1. For frames 1 to 60 no blast may have been seen yet, because
            // the button goes down only on frame 60.
            Assert.True(++frame > 60 || blastY < 0);
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-7, 0, -1.95f)));
            Input.SetMouseButton(0, frame == 60);
        });
        Assert.Equal((1, 0.2f), (goblin.Dead, MathF.Round(blastY, 2)));
        var slowed = new List<(float, string)>();
        Walk("Goblin1", ObjectTypes.SlowTrap, 3, () => slowed.Add((Goblin.speed, Goblin.MoveAnimationName)));
        // Consecutive duplicates are dropped, leaving the runs of values: running at 4, walking at
        // 4/3 on the slime, then running at 4 again once it is left behind.
        Assert.Equal(new[] { (4f, "run"), (4f / 3, "walk"), (4f, "run") }, slowed.Where((v, i) => i == 0 || !v.Equals(slowed[i - 1])));
    }

    static Unit Goblin => GameObject.Find("Goblin1").GetComponent<Unit>();
    /// <summary>
    /// Looked up by its full path on every access, which relies on a line turret placed at x -9
    /// with the default z.
    /// </summary>
    static Transform Head => GameObject.Find("LineTurret(Clone)-9--1.9/MovingTurretHead").transform;

    [Fact]
    public void TurretsShootEvery1Point6SecondsAndZapWithADelayedHitAndBothRecoil()
    {
        var shots = new List<int>();
        float rise = 0, sink = 0;
        var goblin = Walk("Goblin1", ObjectTypes.BlastTurret, 3.4f, () =>
        {
            float y = GameObject.Find("BlastTurret(Clone)-9--1.9").transform.localPosition.y;
            (rise, sink) = (Math.Max(rise, y), Math.Min(sink, y));
            // A shot is logged at Time.frameCount whenever more "Shell(Clone)" objects exist than
            // shots logged so far.
            if (GameObject.FindGameObjectsWithTag("Untagged").Count(o => o.name == "Shell(Clone)") > shots.Count) shots.Add(Time.frameCount);
        }, -9, 90);
        // Gaps are frames divided by 60 and rounded to 0.1; for example, 96 frames between shells
        // gives 1.6 s.
        Assert.Equal((1, 3, 1.6f, 1.6f), (goblin.Dead, shots.Count, MathF.Round((shots[1] - shots[0]) / 60f, 1), MathF.Round((shots[2] - shots[1]) / 60f, 1)));
        // The turret's local y must rise at least 0.08 and dip to -0.0111 or lower, which is its
        // recoil.
        Assert.True(rise >= 0.08f && sink <= -0.0111f);
        string bolt = null;
        var hits = new List<(int, float)>();
        goblin = Walk("Goblin1", ObjectTypes.LineTurret, 1, () =>
        {
            var b = GameObject.Find("LightningBolt");
            if (b) bolt = b.GetComponent<LightningBolt>().EndPoint + " " + b.transform.localScale.z.ToString("0.0");
            // sink carries over its minimum from the blast turret run; the line turret's head must
            // push it to -0.064 or lower.
            sink = Math.Min(sink, Head.localPosition.z);
            // Distinct (Dead, speed) pairs in the order they first appear: Dead 3 at 70% of the
            // goblin's speed, then Dead 1 still at 2.8.
            if (!hits.Contains((Goblin.Dead, Goblin.speed))) hits.Add((Goblin.Dead, Goblin.speed));
        }, -9, 90);
        // bolt keeps the values from the last frame in which a bolt existed: its end point and its
        // z scale to one decimal place.
        Assert.Equal("(-2.25, 0.90, -1.95) 6.4", bolt);
        Assert.Equal(new[] { (3, 4 * 0.7f), (1, 4 * 0.7f) }, hits);
        Assert.True(sink <= -0.064f && Head.localPosition.z >= -0.001f && !GameObject.Find("LightningBolt"));
    }

    // The host's output split at each show: [1] is what the first show printed, [0] what came before it.
    static string[] Shows(string commands, string prefs)
    {
        // Each script starts by waiting 0.5 s, clicking Continue Button and waiting 2 s before the
        // test's own commands.
        return HostRun.Run("wait 0.5;click Continue Button;wait 2;" + commands, prefs).Split("--- show");
    }

    static void Has(string show, params string[] lines)
    {
        // Each expected line only needs to appear as a substring of the show.
        foreach (string line in lines) Assert.Contains(line, show);
    }

    [Fact]
    public void Job19_WinningLevel2WithASilverMedalUnlocksLevel3AndLoadsIt()
    {
        // Prefs are given one per line as type, key and value separated by tabs.
        var shows = Shows("click Stickerbomb/UpButton;click PlayButton;wait 1;ground -5 -2;wait 3;key space;wait 0.5;"
            + "click FinishedButton;wait 5.1;show;wait 5;show", "int\tLastUnlockedLevel\t2\n");
        Has(shows[1], "text LevelEndText: Enemies stopped. You won level 2!", "money: 200", "sound: SilverMedal", "pref Progress = 02", "pref LastUnlockedLevel = 3");
        Has(shows[2], "scene: Level3", "time left: 90");
        Assert.DoesNotContain("LevelEndText", shows[2]);
    }

    [Fact]
    public void WinningLevel10EndsTheDemoAndABetterMedalReplacesTheSavedOne()
    {
        // Three walls across the kitten's door: every goblin is blocked, which wins the level with $2600 left (gold).
        var shows = Shows("click Wall/UpButton;click Wall/UpButton;click Wall/UpButton;click PlayButton;wait 1;ground -10.95 -2.85;wait 4;"
            + "key q;key q;key q;key q;key q;key q;key space;wait 1;ground -10.95 -1.95;wait 2;key space;wait 1;ground -10.95 -1.05;wait 2;"
            + "key space;wait 1;click FinishedButton;wait 10;show;wait 2;show", "int\tLastUnlockedLevel\t10\nstring\tProgress\t0000000003\n");
        // Ten lines of the first show must end in ": Blocked.".
        Assert.Equal(10, shows[1].Split('\n').Count(l => l.EndsWith(": Blocked.")));
        Has(shows[1], "dialog: You have completed the demo version. Buy the game to enjoy 14 more challenging levels!",
            "pref Progress = 0000000001", "pref LastUnlockedLevel = 11");
        Has(shows[0], "OpenURL: http://www.game-store.example/buy.php?r=democompleted");
        Has(shows[2], "scene: Level10", "text Continue Button/Text: Continue");
    }

    [Fact]
    public void KittenKilledLosesTheLevelAndReloadsIt()
    {
        var shows = Shows("click PlayButton;click FinishedButton;wait 6;show;wait 5;show", "int\tLastUnlockedLevel\t2\n");
        Has(shows[1], "text LevelEndText: Kitten was killed. You lost level 2.");
        Has(shows[2], "scene: Level2", "time left: 60", "pref LastUnlockedLevel = 2");
        Assert.DoesNotContain("LevelEndText", shows[2]);
        Assert.DoesNotContain("pref Progress", shows[2]);
    }

    static string LevelEndText => GameObject.Find("2D Canvas/LevelEndText").GetComponent<Text>().text;

    [Fact]
    public void BlockedPathsLoseLevels12To20AndTheLevelReloads()
    {
        // Level 16's enemies aim at the Player, so there the Player is boxed in instead. Eight
        // walls at yaw 0 lie at z ±1.5 and eight at yaw 90 lie at x ±1.5, with offsets
        // i%4*0.8-1.2, that is -1.2, -0.4, 0.4 and 1.2.
        foreach (int level in new[] { 16, 20, 12 })
        {
            InProcess.Load(level);
            if (level == 16)
                for (int i = 0; i < 16; i++)
                    Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, i < 8 ? 0 : 90, 0), Player.transform.position + (i < 8
                        ? new Vector3(i % 4 * 0.8f - 1.2f, 0.5f, i < 4 ? 1.5f : -1.5f) : new Vector3(i < 12 ? 1.5f : -1.5f, 0.5f, i % 4 * 0.8f - 1.2f)));
            else WallUpKittens();
            InProcess.Attack();
            // The loss message for level 16 is checked after 3 s, and for the others after 1 s.
            InProcess.Frames(level == 16 ? 3 : 1);
            Assert.Equal(level == 16 ? "You blocked all possible paths to yourself. You lost level 16."
                : "You blocked paths to the kittens. You lost level " + level + ".", LevelEndText);
        }
        // After 5.5 more seconds the last level, 12, has reloaded: the end text is cleared,
        // TimeLeft is back to 360 and BlockedPathLoss is reset.
        InProcess.Frames(5.5f);
        Assert.Equal(("", 360f, false), (LevelEndText, Main.TimeLeft, Main.BlockedPathLoss));
    }

    [Fact]
    public void Level23IsLostUnlessAnEnemyTouchedTheFountain()
    {
        foreach (bool touched in new[] { false, true })
        {
            InProcess.Load(23);
            InProcess.Attack();
            var enemies = GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.GetComponent<Unit>()).ToArray();
            if (touched)
            {
                // The first enemy is dropped half a unit below the fountain's position.
                enemies[0].transform.position = GameObject.Find("Fountain").transform.position - Vector3.up * 0.5f;
                InProcess.Frames(0.1f);
                Assert.Equal("Success!", GameObject.Find("Units UI Canvas/WaitTextFountain").GetComponent<Text>().text);
            }
            // Hitting every enemy ends the wave, so the result depends only on whether the
            // fountain was touched.
            foreach (var e in enemies) e.GotHit();
            InProcess.Frames(0.1f);
            Assert.Equal(touched ? "Enemies stopped. You won level 23!" : "Enemies stopped but you failed the fountain kill. You lost level 23!", LevelEndText);
            // Progress is padded to 23 characters with '0'; index 22 holds level 23's digit, which
            // is '1' only when the fountain was touched.
            Assert.Equal(touched ? '1' : '0', PlayerPrefs.GetString("Progress").PadRight(23, '0')[22]);
        }
    }
}
