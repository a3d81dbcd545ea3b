// Plain stand-in for UnityEngine, written from this project's calls.
// ParticleSystem: keeps its settings; Play/Stop only mark it playing (for its duration unless it loops).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public float startDelay;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		float endTime = float.NegativeInfinity;

		public bool isPlaying { get { return Time.time < endTime; } }

		public void Play()
		{
			endTime = loop ? float.PositiveInfinity : Time.time + startDelay + duration + startLifetime;
		}

		public void Stop()
		{
			endTime = float.NegativeInfinity;
		}
	}
}
