// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Particles: a system counts what it emits and holds its settings.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public Color startColor = Color.white;

		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Clear()
		{
			particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}
	}
}
