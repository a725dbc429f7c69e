// Stands in for Unity's AudioSource and AudioClip: clips have only a name, nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip c, float volumeScale = 1) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1) { }
	}
}
