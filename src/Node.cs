/*
 * A grid cell's walkability, centre and indices, plus the A* costs and parent link that each
 * search overwrites.
 */
using UnityEngine;

public class Node
{
	public bool walkable;
	public Vector3 worldPosition;
	public int gridX;
	public int gridY;

	// Search state, written by Pathfinding during one search.
	public int gCost;
	public int hCost;
	public Node parent;

	public Node(bool theWalkable, Vector3 theWorldPosition, int theGridX, int theGridY)
	{
		walkable = theWalkable;
		worldPosition = theWorldPosition;
		gridX = theGridX;
		gridY = theGridY;
	}

	/// <summary>
	/// The key the search orders nodes by.
	/// </summary>
	public int fCost
	{
		get { return gCost + hCost; }
	}
}
