using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 17-20: Champions' jumps, traps and weapons, win and loss, graveyard levels.
public class JobsETests
{
    static PlayerController Player { get { return GameObject.Find("Player").GetComponent<PlayerController>(); } }

    // Closes every kitten's house with three walls across its door, as a player could.
    static void WallUpKittens()
    {
        foreach (var kitten in GameObject.FindGameObjectsWithTag("Protected"))
            for (int i = -1; i <= 1; i++)
                Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, 90, 0), kitten.transform.position + new Vector3(2.1f, 0.5f, i * 0.95f));
    }

    // Runs frames until the count of enemies is reached, noting where each new one appeared and what it aimed at.
    static Dictionary<string, (Vector3, Transform, int)> Spawns(float seconds)
    {
        var seen = new Dictionary<string, (Vector3, Transform, int)>();
        for (int f = 0; f < seconds * 60; f++)
        {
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
        WallUpKittens();
        InProcess.Attack();
        InProcess.Frames(1 / 60f);
        Assert.Equal(new[] { new Vector3(-16, 0.3f, 9), new Vector3(16, 0.3f, 9), new Vector3(-16, 0.3f, -9), new Vector3(16, 0.3f, -9),
            new Vector3(-16, 0.3f, 9), new Vector3(-16, 0.3f, -9), new Vector3(16, 0.3f, 9), new Vector3(16, 0.3f, -9) }, GL.LineVertices);
        var grid = GameObject.Find("A*").GetComponent<Grid>();
        var kittens = GameObject.FindGameObjectsWithTag("Protected").Select(k => k.transform).ToArray();
        var spawns = Spawns(6.1f);
        Assert.Equal(12, spawns.Count);
        Assert.True(spawns.Values.Select(s => s.Item3).Distinct().Count() > 3);
        foreach (var (at, target, _) in spawns.Values)
        {
            Node n = grid.NodeFromWorldPoint(at);
            Assert.True(n.walkable && new[] { grid.NodeAt(n.gridX - 1, n.gridY), grid.NodeAt(n.gridX + 1, n.gridY),
                grid.NodeAt(n.gridX, n.gridY - 1), grid.NodeAt(n.gridX, n.gridY + 1) }.Contains(null), "not on the edge: " + at);
            Assert.Equal(kittens.OrderBy(k => Vector3.Distance(at, k.position)).First(), target);
        }
    }

    [Fact]
    public void GraveyardsSpawn30And70ZombiesAimAtThePlayerOn16AndOthersDrawNoBorder()
    {
        InProcess.Load(16);
        Assert.Equal(60, Main.TimeLeft);
        InProcess.Attack();
        var spawns = Spawns(3);
        Assert.NotEmpty(spawns);
        Assert.All(spawns.Values, s => Assert.Equal("Player", s.Item2.name));
        foreach (var (level, zombies) in new[] { (21, 30), (24, 70) })
        {
            InProcess.Load(level);
            InProcess.Attack();
            Assert.Equal(zombies, Main.EnemiesLeft);
        }
        InProcess.Load(13);
        InProcess.Attack();
        InProcess.Frames(1 / 60f);
        Assert.Empty(GL.LineVertices);
    }

    // Level 13 with only Champion2 walking, straight west along z = -1.95 from x = -2.05 to the first kitten's door,
    // over a trap of the kind placed at x = -7; returns the highest point it reached and whether it lived.
    static (float, Unit, bool) ChampionOver(ObjectTypes trap, bool wallBehind = false)
    {
        InProcess.Load(13);
        foreach (var e in GameObject.FindGameObjectsWithTag("Enemy")) e.GetComponent<Unit>().StartDelay = 100;
        var champion = GameObject.Find("Champion2").GetComponent<Unit>();
        champion.StartDelay = 0;
        champion.transform.position = new Vector3(-2.05f, 0, -1.95f);
        champion.target = GameObject.Find("Kitten1").transform;
        Player.InstantiateObject(trap, Vector3.zero, new Vector3(-7, 0, -1.95f));
        InProcess.Attack();
        InProcess.Frames(0.1f);
        if (wallBehind)
        {
            // Once its path is set, a wall across the line 1.2 past the trap makes the landing line unwalkable.
            Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, 90, 0), new Vector3(-8.2f, 0.5f, -1.95f));
            GameObject.Find("A*").GetComponent<Grid>().CreateGrid(false);
        }
        float top = 0;
        for (int f = 0; f < 90; f++)
        {
            InProcess.Frames(1 / 60f);
            top = Math.Max(top, champion.transform.position.y);
        }
        return (top, champion, GameObject.FindGameObjectsWithTag("ObjectInGround").Length == 1);
    }

    [Fact]
    public void Job17_ChampionJumpsOverAStickerBomb()
    {
        var (top, champion, bombLeft) = ChampionOver(ObjectTypes.StickerBomb);
        Assert.Equal(0.95f, top, 0.01f);
        Assert.Equal(0, champion.Dead);
        Assert.True(bombLeft);
    }

    [Fact]
    public void ChampionsJumpHigherOverSpikesAndOverSlimesButNotWhenTheLandingLineIsBlocked()
    {
        var (top, champion, _) = ChampionOver(ObjectTypes.SpikeTrap);
        Assert.Equal((1.08f, 0), (MathF.Round(top, 2), champion.Dead));
        (top, champion, _) = ChampionOver(ObjectTypes.SlowTrap);
        Assert.Equal((0.95f, 5f), (MathF.Round(top, 2), champion.speed));
        (top, champion, bool bombLeft) = ChampionOver(ObjectTypes.StickerBomb, true);
        Assert.Equal((0f, 1, false), (top, champion.Dead, bombLeft));
        (top, champion, _) = ChampionOver(ObjectTypes.SpikeTrap, true);
        Assert.Equal((0f, 1), (top, champion.Dead));
        (top, champion, _) = ChampionOver(ObjectTypes.SlowTrap, true);
        Assert.Equal((0f, 0, 5f / 3), (top, champion.Dead, champion.speed));
    }

    // The host's output split at each show: [1] is what the first show printed, [0] what came before it.
    static string[] Shows(string commands, string prefs)
    {
        return HostRun.Run("wait 0.5;click Continue Button;wait 2;" + commands, prefs).Split("--- show");
    }

    [Fact]
    public void Job19_WinningLevel2WithASilverMedalUnlocksLevel3AndLoadsIt()
    {
        var shows = Shows("click Stickerbomb/UpButton;click PlayButton;wait 1;ground -5 -2;wait 3;key space;wait 0.5;"
            + "click FinishedButton;wait 5.1;show;wait 5;show", "int\tLastUnlockedLevel\t2\n");
        Assert.Contains("text LevelEndText: Enemies stopped. You won level 2!", shows[1]);
        Assert.Contains("money: 200", shows[1]);
        Assert.Contains("sound: SilverMedal", shows[1]);
        Assert.Contains("pref Progress = 02", shows[1]);
        Assert.Contains("pref LastUnlockedLevel = 3", shows[1]);
        Assert.Contains("scene: Level3", shows[2]);
        Assert.DoesNotContain("LevelEndText", shows[2]);
    }

    [Fact]
    public void WinningLevel10EndsTheDemoAndABetterMedalReplacesTheSavedOne()
    {
        // Three walls across the kitten's door: every goblin is blocked, which wins the level with $2600 left (gold).
        var shows = Shows("click Wall/UpButton;click Wall/UpButton;click Wall/UpButton;click PlayButton;wait 1;ground -10.95 -2.85;wait 4;"
            + "key q;key q;key q;key q;key q;key q;key space;wait 1;ground -10.95 -1.95;wait 2;key space;wait 1;ground -10.95 -1.05;wait 2;"
            + "key space;wait 1;click FinishedButton;wait 10;show;wait 2;show", "int\tLastUnlockedLevel\t10\nstring\tProgress\t0000000003\n");
        Assert.Equal(10, shows[1].Split('\n').Count(l => l.EndsWith(": Blocked.")));
        Assert.Contains("dialog: You have completed the demo version. Buy the game to enjoy 14 more challenging levels!", shows[1]);
        Assert.Contains("OpenURL: http://www.game-store.example/buy.php?r=democompleted", shows[0]);
        Assert.Contains("pref Progress = 0000000001", shows[1]);
        Assert.Contains("pref LastUnlockedLevel = 11", shows[1]);
        Assert.Contains("scene: Level10", shows[2]);
        Assert.Contains("text Continue Button/Text: Continue", shows[2]);
    }

    [Fact]
    public void KittenKilledLosesTheLevelAndReloadsIt()
    {
        var shows = Shows("click PlayButton;click FinishedButton;wait 6;show;wait 5;show", "int\tLastUnlockedLevel\t2\n");
        Assert.Contains("text LevelEndText: Kitten was killed. You lost level 2.", shows[1]);
        Assert.DoesNotContain("pref Progress", shows[1]);
        Assert.Contains("scene: Level2", shows[2]);
        Assert.Contains("time left: 60", shows[2]);
        Assert.DoesNotContain("LevelEndText", shows[2]);
        Assert.Contains("pref LastUnlockedLevel = 2", shows[2]);
    }

    static string LevelEndText { get { return GameObject.Find("2D Canvas/LevelEndText").GetComponent<Text>().text; } }

    [Fact]
    public void BlockedPathsLoseLevels12To20AndTheLevelReloads()
    {
        foreach (int level in new[] { 16, 20, 12 })
        {
            InProcess.Load(level);
            if (level == 16)
                for (int i = 0; i < 16; i++)
                    Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, i < 8 ? 0 : 90, 0), Player.transform.position + (i < 8
                        ? new Vector3(i % 4 * 0.8f - 1.2f, 0.5f, i < 4 ? 1.5f : -1.5f) : new Vector3(i < 12 ? 1.5f : -1.5f, 0.5f, i % 4 * 0.8f - 1.2f)));
            else WallUpKittens();
            InProcess.Attack();
            InProcess.Frames(level == 16 ? 3 : 1);
            Assert.Equal(level == 16 ? "You blocked all possible paths to yourself. You lost level 16."
                : "You blocked paths to the kittens. You lost level " + level + ".", LevelEndText);
        }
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
                enemies[0].transform.position = GameObject.Find("Fountain").transform.position - Vector3.up * 0.5f;
                InProcess.Frames(0.1f);
                Assert.Equal("Success!", GameObject.Find("Units UI Canvas/WaitTextFountain").GetComponent<Text>().text);
            }
            foreach (var e in enemies) e.GotHit();
            InProcess.Frames(0.1f);
            Assert.Equal(touched ? "Enemies stopped. You won level 23!" : "Enemies stopped but you failed the fountain kill. You lost level 23!", LevelEndText);
            Assert.Equal(touched ? '1' : '0', PlayerPrefs.GetString("Progress").PadRight(23, '0')[22]);
        }
    }
}
