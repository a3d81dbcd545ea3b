/*
 * Tests for the steering agents and steering algorithms. Each test places an agent at a given
 * point and attaches algorithms to it. It then either runs the engine clock and checks position,
 * velocity and facing, or calls `LinearSteering` / `LinearSteering2D` directly and compares the
 * returned vector. `Near` compares vectors by distance, with a tolerance that is 0.01 unless a
 * test passes another.
 */
using UnityEngine;
using Xunit;

public class SteeringTests
{
	public SteeringTests()
	{
		EngineHost.Reset();
	}

	static T Agent<T>(Vector3 at) where T : SteeringAgent
	{
		GameObject go = new GameObject("Agent");
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Passes when the two vectors are closer than `tolerance`; the message shows both values on
	/// failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void SeekAgentReachesItsTarget()
	{
		GameObject go = new GameObject("Agent");
		SteeringAgent agent = go.AddComponent<SteeringAgent>();
		SteeringSeek seek = go.AddComponent<SteeringSeek>();
		seek.targetPos = new Vector3(10, 0, 0);
		seek.radius = 0.5f;
		bool arrived = false;
		// The arrive callback records the arrival and stops the agent, so it does not keep moving
		// past the target.
		seek.callOnArrive = () => { arrived = true; agent.Stop(); };
		agent.steeringAlgorithm = seek;
		agent.faceMovementDirection = false;
		agent.Play();

		EngineHost.RunSeconds(6f);

		Assert.True(arrived);
		Assert.True(Vector3.Distance(go.transform.position, seek.targetPos) < 1.5f);
	}

	[Fact]
	public void AgentClampsAccelerationCapsSpeedMovesFlatFacingItsWayAndStops()
	{
		SteeringAgent agent = Agent<SteeringAgent>(Vector3.zero);
		agent.maxSpeed = 3;
		SteeringSeek seek = agent.gameObject.AddComponent<SteeringSeek>();
		// The target also lies along y, but the agent is expected to move only along x and face 90
		// degrees about y. The calls to `Play` are repeated so the test also covers what a second
		// start does.
		seek.targetPos = new Vector3(300, 400, 0);
		WeightedBlendedSteering blend = agent.gameObject.AddComponent<WeightedBlendedSteering>();
		blend.algorithms.Add(new WeightedBlendedSteering.SteeringAndWeight { algorithm = seek, weight = 2 });
		agent.steeringAlgorithm = blend;
		agent.Play();
		agent.Play();

		EngineHost.RunFrames(6);
		// Six frames in, the velocity is expected to be 0.3 along x, well under the `maxSpeed` of
		// 3 that it is expected to reach after three seconds.
		Near(new Vector3(0.3f, 0, 0), agent.velocity, 0.002f);

		EngineHost.RunSeconds(3f);
		Near(new Vector3(3, 0, 0), agent.velocity);
		Vector3 p = agent.transform.position;
		Assert.True(p.x > 6 && Mathf.Abs(p.y) + Mathf.Abs(p.z) < 0.01f, "moved to " + p);
		Assert.Equal(90, agent.transform.eulerAngles.y, 0);

		agent.Stop();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Vector3.zero, agent.velocity);
		// After `Stop`, velocity is expected to be zero at once, and position drifts less than
		// 0.06.
		Near(p, agent.transform.position, 0.06f);
		agent.steeringAlgorithm = null;
		// With no algorithm, playing again is expected to keep the last facing.
		agent.Play();
		EngineHost.RunSeconds(1f);
		Assert.Equal(90, agent.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void ArriveSlowsDownAndStopsOnItsTarget()
	{
		SteeringAgent agent = Agent<SteeringAgent>(Vector3.zero);
		SteeringArrive arrive = agent.gameObject.AddComponent<SteeringArrive>();
		arrive.targetPos = new Vector3(0, 0, 6);
		agent.steeringAlgorithm = arrive;
		agent.Play();
		float furthest = 0;
		// Steps one frame at a time and keeps the largest z reached, so a brief overshoot past 6
		// would be caught even if the agent later settled back.
		for (int i = 0; i < 600; i++)
		{
			EngineHost.RunFrames(1);
			furthest = Mathf.Max(furthest, agent.transform.position.z);
		}
		Assert.True(furthest < 6.05f, "overshot to " + furthest);
		Near(arrive.targetPos, agent.transform.position, 0.05f);
		Assert.True(agent.velocity.magnitude < 0.1f);
	}

	[Fact]
	public void TargetSteeringsSeekFleePursueAndGather()
	{
		SteeringAgent agent = Agent<SteeringAgent>(Vector3.zero);
		SteeringAgent prey = Agent<SteeringAgent>(new Vector3(10, 0, 0));
		prey.velocity = new Vector3(0, 0, 2);
		GameObject go = agent.gameObject;

		SteeringFlee flee = go.AddComponent<SteeringFlee>();
		flee.target = prey.transform;
		// The prey is 10 units along +x, so fleeing is expected to point along -x with magnitude
		// 5.
		Near(new Vector3(-5, 0, 0), flee.LinearSteering(agent));

		SteeringPursue pursue = go.AddComponent<SteeringPursue>();
		pursue.pursueTarget = prey;
		// With the agent still, the expected aim is the prey's position plus 4 seconds of its
		// (0,0,2) velocity, giving (10,0,8). At agent speed 10 the aim shortens to (10,0,2). Both
		// are scaled to length 5.
		Near(new Vector3(10, 0, 8).normalized * 5, pursue.LinearSteering(agent));
		agent.velocity = new Vector3(10, 0, 0);
		Near(new Vector3(10, 0, 2).normalized * 5, pursue.LinearSteering(agent));

		SteeringCohesion cohesion = go.AddComponent<SteeringCohesion>();
		GameObject gone = new GameObject("Gone");
		cohesion.targets.Add(prey.gameObject);
		cohesion.targets.Add(new GameObject("Other"));
		cohesion.targets[1].transform.position = new Vector3(0, 0, 10);
		cohesion.targets.Add(gone);
		// The destroyed object is expected to be dropped from `targets`. The two remaining targets
		// average to (5,0,5), whose direction is (1,0,1) normalized.
		Object.Destroy(gone);
		EngineHost.RunFrames(1);
		Near(new Vector3(1, 0, 1).normalized, cohesion.LinearSteering(agent));
		Assert.Equal(2, cohesion.targets.Count);
	}

	[Fact]
	public void VelocitySteeringsFollowAxesMatchVelocityOscillateWanderAndBlend()
	{
		SteeringAgent agent = Agent<SteeringAgent>(Vector3.zero);
		SteeringAgent2D agent2D = Agent<SteeringAgent2D>(Vector3.zero);
		GameObject go = agent.gameObject;
		// A 90-degree turn about y points the 3D agent's forward along +x. For the 2D agent, a
		// 90-degree turn about z is expected to give steering along +y.
		agent.transform.eulerAngles = new Vector3(0, 90, 0);
		agent2D.transform.eulerAngles = new Vector3(0, 0, 90);

		SteeringForward forward = go.AddComponent<SteeringForward>();
		Near(new Vector3(5, 0, 0), forward.LinearSteering(agent));
		Near(new Vector3(0, 5, 0), forward.LinearSteering2D(agent2D));

		SteeringMatchVelocity match = go.AddComponent<SteeringMatchVelocity>();
		match.target = agent2D;
		agent2D.velocity = new Vector3(1, 0, 0);
		Near(new Vector3(2, 0, 0), match.LinearSteering(agent));
		agent2D.velocity = new Vector3(0, 0, -9);
		// A target velocity of (1,0,0) is expected to give (2,0,0). A target velocity of (0,0,-9)
		// is expected to give (0,0,-5), which is capped at length 5.
		Near(new Vector3(0, 0, -5), match.LinearSteering(agent));

		SteeringOscillate oscillate = go.AddComponent<SteeringOscillate>();
		oscillate.useLocalUp = false;
		EngineHost.RunFrames(30);
		// With `useLocalUp` off, the expected value is world up scaled by 2.5 times sin(2t).
		Near(Vector3.up * 2.5f * Mathf.Sin(Time.time * 2), oscillate.LinearSteering(agent));

		SteeringRandomMovement wander = go.AddComponent<SteeringRandomMovement>();
		Vector3 w = wander.LinearSteering(agent);
		Assert.True(w != Vector3.zero && w.magnitude <= 0.5f);
		Assert.True(wander.LinearSteering2D(agent2D).magnitude <= 0.5f);

		WeightedBlendedSteering blend = go.AddComponent<WeightedBlendedSteering>();
		blend.algorithms.Add(new WeightedBlendedSteering.SteeringAndWeight { algorithm = forward, weight = 2 });
		blend.algorithms.Add(new WeightedBlendedSteering.SteeringAndWeight { algorithm = match, weight = 0.5f });
		// Weighted sum: forward (5,0,0)×2 plus match (0,0,-5)×0.5 gives (10,0,-2.5).
		Near(new Vector3(10, 0, -2.5f), blend.LinearSteering(agent));
		Near(new Vector3(0, 10, 0), blend.LinearSteering2D(agent2D));
	}

	[Fact]
	public void Agent2DMovesOnTheXYPlaneAndFacesLeftOrRight()
	{
		SteeringAgent2D agent = Agent<SteeringAgent2D>(Vector3.zero);
		agent.useY = true;
		SteeringSeek seek = agent.gameObject.AddComponent<SteeringSeek>();
		seek.targetPos = new Vector3(6, 3, 0);
		seek.radius = 0.3f;
		seek.callOnArrive = agent.Stop;
		agent.steeringAlgorithm = seek;
		agent.Play();
		EngineHost.RunFrames(10);
		// Moving toward +x, the 2D agent is expected to turn 180 degrees about y. After the target
		// is moved to -x, it is expected to turn back to 0.
		Assert.Equal(180, agent.transform.eulerAngles.y, 0);

		EngineHost.RunSeconds(5f);
		Vector3 p = agent.transform.position;
		Assert.True(agent.isStopped);
		Near(new Vector3(6, 3, 0), p, 0.5f);

		seek.targetPos = new Vector3(-6, 3, 0);
		agent.Play();
		EngineHost.RunSeconds(2f);
		Assert.True(agent.transform.position.x < p.x);
		Assert.Equal(0, agent.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void PhysicsAgentPushesItsBodyWithOneLoopAndStopsPushing()
	{
		SteeringAgentPhysics2D agent = Agent<SteeringAgentPhysics2D>(Vector3.zero);
		Rigidbody2D body = agent.gameObject.AddComponent<Rigidbody2D>();
		SteeringSeek seek = agent.gameObject.AddComponent<SteeringSeek>();
		seek.targetPos = new Vector3(100, 0, 0);
		agent.maxSpeed = 100;
		agent.steeringAlgorithm = seek;
		agent.Play();

		EngineHost.RunSeconds(1f);
		// After one second the agent's own velocity is expected to be about 5.1 along x, and the
		// rigidbody is expected to be moving too.
		Assert.Equal(5.1f, agent.velocity.x, 2);
		Assert.True(body.velocity.x > 0 && agent.transform.position.x > 0);

		agent.Stop();
		Vector2 v = body.velocity;
		EngineHost.RunSeconds(1f);
		Assert.Equal(Vector3.zero, agent.velocity);
		// After `Stop`, the agent's velocity is zeroed, but the body's x velocity is expected to
		// stay as it was, so stopping ends the pushing without braking the body.
		Assert.Equal(v.x, body.velocity.x, 4);
	}

	[Fact]
	public void AdapterActionHandsItsAlgorithmToTheAgentAndStartsIt()
	{
		SteeringAgent agent = Agent<SteeringAgent>(Vector3.zero);
		ActionAdapterSteeringBehaviour adapter = new GameObject("Act").AddComponent<ActionAdapterSteeringBehaviour>();
		adapter.agent = agent;
		adapter.steeringAlgorithm = adapter.gameObject.AddComponent<SteeringForward>();
		// `Act` is expected to hand the forward algorithm to the agent and start it, moving it
		// more than one unit along z in a second.
		adapter.Act();
		EngineHost.RunSeconds(1f);
		Assert.False(agent.isStopped);
		Assert.True(agent.transform.position.z > 1);
	}
}
