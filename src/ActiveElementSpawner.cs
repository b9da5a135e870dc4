/*
 * Listens to SpawnElement and instantiates the prefab of a matching element config under one of
 * its spawn points, picked at random among the active ones. A type with no configured element that
 * has an active spawn point is dropped without any spawn.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;
using System.Linq;

public class ActiveElementSpawner : MonoBehaviour
{
    [Inject]
    ActiveElementRunner activeElements;

    [Inject]
    GameInstantiator instantiator;

    public ActiveElement[] elements;


    [Inject]
    void Init()
    {
        activeElements.SpawnElement
            .Select(elementType => ElementsWithActiveSpawnPoints().Where(elem => elem.ElementType == elementType))
            .Where(es => es.Count() > 0)
            .Select(es => rnd(es))
            .Subscribe(e =>
            {
                Instantiate(e);
            })
            .AddTo(this);
    }

    /// <summary>
    /// The spawn point is picked after instantiation, from the points active at that moment.
    /// SetParent with false keeps the prefab's local transform relative to the chosen point.
    /// </summary>
    void Instantiate(ActiveElement e)
    {
        Debug.Log("instantiate " + e);
        var go = instantiator.Instantiate(e.Prefab);
        var spawnPointsToShowSpawnPoints = from sp in e.SpawnPoints
            where sp.activeInHierarchy
            select sp;
        var randomSpawnPoints = rnd(spawnPointsToShowSpawnPoints);
        go.transform.SetParent(randomSpawnPoints.transform, false);
    }

    public IEnumerable<ActiveElement> ElementsWithActiveSpawnPoints()
    {
        return from e in elements where e.SpawnPoints.Any(go => go.activeInHierarchy) select e;
    }

    /// <summary>
    /// Range with int arguments excludes the max, so the index runs from 0 to Count-1; the sequence
    /// must not be empty, and it is enumerated twice.
    /// </summary>
    A rnd<A>(IEnumerable<A> xs)
    {
        return xs.ElementAt(UnityEngine.Random.Range(0, xs.Count()));
    }
}
