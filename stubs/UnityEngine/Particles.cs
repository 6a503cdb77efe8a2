// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Particles: a system holds whether it emits; nothing is emitted or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}

		public void Emit(int count)
		{
		}
	}
}
