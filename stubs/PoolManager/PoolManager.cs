// Stand-in for PathologicalGames PoolManager: spawn pools that reuse instances of Resources/<pool>/<name> prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static SpawnPoolsDict Pools { get; } = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		// A pool lives on a GameObject of the current scene, made again once a scene change destroyed it.
		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (!pools.TryGetValue(key, out pool) || !pool)
				{
					// Unlike PoolManager, where a pool must be created before it is looked up, any
					// name makes a new pool in this stub.
					pool = new GameObject(key).AddComponent<SpawnPool>();
					pool.poolName = key;
					pools[key] = pool;
				}
				return pool;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		class Item
		{
			public Transform t;
			public string prefab;
			public bool spawned;
			public int serial;
		}

		internal string poolName;
		List<Item> items = new List<Item>();

		Item Spawned(Transform t)
		{
			return items.Find(i => i.spawned && i.t == t && t);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			items.RemoveAll(i => !i.t);
			Item it = items.Find(i => !i.spawned && i.prefab == prefabName);
			if (it == null)
			{
				// Prefabs load on first use from Resources by pool and prefab name, while a real
				// SpawnPool spawns only the prefabs it was set up with.
				GameObject prefab = Resources.Load<GameObject>(poolName + "/" + prefabName);
				if (!prefab) throw new ArgumentException("SpawnPool " + poolName + " has no prefab " + prefabName);
				it = new Item { t = Instantiate(prefab).transform, prefab = prefabName };
				items.Add(it);
			}
			it.spawned = true;
			it.serial++;
			it.t.parent = transform;
			it.t.position = pos;
			it.t.rotation = rot;
			it.t.gameObject.SetActive(true);
			return it.t;
		}

		public Transform Spawn(string prefabName)
		{
			return Spawn(prefabName, Vector3.zero, Quaternion.identity);
		}

		public Transform Spawn(string prefabName, float despawnSeconds)
		{
			Transform t = Spawn(prefabName);
			Despawn(t, despawnSeconds);
			return t;
		}

		public void Despawn(Transform instance)
		{
			Item it = Spawned(instance);
			if (it == null) return;
			it.spawned = false;
			instance.gameObject.SetActive(false);
			instance.parent = transform;
		}

		public void Despawn(Transform instance, float seconds)
		{
			Item it = Spawned(instance);
			if (it != null) StartCoroutine(DespawnLater(it, it.serial, seconds));
		}

		IEnumerator DespawnLater(Item it, int serial, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			// Only the same spawn: not one that was despawned and spawned again meanwhile.
			if (it.spawned && it.serial == serial) Despawn(it.t);
		}

		public bool IsSpawned(Transform instance)
		{
			return Spawned(instance) != null;
		}
	}
}
