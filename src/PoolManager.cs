using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hands out inactive instances of Prefab, making a new one when all are in use. The caller activates it.
/// </summary>
public class PoolManager : MonoBehaviour {
	public GameObject Prefab;
	List<GameObject> pooled = new List<GameObject>();

	public T GetPooledComponent<T>() where T : Component {
		var free = pooled.FirstOrDefault(p => !p.activeSelf);
		if (free == null) {
			free = Instantiate(Prefab, transform);
			free.SetActive(false);
			pooled.Add(free);
		}
		return free.GetComponent<T>();
	}
}
