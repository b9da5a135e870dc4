/*
 * Creates prefab instances through the Zenject container, so each clone is injected; the name
 * overloads first load the prefab from Resources, and position and rotation are set after
 * creation.
 */
using UnityEngine;
using Zenject;

public class GameInstantiator {
	[Inject]
	DiContainer Container;
	
	/// <summary>
	/// Throws when nothing at that Resources path loads as a GameObject, including an asset of
	/// another type.
	/// </summary>
	GameObject load(string name) {
		var prefab = Resources.Load(name) as GameObject;
		if (prefab == null) {
			throw new System.SystemException("Trying to instantiate: " + name + ", but it was not found.");
		}
		return prefab;
	}

	public GameObject Instantiate(string name) {
		return Instantiate(load(name));
	}

	public GameObject Instantiate(string name, Vector3 position, Quaternion rotation) {
		return Instantiate(load(name), position, rotation);
	}

	public GameObject Instantiate(GameObject prototype, Vector3 position, Quaternion rotation) {
		var clone = Instantiate(prototype, position);
		clone.transform.rotation = rotation;
		return clone;
	}

	public GameObject Instantiate(GameObject prototype, Vector3 position) {
		var clone = Instantiate(prototype);
		clone.transform.position = position;
		return clone;
	}

	public GameObject Instantiate(GameObject prototype) {
		return Container.InstantiatePrefab(prototype);
	}
}
