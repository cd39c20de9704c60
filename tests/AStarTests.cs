/*
 * Each test first makes its walls as box colliders on the Unwalkable layer, then builds one object
 * carrying Grid, Pathfinding and PathRequestManager. The tests then check walkability, path
 * requests answered within one engine frame, the closest-walkable search, straight-line
 * walkability and the random border node. When a wall changes after the grid exists, CreateGrid is
 * called again before checking, as the disabled-wall test does. Every object made is listed in
 * made and destroyed in Dispose, which xUnit calls after each test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's A* parts on a 10 x 10 grid of 1-unit nodes; node (x, y) sits at Origin + (x - 4.5, 0, y - 4.5).
public class AStarTests : IDisposable
{
    // Far from any level a host test may have left loaded.
    static readonly Vector3 Origin = new Vector3(1000, 0, 1000);

    readonly List<GameObject> made = new List<GameObject>();
    Grid grid;
    Pathfinding pathfinding;

    /// <summary>
    /// For example, At(0, 0) is (995.5, 0, 995.5) and At(9, 9) is (1004.5, 0, 1004.5).
    /// </summary>
    static Vector3 At(int x, int y) { return Origin + new Vector3(x - 4.5f, 0, y - 4.5f); }

    // A box on the Unwalkable layer over the nodes x1..x2, y1..y2, reaching 0.1 past their centres.
    BoxCollider Wall(int x1, int y1, int x2, int y2)
    {
        BoxCollider box = null;
        Engine.Build(() => {
            var go = new GameObject("Wall");
            // MakeAStar later passes the same name to GetMask, which resolves it to the same
            // layer, so the wall's layer is inside the grid's mask.
            go.layer = LayerMask.NameToLayer("Unwalkable");
            // For example, Wall(5, 3, 5, 6) sits at Origin + (0.5, 0, 0) with size (0.2, 2, 3.2).
            // It spans x 0.4 to 0.6 and z -1.6 to 1.6 around Origin, covering node centres (5, 3)
            // to (5, 6) at z -1.5 to 1.5.
            go.transform.position = (At(x1, y1) + At(x2, y2)) * 0.5f;
            box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(x2 - x1 + 0.2f, 2, y2 - y1 + 0.2f);
            made.Add(go);
        });
        return box;
    }

    void MakeAStar()
    {
        Engine.Build(() => {
            var go = new GameObject("A*");
            go.transform.position = Origin;
            grid = go.AddComponent<Grid>();
            grid.gridWorldSize = new Vector2(10, 10);
            grid.nodeRadius = 0.5f;
            grid.unwalkableMask = LayerMask.GetMask("Unwalkable");
            pathfinding = go.AddComponent<Pathfinding>();
            go.AddComponent<PathRequestManager>();
            made.Add(go);
        });
    }

    public void Dispose()
    {
        foreach (var go in made) UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void AWallOnTheUnwalkableLayerMakesItsNodesUnwalkable()
    {
        Wall(5, 3, 5, 6);
        MakeAStar();
        for (int y = 0; y < 10; y++)
        {
            Assert.Equal(y < 3 || y > 6, grid.NodeAt(5, y).walkable);
            Assert.True(grid.NodeAt(4, y).walkable);
            Assert.True(grid.NodeAt(6, y).walkable);
        }
    }

    [Fact]
    public void ADisabledWallLeavesItsNodesWalkable()
    {
        BoxCollider wall = Wall(5, 3, 5, 6);
        MakeAStar();
        wall.enabled = false;
        grid.CreateGrid(false);
        Assert.True(grid.NodeAt(5, 4).walkable);
    }

    [Fact]
    public void APathGoesRoundAWallAndStopsTheRequestedNodesShortOfTheEnd()
    {
        Wall(5, 0, 5, 8);
        MakeAStar();
        Vector3[] full = null, near = null;
        // The third argument trims the end of the path: the request made with 2 must equal the
        // full path less its last two waypoints. Both callbacks have to run within the single
        // RunFrame below, since full and near are read right after it.
        PathRequestManager.RequestPath(At(2, 2), At(8, 2), 0, (path, found) => { Assert.True(found); full = path; });
        PathRequestManager.RequestPath(At(2, 2), At(8, 2), 2, (path, found) => { Assert.True(found); near = path; });
        Engine.RunFrame(1 / 60f);

        Assert.True(full[full.Length - 1] == At(8, 2));
        // Column 5 is walled from y 0 to 8, so node (5, 9) is the only gap and the path must pass
        // through it.
        Assert.Contains(full, w => w == At(5, 9));
        Assert.All(full, w => Assert.True(grid.NodeFromWorldPoint(w).walkable));
        Assert.Equal(full[..^2], near);
    }

    [Fact]
    public void NoPathIsFoundWhenTheEndIsWalledOff()
    {
        Wall(5, 0, 5, 9);
        MakeAStar();
        bool? found = null;
        Vector3[] waypoints = null;
        PathRequestManager.RequestPath(At(2, 2), At(8, 2), 0, (path, ok) => { waypoints = path; found = ok; });
        Engine.RunFrame(1 / 60f);
        Assert.False(found);
        Assert.Empty(waypoints);
    }

    [Fact]
    public void TheClosestWalkableNodeIsMinusOneWhenNoneIsWalkableInRange()
    {
        Wall(0, 0, 4, 4);
        MakeAStar();
        // Nodes x 0 to 4, y 0 to 4 are walled, so within 2 of (2, 1) nothing is walkable and the
        // -1 sentinel comes back. With a range of 3, column 5 is reached and (5, 1) is expected.
        Node none = grid.GetClosestWalkableNode(2, 1, 2);
        Assert.Equal((-1, -1), (none.gridX, none.gridY));
        Assert.Equal(new Vector3(-1, -1, -1), none.worldPosition);
        Assert.Same(grid.NodeAt(5, 1), grid.GetClosestWalkableNode(2, 1, 3));
    }

    [Fact]
    public void ALineThroughAWallIsNotWalkable()
    {
        Wall(5, 3, 5, 6);
        MakeAStar();
        Assert.False(pathfinding.IsLineWalkable(2, 4, 8, 4));
        Assert.True(pathfinding.IsLineWalkable(2, 1, 8, 1));
    }

    [Fact]
    public void TheRandomEdgeNodeIsAWalkableNodeOnTheBorder()
    {
        Wall(0, 0, 0, 9);
        MakeAStar();
        for (int i = 0; i < 100; i++)
        {
            Node node = grid.GetRandomNodeOnTheEdge();
            Assert.True(node.walkable);
            Assert.True(node.gridX == 9 || node.gridY == 0 || node.gridY == 9);
            Assert.Same(node, grid.NodeAt(node.gridX, node.gridY));
        }
    }
}
