/*
 * Tests the pathfinding, steering, decision-tree, state and condition components against the
 * static engine host. Build lays out a graph from a short text spec. Path calls
 * AIAstar.CalculatePath through reflection and reads its two output counts back. The remaining
 * tests wire components together, step EngineHost by frames or seconds, and then assert on
 * positions, flags and counts. Each test starts from a reset world, and layer 8 is named before
 * any wall is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class AITests
{
	/// <summary>
	/// xUnit creates a new instance for every test, so the static world is reset before each one.
	/// Walls from Wall go on layer 8, which is named here.
	/// </summary>
	public AITests()
	{
		EngineHost.Reset();
		EngineHost.SetLayer(8, "PathPreprocessor");
	}

	/// <summary>
	/// Maps each one-letter name used in Build to its component. Names searches these maps by
	/// position, so two nodes at the same point would both report the first match.
	/// </summary>
	Dictionary<string, AIGraphNode> node = new Dictionary<string, AIGraphNode>();
	Dictionary<string, AIGraphConnection> link = new Dictionary<string, AIGraphConnection>();

	// Nodes "S:0,0 A:1,2" under a Graph; links "SA" as connections from the first node (a) to the second (b), listed by both.
	void Build(string nodes, string links)
	{
		// The root stays inactive until every node and connection is parented and wired, then
		// activating it and running one frame lets the components start with their neighbour lists
		// already complete.
		GameObject root = new GameObject("Graph");
		root.SetActive(false);
		root.AddComponent<Graph>();
		foreach (string s in nodes.Split(' '))
		{
			// Splitting on both ':' and ',' turns "A:1,2" into ["A", "1", "2"], so that node sits
			// at (1, 2, 0).
			string[] p = s.Split(':', ',');
			GameObject g = new GameObject(p[0]);
			g.transform.parent = root.transform;
			g.transform.position = new Vector3(float.Parse(p[1]), float.Parse(p[2]), 0);
			node[p[0]] = g.AddComponent<AIGraphNode>();
		}
		foreach (string s in links.Split(' '))
		{
			// The first character is end a and the rest is end b, so "CS" runs from C to S.
			// Because both nodes add the connection to their neighbours, a search can cross it
			// from either end.
			AIGraphConnection c = link[s] = new GameObject(s).AddComponent<AIGraphConnection>();
			c.transform.parent = root.transform;
			c._a = node[s.Substring(0, 1)];
			c._b = node[s.Substring(1)];
			c._a.neighbours.Add(c);
			c._b.neighbours.Add(c);
		}
		root.SetActive(true);
		EngineHost.RunFrames(1);
	}

	/// <summary>
	/// AIAstar is looked up by name in the assembly that holds Graph. Its static CalculatePath is
	/// invoked with an argument array, and the two by-ref outputs are read back from slots 3 and 4
	/// after the call. A heuristic lambda is rebuilt as the nested Heuristic delegate type, and a
	/// null heuristic is passed as null.
	/// </summary>
	static List<Vector3> Path(AIGraphNode start, AIGraphNode end, out int disabled, out int firstInvalid, Func<AIGraphNode, AIGraphNode, float> h = null)
	{
		Type astar = typeof(Graph).Assembly.GetType("AIAstar");
		object[] args = { start, end, h == null ? null : Delegate.CreateDelegate(astar.GetNestedType("Heuristic"), h.Target, h.Method), 0, 0 };
		// Running the search on a worker task with a 3 s wait turns a search that never ends into
		// a failed assertion instead of a hung test run. If the invoke throws, run.Result rethrows
		// it.
		Task<object> run = Task.Run(() => astar.GetMethod("CalculatePath").Invoke(null, args));
		Assert.True(run.Wait(3000), "CalculatePath never returned");
		disabled = (int)args[3];
		firstInvalid = (int)args[4];
		return (List<Vector3>)run.Result;
	}

	string Names(List<Vector3> path)
	{
		// Turns each path point back into a node letter by comparing positions with the tolerant
		// Vector3 ==. A point that matches no node, such as a goal appended by OptimizePath, makes
		// First throw.
		return string.Join(" ", path.Select(p => node.First(kv => kv.Value.position == p).Key));
	}

	/// <summary>
	/// Gives a unit box collider on layer 8 at the given point; callers scale it when they need a
	/// bigger obstacle.
	/// </summary>
	static GameObject Wall(Vector3 at)
	{
		GameObject wall = new GameObject("Wall");
		wall.layer = 8;
		wall.transform.position = at;
		wall.AddComponent<BoxCollider>();
		return wall;
	}

	/// <summary>
	/// The square S(0,0), C(0,4), D(4,0), E(4,4) with DE disabled and a 3×3 wall over (0.5..3.5,
	/// 0.5..3.5) leaves S–C–E as the route. The value y − x is 4 at C and −4 at D, so a peak above
	/// 3.5 shows the agent passed by C rather than D.
	/// </summary>
	[Fact]
	public void AgentFollowsTheAStarRouteAroundAWallToItsGoal()
	{
		Build("S:0,0 C:0,4 D:4,0 E:4,4", "SC CE SD DE");
		link["DE"].enabled = false;
		Wall(new Vector3(2, 2, 0)).transform.localScale = new Vector3(3, 3, 1);
		GameObject go = new GameObject("Agent");
		go.transform.position = new Vector3(0.3f, -0.2f, 0);
		SteeringAgent agent = go.AddComponent<SteeringAgent>();
		agent.useY = true;
		SteeringSeekPath follow = go.AddComponent<SteeringSeekPath>();
		follow.seekAlgorithm = go.AddComponent<SteeringSeek>();
		follow.arriveAlgorithm = go.AddComponent<SteeringArrive>();
		Vector3 goal = new Vector3(4.5f, 4.2f, 0);

		List<Vector3> route = Path(Graph.NodeClosestToPosition(go.transform.position), Graph.NodeClosestToPosition(goal), out int disabled, out int invalid);
		follow.path = Graph.OptimizePath(route, goal);
		agent.steeringAlgorithm = follow;
		agent.Play();
		float highest = 0;
		// The loop runs for at most 900 frames so that an agent which never arrives still ends the
		// test, which then fails on hasArrived.
		for (int i = 0; i < 900 && !follow.hasArrived; i++)
		{
			EngineHost.RunFrames(1);
			highest = Mathf.Max(highest, go.transform.position.y - go.transform.position.x);
		}

		Assert.Equal(0, disabled);
		Assert.True(follow.hasArrived);
		Assert.True(Vector3.Distance(goal, go.transform.position) < 0.15f, "at " + go.transform.position);
		Assert.True(highest > 3.5f, "never went by C");
		Assert.Equal(Vector3.zero, agent.velocity);
	}

	/// <summary>
	/// Costs are Euclidean: S→P→X would be 9 but PX is disabled. S→C→X→E is √34 + 5 + 1 ≈ 11.83,
	/// crossing CS and EX against their a→b order. S→Y→E is 2·√61 ≈ 15.62, and Z is a dead end. So
	/// the expected path is C X E, with the start left out.
	/// </summary>
	[Fact]
	public void AStarTakesTheCheapestRouteCrossingLinksEitherWay()
	{
		Build("S:0,0 P:5,0 C:5,3 X:9,0 Y:5,-6 Z:0,10 E:10,0", "SP CS SY SZ PX XC EX YE");
		link["PX"].enabled = false;
		List<Vector3> path = Path(node["S"], node["E"], out int disabled, out int invalid);
		Assert.Equal("C X E", Names(path));
		Assert.Equal(0, disabled);
		Assert.Equal(-1, invalid);
	}

	/// <summary>
	/// Edge costs are SA = AC ≈ 3.606, SB = BC ≈ 2.062, SD = DE ≈ 5.504 and CE = 6. The heuristic
	/// is 8 at B and 0 elsewhere, and B's true distance to E is about 8.062. A reaches C first at
	/// about 7.21 and D reaches E at about 11.01. B is expanded last and reaches C at about 4.12,
	/// so the closed node C must be reopened to find B C E at about 10.12.
	/// </summary>
	[Fact]
	public void AStarReopensANodeAnAdmissibleHeuristicReachedTooDearly()
	{
		Build("S:0,0 A:2,3 B:2,0.5 C:4,0 D:5,-2.3 E:10,0", "CE SA SB AC BC SD DE");
		List<Vector3> path = Path(node["S"], node["E"], out int disabled, out int invalid, (a, b) => a == node["B"] ? 8f : 0f);
		Assert.Equal("B C E", Names(path));
	}

	/// <summary>
	/// The start node S and the link AB are both disabled, and the test still expects the path A B
	/// E with a disabled count of 2 and a firstInvalid of 2. For the unreachable Z it expects an
	/// empty path, a count of 1 and −1, and a null end also gives an empty path.
	/// </summary>
	[Fact]
	public void AStarCountsDisabledLinksAndFailsOnUnreachableOrMissingEnds()
	{
		Build("S:0,0 A:1,0 B:2,0 E:3,0 Z:9,9", "SA AB BE");
		link["AB"].enabled = false;
		node["S"].enabled = false;
		Assert.Equal("A B E", Names(Path(node["S"], node["E"], out int disabled, out int invalid)));
		Assert.Equal(2, disabled);
		Assert.Equal(2, invalid);

		Assert.Empty(Path(node["S"], node["Z"], out disabled, out invalid));
		Assert.Equal(1, disabled);
		Assert.Equal(-1, invalid);
		Assert.Empty(Path(node["S"], null, out disabled, out invalid));
	}

	/// <summary>
	/// The wired link AB spans (0,0)–(3,4), which gives a 3-4-5 cost of 5. The new connection is
	/// set through the a and b properties, not _a and _b, and has cost 0 while b is unset.
	/// </summary>
	[Fact]
	public void ConnectionCostIsTheDistanceOfItsEnds()
	{
		Build("A:0,0 B:3,4 C:3,0", "AB");
		Assert.Equal(5, link["AB"].cost, 4);
		AIGraphConnection c = new GameObject("AC").AddComponent<AIGraphConnection>();
		c.a = node["A"];
		Assert.Equal(0, c.cost);
		c.b = node["C"];
		Assert.Equal(3, c.cost, 4);
	}

	[Fact]
	public void GraphFindsTheNearestNodeAndCutsPathsWhereTheLineIsClear()
	{
		Build("A:0,0 B:5,0 C:9,9", "AB");
		Assert.Same(node["B"], Graph.NodeClosestToPosition(new Vector3(4, 1, 0)));
		node["B"].enabled = false;
		Assert.Same(node["A"], Graph.NodeClosestToPosition(new Vector3(4, 1, 0), true));

		// The unit wall covers (1.5..2.5, 1.5..2.5). The line from (0,0) to (3,1) only reaches y ≈
		// 0.83 by x = 2.5, so (1,0) and (3,0) are dropped. The line from (3,1) to the goal (3,5)
		// stays at x = 3, so (3,3) is dropped as well and the goal is appended.
		Wall(new Vector3(2, 2, 0));
		List<Vector3> points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 1, 0), new Vector3(3, 3, 0) };
		Assert.Equal(new[] { points[0], points[3], new Vector3(3, 5, 0) }, Graph.OptimizePath(points, new Vector3(3, 5, 0)));
		Assert.Equal(new[] { Vector3.zero, Vector3.one }, Graph.OptimizePath(new List<Vector3> { Vector3.zero }, Vector3.one));
	}

	/// <summary>
	/// An empty path must give zero steering, and a one-point path must make arrive the active
	/// algorithm straight away, with no seek leg before it.
	/// </summary>
	[Fact]
	public void SeekPathArrivesOnASinglePointAndStaysStillWithNone()
	{
		GameObject go = new GameObject("Agent");
		SteeringAgent agent = go.AddComponent<SteeringAgent>();
		SteeringSeekPath follow = go.AddComponent<SteeringSeekPath>();
		follow.seekAlgorithm = go.AddComponent<SteeringSeek>();
		follow.arriveAlgorithm = go.AddComponent<SteeringArrive>();
		follow.path = new List<Vector3>();
		Assert.Equal(Vector3.zero, follow.LinearSteering(agent));
		follow.path = new List<Vector3> { new Vector3(0, 0, 3) };
		Assert.Same(follow.arriveAlgorithm, follow.activeAlgorithm);
		agent.steeringAlgorithm = follow;
		agent.Play();
		EngineHost.RunSeconds(8f);
		Assert.True(follow.hasArrived);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 3), go.transform.position) < 0.1f);
	}

	static T Add<T>(GameObject parent) where T : Component
	{
		GameObject g = new GameObject(typeof(T).Name);
		g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	static DecisionTreeAction Leaf(GameObject parent, IAction action)
	{
		DecisionTreeAction leaf = Add<DecisionTreeAction>(parent);
		leaf.action = action;
		return leaf;
	}

	[Fact]
	public void DecisionTreeAgentStartsTheAgentThenActsOnItsSpeed()
	{
		GameObject root = new GameObject("Enemy");
		root.SetActive(false);
		SteeringAgent agent = root.AddComponent<SteeringAgent>();
		DecisionTreeAgent brain = root.AddComponent<DecisionTreeAgent>();
		BinaryDecisionTreeNode fast = Add<BinaryDecisionTreeNode>(root);
		fast.condition = Add<ConditionAgentSpeed>(root);
		ActionActivateGameObject show = Add<ActionActivateGameObject>(root);
		show.objectToActivate = new GameObject("Alarm");
		show.objectToActivate.SetActive(false);
		ActionAdapterSteeringBehaviour run = Add<ActionAdapterSteeringBehaviour>(root);
		run.agent = agent;
		run.steeringAlgorithm = root.AddComponent<SteeringForward>();
		fast.trueNode = Leaf(root, show);
		fast.falseNode = Leaf(root, run);
		brain.rootNode = fast;
		root.SetActive(true);

		EngineHost.RunFrames(1);
		Assert.False(agent.isStopped);
		Assert.False(show.objectToActivate.activeSelf);
		EngineHost.RunSeconds(0.5f);
		Assert.True(show.objectToActivate.activeSelf);

		// With the true branch removed and the agent still fast, the alarm stays off, so a null
		// branch is expected to do nothing.
		fast.trueNode = null;
		show.objectToActivate.SetActive(false);
		EngineHost.RunFrames(1);
		Assert.False(show.objectToActivate.activeSelf);
	}

	[Fact]
	public void DecideAndActRunsTheChosenActionOnce()
	{
		// The tree is run only by the explicit Act call: ConditionEnemyVulnerable has no enemy and
		// is expected to be false, so the Shield is hidden. Re-showing it and running two frames
		// checks that nothing runs the tree again on its own.
		GameObject root = new GameObject("Root");
		ActionDecideAndAct decide = root.AddComponent<ActionDecideAndAct>();
		BinaryDecisionTreeNode node = Add<BinaryDecisionTreeNode>(root);
		node.condition = Add<ConditionEnemyVulnerable>(root);
		ActionActivateGameObject hide = Add<ActionActivateGameObject>(root);
		hide.objectToActivate = new GameObject("Shield");
		hide.shouldActivate = false;
		node.falseNode = Leaf(root, hide);
		decide.rootNode = node;
		decide.Act();
		Assert.False(hide.objectToActivate.activeSelf);
		hide.objectToActivate.SetActive(true);
		EngineHost.RunFrames(2);
		Assert.True(hide.objectToActivate.activeSelf);
	}

	[Fact]
	public void StatesChangeOnAPlayerInTheirTriggerAndOnAnEventTrigger()
	{
		GameObject boss = new GameObject("Boss");
		boss.SetActive(false);
		SteeringAgent agent = boss.AddComponent<SteeringAgent>();
		Animator animator = boss.AddComponent<Animator>();
		State idle = boss.AddComponent<State>();
		State chase = boss.AddComponent<State>();
		chase.enabled = false;
		GameObject player = new GameObject("Player");
		player.transform.position = new Vector3(20, 0, 0);
		player.AddComponent<BoxCollider>();
		GameObject zone = new GameObject("Zone");
		zone.transform.parent = boss.transform;
		zone.AddComponent<BoxCollider>().isTrigger = true;
		ConditionEntityOnTrigger seen = zone.AddComponent<ConditionEntityOnTrigger>();
		seen.objectToCheck = player;

		StateTransition spot = Add<StateTransition>(boss);
		spot.condition = seen;
		spot.targetState = chase;
		spot.animator = animator;
		spot.hashedTriggerName = Animator.StringToHash("Chase");
		ActionAdapterSteeringBehaviour hunt = Add<ActionAdapterSteeringBehaviour>(boss);
		hunt.agent = agent;
		SteeringSeek seek = boss.AddComponent<SteeringSeek>();
		seek.target = player.transform;
		hunt.steeringAlgorithm = seek;
		spot.action = hunt;
		idle.transitions = new StateTransition[] { spot };
		StateTransitionTriggerable lose = Add<StateTransitionTriggerable>(boss);
		lose.targetState = idle;
		chase.transitions = new StateTransition[] { lose };
		boss.SetActive(true);

		EngineHost.RunFrames(10);
		Assert.True(idle.enabled);
		player.transform.position = Vector3.zero;
		EngineHost.RunFrames(3);
		Assert.False(idle.enabled);
		Assert.True(chase.enabled);
		Assert.True(animator.GetBool(Animator.StringToHash("Chase")));
		Assert.False(agent.isStopped);
		// The zone reads as null, so it has been destroyed after firing. oneTimeOnly is left at
		// its default here, while the next test sets it false and expects the zone to survive.
		Assert.True(zone == null);

		EngineHost.RunFrames(5);
		Assert.True(chase.enabled);
		// The triggerable transition fires only on this call, so chase is expected to stay on for
		// the five frames before it.
		lose.Trigger();
		EngineHost.RunFrames(1);
		Assert.True(idle.enabled);
		Assert.False(chase.enabled);
	}

	[Fact]
	public void ConditionsReadAgentSpeedRealMovementEntitiesByClassAndVulnerability()
	{
		GameObject root = new GameObject("Enemy");
		SteeringAgent agent = root.AddComponent<SteeringAgent>();
		ConditionAgentSpeed speed = Add<ConditionAgentSpeed>(root);
		EngineHost.RunFrames(1);
		agent.velocity = new Vector3(2, 0, 0);
		Assert.False(speed.Test());
		agent.Play();
		Assert.True(speed.Test());
		agent.Stop();
		speed.UseRealMovement(true);
		EngineHost.RunFrames(1);
		Assert.False(speed.Test());
		root.transform.position += new Vector3(0.1f, 0, 0);
		EngineHost.RunFrames(1);
		Assert.True(speed.Test());

		// The copter's collider is inside the zone at the origin, but it passes only once it
		// carries a Gyrocopter component. With oneTimeOnly false the check repeats, so moving out
		// hides the alert again on the next frame.
		EngineHost.frameDeltaTime = 0.02f;
		GameObject zone = new GameObject("Zone");
		zone.AddComponent<BoxCollider>().isTrigger = true;
		ConditionEntityOnTrigger inside = zone.AddComponent<ConditionEntityOnTrigger>();
		inside.className = "Gyrocopter";
		inside.oneTimeOnly = false;
		BinaryDecisionTreeNode check = Add<BinaryDecisionTreeNode>(zone);
		zone.AddComponent<DecisionTreeAgent>().rootNode = check;
		check.condition = inside;
		ActionActivateGameObject show = Add<ActionActivateGameObject>(zone), hide = Add<ActionActivateGameObject>(zone);
		show.objectToActivate = hide.objectToActivate = new GameObject("Alert");
		hide.shouldActivate = false;
		check.trueNode = Leaf(zone, show);
		check.falseNode = Leaf(zone, hide);
		GameObject copter = new GameObject("Copter");
		copter.transform.position = new Vector3(0, 5, 0);
		copter.AddComponent<BoxCollider>();
		EngineHost.RunFrames(2);
		Assert.False(show.objectToActivate.activeSelf);
		copter.transform.position = Vector3.zero;
		EngineHost.RunFrames(2);
		Assert.False(show.objectToActivate.activeSelf);
		Gyrocopter gyrocopter = copter.AddComponent<Gyrocopter>();
		EngineHost.RunFrames(3);
		Assert.True(show.objectToActivate.activeSelf);
		Assert.True(zone != null);
		copter.transform.position = new Vector3(0, 5, 0);
		EngineHost.RunFrames(1);
		Assert.False(show.objectToActivate.activeSelf);

		// Vulnerability follows the enemy's damageable: true until Defeat, and false after it.
		ConditionEnemyVulnerable vulnerable = Add<ConditionEnemyVulnerable>(root);
		vulnerable.enemy = gyrocopter;
		gyrocopter.damageable = copter.AddComponent<EnemyDamageable>();
		Assert.True(vulnerable.Test());
		gyrocopter.damageable.Defeat();
		Assert.False(vulnerable.Test());
	}
}
