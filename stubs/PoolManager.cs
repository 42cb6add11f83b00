// Replacement for PathologicalGames' PoolManager: named pools that reuse despawned instances of their prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
	public static class PoolManager {
		public static Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour {
		public string poolName;
		public Transform[] prefabs;
		List<Transform> despawned = new List<Transform>();

		void Awake() {
			PoolManager.Pools[poolName] = this;
		}

		public Transform Spawn(string prefabName) {
			Transform instance = despawned.Find(t => t.name == prefabName);
			if (instance) {
				despawned.Remove(instance);
			} else {
				instance = Instantiate(System.Array.Find(prefabs, t => t.name == prefabName).gameObject).transform;
				instance.name = prefabName;
				instance.parent = transform;
			}
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance) {
			instance.gameObject.SetActive(false);
			despawned.Add(instance);
		}
	}
}
