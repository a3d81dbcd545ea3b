using UnityEngine;
using Xunit;

public class SteeringTests
{
	public SteeringTests()
	{
		EngineHost.Reset();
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
		seek.callOnArrive = () => { arrived = true; agent.Stop(); };
		agent.steeringAlgorithm = seek;
		agent.faceMovementDirection = false;
		agent.Play();

		EngineHost.RunSeconds(6f);

		Assert.True(arrived);
		Assert.True(Vector3.Distance(go.transform.position, seek.targetPos) < 1.5f);
	}
}
