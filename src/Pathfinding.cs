using UnityEngine;
using System.Collections.Generic;

public class Pathfinding : MonoBehaviour {

	Grid GridScript;

	void Awake()
	{
		GridScript = GetComponent<Grid>();
	}

	// Distance in nodes, a diagonal step counting as one.
	public static int GetDistance(int theX1, int theY1, int theX2, int theY2)
	{
		return System.Math.Max(System.Math.Abs(theX1 - theX2), System.Math.Abs(theY1 - theY2));
	}

	// Step cost for the search: 10 straight, 14 diagonal.
	static int GetCost(Node theNodeA, Node theNodeB)
	{
		int dx = System.Math.Abs(theNodeA.gridX - theNodeB.gridX);
		int dy = System.Math.Abs(theNodeA.gridY - theNodeB.gridY);
		return dx > dy ? 14 * dy + 10 * (dx - dy) : 14 * dx + 10 * (dy - dx);
	}

	// Every cell of the straight grid line between the two cells, both ends included, is on the grid and walkable.
	public bool IsLineWalkable(int theX1, int theY1, int theX2, int theY2)
	{
		int x = theX1, y = theY1;
		int dx = System.Math.Abs(theX2 - x), dy = -System.Math.Abs(theY2 - y);
		int sx = x < theX2 ? 1 : -1, sy = y < theY2 ? 1 : -1;
		int err = dx + dy;
		while (true) {
			Node node = GridScript.NodeAt(x, y);
			if (node == null || !node.walkable)
				return false;
			if (x == theX2 && y == theY2)
				return true;
			int e2 = 2 * err;
			if (e2 >= dy) {
				err += dy;
				x += sx;
			}
			if (e2 <= dx) {
				err += dx;
				y += sy;
			}
		}
	}

	// A* over the walkable nodes (the start and end nodes themselves are always allowed).
	// The waypoints stop theNodesAwayFromTarget nodes short of the end; null when there is no path.
	public Vector3[] FindPath(Vector3 theStartPos, Vector3 theTargetPos, int theNodesAwayFromTarget)
	{
		Node startNode = GridScript.NodeFromWorldPoint(theStartPos);
		Node targetNode = GridScript.NodeFromWorldPoint(theTargetPos);

		PriorityQueue<Node, (int, int)> openSet = new PriorityQueue<Node, (int, int)>();
		HashSet<Node> seenSet = new HashSet<Node>();
		HashSet<Node> closedSet = new HashSet<Node>();
		startNode.gCost = 0;
		startNode.hCost = GetCost(startNode, targetNode);
		startNode.parent = null;
		seenSet.Add(startNode);
		openSet.Enqueue(startNode, (startNode.fCost, startNode.hCost));

		bool pathSuccess = false;
		Node currentNode;
		while (openSet.TryDequeue(out currentNode, out _)) {
			if (!closedSet.Add(currentNode))
				continue;
			if (currentNode == targetNode) {
				pathSuccess = true;
				break;
			}

			for (int x = -1; x <= 1; x++) {
				for (int y = -1; y <= 1; y++) {
					Node neighbour = GridScript.NodeAt(currentNode.gridX + x, currentNode.gridY + y);
					if (neighbour == null || (!neighbour.walkable && neighbour != targetNode) || closedSet.Contains(neighbour))
						continue;

					int newCost = currentNode.gCost + GetCost(currentNode, neighbour);
					if (seenSet.Add(neighbour) || newCost < neighbour.gCost) {
						neighbour.gCost = newCost;
						neighbour.hCost = GetCost(neighbour, targetNode);
						neighbour.parent = currentNode;
						openSet.Enqueue(neighbour, (neighbour.fCost, neighbour.hCost));
					}
				}
			}
		}

		if (!pathSuccess)
			return null;

		List<Node> path = new List<Node>();
		for (Node node = targetNode; node != startNode; node = node.parent)
			path.Add(node);
		path.Reverse();
		path.RemoveRange(System.Math.Max(path.Count - theNodesAwayFromTarget, 0), System.Math.Min(theNodesAwayFromTarget, path.Count));

		// Already that close: the only waypoint is the start node, so the walk still ends there.
		if (path.Count == 0)
			path.Add(startNode);

		Vector3[] waypoints = new Vector3[path.Count];
		for (int i = 0; i < path.Count; i++)
			waypoints[i] = new Vector3(path[i].worldPosition.x, 0, path[i].worldPosition.z);
		return waypoints;
	}
}
