/*
 * Splits a gridWorldSize rectangle on the XZ plane, centred on the object, into square cells of
 * side nodeRadius times two, and keeps one Node per cell. A node is walkable unless a collider in
 * unwalkableMask overlaps the sphere at the cell centre. Awake fixes the cell counts and builds
 * the nodes; a later CreateGrid(false) reuses the same Node objects and only rechecks them. The
 * same pass collects the walkable border cells for random picks, and the lookups turn grid indices
 * or world points into nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviour {

	public Vector2 gridWorldSize;
	public float nodeRadius;
	public LayerMask unwalkableMask;
	public Transform GridTransform;

	Node[,] Nodes;
	float NodeDiameter;
	int GridSizeX, GridSizeY;
	List<Node> WalkableEdgeNodes;

	public void Awake()
	{
		GridTransform = transform;
		NodeDiameter = nodeRadius * 2;
		// For example, a width of 20 with nodeRadius 0.5 gives 20 columns.
		GridSizeX = Mathf.RoundToInt(gridWorldSize.x / NodeDiameter);
		GridSizeY = Mathf.RoundToInt(gridWorldSize.y / NodeDiameter);
		CreateGrid(true);
	}

	// Builds the nodes when asked or when there are none yet, otherwise only refreshes which ones are walkable.
	public void CreateGrid(bool theNewNodes)
	{
		if (theNewNodes || Nodes == null)
			Nodes = new Node[GridSizeX, GridSizeY];

		Vector3 Centre = GridTransform.position;
		float Left = Centre.x - gridWorldSize.x / 2, Bottom = Centre.z - gridWorldSize.y / 2;
		WalkableEdgeNodes = new List<Node>();
		for (int x = 0; x < GridSizeX; x++) {
			for (int y = 0; y < GridSizeY; y++) {
				// Cell centres: column 0 lies nodeRadius inside the left edge, and every node
				// takes the object's height.
				Vector3 worldPoint = new Vector3(Left + x * NodeDiameter + nodeRadius, Centre.y, Bottom + y * NodeDiameter + nodeRadius);
				bool walkable = !Physics.CheckSphere(worldPoint, nodeRadius, unwalkableMask);
				if (Nodes[x, y] == null)
					Nodes[x, y] = new Node(walkable, worldPoint, x, y);
				else {
					Nodes[x, y].walkable = walkable;
					Nodes[x, y].worldPosition = worldPoint;
				}

				if (walkable && (x == 0 || y == 0 || x == GridSizeX - 1 || y == GridSizeY - 1))
					WalkableEdgeNodes.Add(Nodes[x, y]);
			}
		}
	}

	// Null outside the grid.
	public Node NodeAt(int theGridX, int theGridY)
	{
		if (theGridX < 0 || theGridY < 0 || theGridX >= GridSizeX || theGridY >= GridSizeY)
			return null;
		return Nodes[theGridX, theGridY];
	}

	public Node NodeFromWorldPoint(Vector3 theWorldPosition)
	{
		// Floor, then clamp: with the grid centred at 0, 20 wide and with 1-unit cells, x 3.7
		// gives column 13, and x 25 is clamped to column 19.
		int x = (int)System.Math.Floor((theWorldPosition.x - GridTransform.position.x + gridWorldSize.x / 2) / NodeDiameter);
		int y = (int)System.Math.Floor((theWorldPosition.z - GridTransform.position.z + gridWorldSize.y / 2) / NodeDiameter);
		return Nodes[System.Math.Clamp(x, 0, GridSizeX - 1), System.Math.Clamp(y, 0, GridSizeY - 1)];
	}

	public bool IsWorldPointWalkable(ref Vector3 theWorldPosition)
	{
		Vector3 Centre = GridTransform.position;
		// Points beyond the rectangle are rejected here, before NodeFromWorldPoint would clamp
		// them onto an edge cell.
		if (System.Math.Abs(theWorldPosition.x - Centre.x) > gridWorldSize.x / 2 || System.Math.Abs(theWorldPosition.z - Centre.z) > gridWorldSize.y / 2)
			return false;
		return NodeFromWorldPoint(theWorldPosition).walkable;
	}

	// The nearest walkable node at most theRange cells away on each axis; a node at (-1, -1, -1) when there is none.
	public Node GetClosestWalkableNode(int theGridX, int theGridY, int theRange)
	{
		Node Closest = null;
		int ClosestDistance = int.MaxValue;
		for (int x = theGridX - theRange; x <= theGridX + theRange; x++) {
			for (int y = theGridY - theRange; y <= theGridY + theRange; y++) {
				Node node = NodeAt(x, y);
				// Squared distance; on a tie the first node scanned wins, so around (5,5) the cell
				// (4,5) beats (5,4).
				int Distance = (x - theGridX) * (x - theGridX) + (y - theGridY) * (y - theGridY);
				if (node != null && node.walkable && Distance < ClosestDistance) {
					Closest = node;
					ClosestDistance = Distance;
				}
			}
		}

		if (Closest == null)
			return new Node(false, new Vector3(-1, -1, -1), -1, -1);
		return Closest;
	}

	// A random walkable node of the grid's outer rows and columns; null when all of them are blocked.
	public Node GetRandomNodeOnTheEdge()
	{
		if (WalkableEdgeNodes.Count == 0)
			return null;
		return WalkableEdgeNodes[Random.Range(0, WalkableEdgeNodes.Count)];
	}
}
