using System;
using UnityEngine;

/// <summary>
/// One kind of tappable element for ActiveElementSpawner: its prefab and the points it may appear at.
/// </summary>
[Serializable]
public class ActiveElement
{
    public ActiveElementType ElementType;
    public GameObject Prefab;
    public GameObject[] SpawnPoints;
}
