/*
 * Plays a clip, found by name, once at a world position: each call makes a new object with an
 * AudioSource and destroys it after the clip's length.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public static AudioManager Instance;

	public AudioClip[] clips;

	void Awake() {
		Instance = this;
	}

	public void PlaySound(string name, Vector3 position, float volume = 1, float pitch = 1) {
		AudioClip clip = System.Array.Find(clips, c => c.name == name);
		GameObject sound = new GameObject("Sound " + name);
		sound.transform.position = position;
		AudioSource source = sound.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		// Removed once the clip has played.
		Destroy(sound, clip.length);
	}
}
