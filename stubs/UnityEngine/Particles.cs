// Stand-in for the Unity engine (legacy particles): a data holder written from the project's callers; nothing is emitted.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
