/*
 * An edge between two graph nodes whose cost is their distance. Assigning either end through a or
 * b recomputes the cost once both ends are set, and Start recomputes it as well.
 */
using UnityEngine;

public class AIGraphConnection : MonoBehaviour {
	public AIGraphNode _a;
	public AIGraphNode _b;
	public float cost;
	
	/// <summary>
	/// Null arguments leave an end unset because the setters ignore null.
	/// </summary>
	public AIGraphConnection(AIGraphNode a_, AIGraphNode b_) {
		a = a_;
		b = b_;
	}
	
	public AIGraphNode a {
		get {
			return _a;
		}
		set {
			if(value!=null) {
				_a = value;
				
				if(_b!=null) {
					cost = CalculateCost();
				}
			}
		}
	}
	
	public AIGraphNode b {
		get {
			return _b;
		}
		set {
			if(value!=null) {
				_b = value;
				
				if(_a!=null) {
					cost = CalculateCost();
				}
			}
		}
	}
	
	/// <summary>
	/// Both ends must be set; Start calls this because _a and _b can be filled directly, bypassing
	/// the setters.
	/// </summary>
	protected float CalculateCost() {
		return Vector3.Distance(_a.position, _b.position);
	}
	
	// Use this for initialization
	void Start () {
		cost = CalculateCost();
	}
}
