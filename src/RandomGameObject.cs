/*
 * On Awake, deactivates the first pool entry and activates one picked at random, which may be that
 * same entry.
 */
using UnityEngine;

public class RandomGameObject : MonoBehaviour {

	public GameObject[] objectPool;
    private int currentIndex = 0;

	void Awake () {
        int randomNumber = Random.Range(0, objectPool.Length);
        objectPool[currentIndex].SetActive(false);
        currentIndex = randomNumber;
        objectPool[currentIndex].SetActive(true);
    }


}
