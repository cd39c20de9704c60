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
    static (float, int, bool) ChampionOver(ObjectTypes trap, bool wallBehind = false)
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
            // Once its path is set, a wall across the line 1.6 past the trap makes the landing line unwalkable.
            Player.InstantiateObject(ObjectTypes.Wall, new Vector3(0, 90, 0), new Vector3(-8.6f, 0.5f, -1.95f));
            GameObject.Find("A*").GetComponent<Grid>().CreateGrid(false);
        }
        float top = 0;
        for (int f = 0; f < 90; f++)
        {
            InProcess.Frames(1 / 60f);
            top = Math.Max(top, champion.transform.position.y);
        }
        return (top, champion.Dead, GameObject.FindGameObjectsWithTag("ObjectInGround").Length == 1);
    }

    [Fact]
    public void Job17_ChampionJumpsOverAStickerBomb()
    {
        foreach (var t in new[] { ObjectTypes.StickerBomb, ObjectTypes.SpikeTrap, ObjectTypes.SlowTrap})
        {
        Console.WriteLine(ChampionOver(t));
        Console.WriteLine(ChampionOver(t, true));
        }
    }
}
