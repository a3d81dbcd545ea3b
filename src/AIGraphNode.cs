/*
 * A node of the navigation graph: where it is, the connections that leave it and the search data
 * AIAstar writes on it (cost so far, estimated total, the connection it was reached through).
 * Disabling the component marks the node as one a path should avoid.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIGraphNode : MonoBehaviour
{
	public List<AIGraphConnection> neighbours = new List<AIGraphConnection>();

	[HideInInspector]
	public float costFromStart;
	[HideInInspector]
	public float estimatedTotalCost;
	[HideInInspector]
	public AIGraphConnection previousNodeConnection;

	public Vector3 position
	{
		get { return transform.position; }
	}

	public AIGraphNode GetNodeFromConnection(AIGraphConnection connection)
	{
		return connection.a == this ? connection.b : connection.a;
	}
}
