/*
 * Finds a route between two graph nodes with an A*-style search and returns the positions after
 * the start up to the end. Open is kept ordered by estimatedTotalCost, so its head is expanded
 * next, and expanded nodes move to Close. Search data (costFromStart, estimatedTotalCost,
 * previousNodeConnection) is written onto the nodes themselves, so searches on one graph share
 * that state and must not overlap. Disabled connections stay usable but cost 1000 times more, and
 * the out values report their use.
 */
using UnityEngine;
using System.Collections.Generic;

class AIAstar : MonoBehaviour {
	public delegate float Heuristic(AIGraphNode a, AIGraphNode b);
	
	/// <summary>
	/// Returns an empty list when either end is null or end is never reached; the start position is
	/// never part of the result.
	/// </summary>
	public static List<Vector3> CalculatePath(AIGraphNode start, AIGraphNode end, Heuristic heuristic_, out int disabledConnections, out int firstInvalidNode) {
		List<Vector3> path = new List<Vector3>();
		disabledConnections = 0;
		firstInvalidNode = -1;//-1 if no invalid node
		
		if(start == null || end == null)
			return path;
			
		List<AIGraphNode> Open = new List<AIGraphNode>();
		List<AIGraphNode> Close = new List<AIGraphNode>();
		Open.Add(start);
		
		// Only the start's cost is reset here; each other node gets fresh values the first time it
		// is reached.
		start.costFromStart = 0;
		
		//use the default heuristic if no one is passed to the algorithm
		Heuristic heuristic = heuristic_ == null ? DefaultHeuristic : heuristic_;
		
		AIGraphNode current = null;
		while(Open.Count>0) {
			// Open is sorted on insertion, so index 0 holds the lowest estimate.
			current = Open[0];
			
			if(current == end) {
				break;
			}
			
			for(int i=0; i<current.neighbours.Count; ++i) {
				AIGraphConnection connection = current.neighbours[i];
				
				float connectionFactor = 1;
				
				if(!connection.enabled) {
					// A disabled connection is not skipped but made 1000 times as costly, so a
					// cost of 2 becomes 2000 and cheaper routes win when they exist.
					connectionFactor = 1000;
				}
				
				AIGraphNode neighbour = current.GetNodeFromConnection(connection);
				
				float costFromStart = current.costFromStart + connection.cost*connectionFactor;
				float estimatedTotalCost = float.MaxValue;
				
				//check if the neighbour is already generated
				if(Close.Contains(neighbour)) {
					//there is a node in the closed list that is the same as the neighbour! 
					AIGraphNode node = null;
					bool isCloserThanNeighbour = false;
					for(int k=0; k<Close.Count; ++k) {
						AIGraphNode n = Close[k];
						if(n == neighbour) {
							node = n;
							// A stored cost equal to or below the new one keeps the old route, and
							// this neighbour is skipped.
							if(n.costFromStart <= costFromStart) {
								//the generated node is better than the neighbour
								isCloserThanNeighbour = true;
							}
							break;
						}
					}
					
					if(isCloserThanNeighbour) {
						//ignore the node
						continue;
					}
					
					//remove the old node
					Close.Remove(node);
					
					//we replace the old obsolete node with the neighbour
					node.costFromStart = current.costFromStart;
					estimatedTotalCost = costFromStart + heuristic(neighbour, end);
				} else if(Open.Contains(neighbour)) {
					//there is a node in the open list that is the same as the neighbour!
					bool isCloserThanNeighbour = false;
					for(int k=0; k<Open.Count; ++k) {
						AIGraphNode node = Open[k];
						if(node == neighbour) {
							// Equal cost keeps the existing entry, so ties never replace a
							// recorded route.
							if(node.costFromStart <= costFromStart) {
								//the generated node is better than the neighbour
								isCloserThanNeighbour = true;
							}
							break;
						}
					}
					
					if(isCloserThanNeighbour) {
						//ignore the node
						continue;
					}
					
					//we update the cost to reach the node
					estimatedTotalCost = costFromStart + heuristic(neighbour, end);
					Open.Remove(neighbour);
				} else {
					//add to the Open list
					estimatedTotalCost = costFromStart + heuristic(neighbour, end);
				}
				
				// For a newly reached node the estimate is cost so far plus heuristic, for example
				// 3 + 4 = 7; the recorded connection lets the route be rebuilt backwards from end.
				neighbour.estimatedTotalCost = estimatedTotalCost;
				neighbour.costFromStart = costFromStart;
				neighbour.previousNodeConnection = connection;
				
				//add the node by an ordered method
				if(!Open.Contains(neighbour)) {
					// Linear insertion keeps Open ordered, with equal estimates placed after
					// existing ones: inserting 7 into [5, 7, 9] gives [5, 7, 7, 9].
					int index = 0;
					for(; index<Open.Count; ++index) {
						AIGraphNode node = Open[index];
						if(node.estimatedTotalCost>neighbour.estimatedTotalCost) {
							break;
						}
					}
	
					Open.Insert(index, neighbour);
				}
			}
			
			//delete the generated node
			Open.Remove(current);
			//add the node to the closed list, the neighbours will not reference to this 
			Close.Add(current);
		}
		
		// A failed search counts as one, so a nonzero result means the search failed, the start is
		// disabled or the route crosses a disabled connection.
		disabledConnections = current != end ? 1 : 0;
		
		if(current == end) {
			disabledConnections += (!start.enabled) ? 1 : 0;
			
			//current point all the way up to the start
			while (current != start) {
				// Walking backwards overwrites firstInvalidNode at each disabled link, so it ends
				// on the one nearest the start.
				if(!current.previousNodeConnection.enabled) {
					disabledConnections++;
					
					firstInvalidNode = path.Count;
				}
				
				path.Insert(0, current.position);
				current = current.GetNodeFromConnection(current.previousNodeConnection); // go to the previous node
			}
			
			// Example: for final path [N1, N2, N3] with the link into N2 disabled, the stored
			// count is 1 and this gives 3 - 1 = 2.
			firstInvalidNode = firstInvalidNode < 0 ? -1 : path.Count - firstInvalidNode;
		}
		
		return path;
	}

	/// <summary>
	/// Straight-line distance, which matches the default cost AIGraphConnection computes for an
	/// edge.
	/// </summary>
	public static float DefaultHeuristic(AIGraphNode a, AIGraphNode b) {
		return Vector3.Distance(a.position, b.position);
	}
}
