/*
 * Spawns its loot as a child and, while rumbling, keeps a sound playing and eases position,
 * rotation and scale toward random targets that each Rumble call refreshes. Repeated Rumble calls
 * also speed up the easing until StopRumble resets it.
 */
using UnityEngine;

public class LootBox : MonoBehaviour {
	Vector3 startPos;
	public GameObject lootPrefab;
	Vector3 targetPos;
	Quaternion targetRot;
	Vector3 targetScale;

	bool rumbling;
	AudioSource audioSource;

	float rumbleSpeed = 0.2f;

	void Awake() {
		startPos = transform.position;
		audioSource = GetComponent<AudioSource>();

		GameObject loot = Instantiate(lootPrefab, transform.position, transform.rotation);
		loot.transform.parent = transform;
	}

	void Update() {
		if (rumbling) {
			if (!audioSource.isPlaying) {
				// Restarts the sound whenever it finishes, so it keeps playing for the whole
				// rumble.
				audioSource.Play();
			}
			transform.localPosition = Vector3.Slerp(transform.localPosition, targetPos, rumbleSpeed * Time.deltaTime);
			transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRot, rumbleSpeed * Time.deltaTime);
			transform.localScale = Vector3.Slerp(transform.localScale, targetScale, rumbleSpeed * Time.deltaTime);
		}
	}

	public void Rumble() {
		rumbling = true;
		rumbleSpeed += Time.deltaTime * 7.5f;
		targetPos = startPos + Random.insideUnitSphere * 0.1f;
		targetRot = Random.rotation;
		targetScale = Vector3.one * Random.Range(0.85f, 1.1f);
	}

	public void StopRumble() {
		if (rumbling) {
			audioSource.Stop();
			rumbling = false;
			rumbleSpeed = 0.2f;
		}
	}
}
