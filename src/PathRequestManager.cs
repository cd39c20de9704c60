using UnityEngine;
using System;
using System.Collections.Generic;

// Queues path requests and serves them one at a time, in order, with the Pathfinding beside it.
public class PathRequestManager : MonoBehaviour {

	struct PathRequest
	{
		public Vector3 PathStart;
		public Vector3 PathEnd;
		public int NodesAwayFromTarget;
		public Action<Vector3[], bool> Callback;
	}

	static PathRequestManager Instance;
	Queue<PathRequest> RequestQueue;
	Pathfinding PathfindingScript;

	void Awake()
	{
		Instance = this;
		RequestQueue = new Queue<PathRequest>();
		PathfindingScript = GetComponent<Pathfinding>();
	}

	public static void RequestPath(Vector3 thePathStart, Vector3 thePathEnd, int theNodesAwayFromTarget, Action<Vector3[], bool> theCallback)
	{
		PathRequest newRequest = new PathRequest();
		newRequest.PathStart = thePathStart;
		newRequest.PathEnd = thePathEnd;
		newRequest.NodesAwayFromTarget = theNodesAwayFromTarget;
		newRequest.Callback = theCallback;
		Instance.RequestQueue.Enqueue(newRequest);
	}

	// Serves the requests waiting at the start of this frame; those made by a callback wait for the next frame.
	void Update()
	{
		for (int count = RequestQueue.Count; count > 0; count--) {
			PathRequest request = RequestQueue.Dequeue();
			Vector3[] waypoints = PathfindingScript.FindPath(request.PathStart, request.PathEnd, request.NodesAwayFromTarget);
			request.Callback(waypoints ?? new Vector3[0], waypoints != null);
		}
	}
}
