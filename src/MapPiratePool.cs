/*
 * Pre-creates PirateAmount pirate instances under a child container and lends them out. GetPirates
 * and GetPirate dequeue and activate them; ReturnPirates re-queues, reparents and deactivates
 * them. Init builds the pool only when the collector is enabled and PirateAmount is positive.
 * Otherwise _isInit stays false and every request returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPiratePool : JellySingleton<MapPiratePool, MapPiratePool>
{
    public GameObject MapPiratePrefab;
    /// <summary>
    /// Fixed capacity: the pool never grows, so requests beyond the remaining count fail.
    /// </summary>
    public int PirateAmount = 25;
    private Queue<MapPirate> _pirates;
    private GameObject _pirateContainer;
    private bool _isInit;

    public List<MapPirate> GetPirates(int amount)
    {
        if (!_isInit || _pirates == null)
        {
            return null;
        }
        
        if (amount < 1)
        {
            Debugger.Log(string.Format("Error! Requested invalid amount of pirate builders! Requested amount: {0}", amount), Debugger.LogLevelType.Error);
            return null;
        }

        // All or nothing: with 3 pirates left and 5 requested, nothing is dequeued and null is
        // returned.
        if (_pirates.Count < amount)
        {
            Debugger.Log(string.Format("Error! MapPiratePool doesn't have sufficient pirates! Pirates left in queue: {0} - Pirates requested: {1}", _pirates.Count, amount), Debugger.LogLevelType.Error);
            return null;
        }

        List<MapPirate> pirateList = new List<MapPirate>();
        for (int i = 0; i < amount; ++i)
        {
            MapPirate pirate = _pirates.Dequeue();
            pirate.gameObject.SetActive(true);
            pirateList.Add(pirate);
        }

        return pirateList;
    }

    public MapPirate GetPirate()
    {
        if (!_isInit || _pirates == null)
        {
            return null;
        }

        if (_pirates.Count == 0)
        {
            Debugger.Log("Error! MapPiratePool is out of pirates!", Debugger.LogLevelType.Error);
            return null;
        }

        MapPirate pirate = _pirates.Dequeue();
        pirate.gameObject.SetActive(true);

        return pirate;
    }

    public void ReturnPirates(List<MapPirate> returnedPirates)
    {
        if (!_isInit)
        {
            return;
        }

        foreach (var pirate in returnedPirates)
        {
            _pirates.Enqueue(pirate);
            // Reparenting takes the pirate off its island slot and back under the container.
            pirate.transform.parent = _pirateContainer.transform;
            pirate.gameObject.SetActive(false);
        }
    }

    public override void Init()
    {
        if (!IslandCashCollector.Instance.IsEnabled)
        {
            return;
        }

        if (PirateAmount < 1)
        {
            Debugger.Log("Error! Invalid amount of pooled pirate builders!", Debugger.LogLevelType.Log);
            return;
        }

        // The container keeps pooled pirates grouped under the pool's own transform.
        _pirateContainer = new GameObject("Pirate Container");
        _pirateContainer.transform.parent = transform;
        _pirates = new Queue<MapPirate>();
        InitializePirates();
        // Set last, after the instances exist, so the getters never see a half-built queue.
        _isInit = true;
    }

    private void InitializePirates()
    {
        if (!IslandCashCollector.Instance.IsEnabled)
        {
            return;
        }

        for (int i = 0; i < PirateAmount; ++i)
        {
            GameObject pirateGO = (GameObject)Instantiate(MapPiratePrefab);
            pirateGO.transform.parent = _pirateContainer.transform;
            // The MapPirate component is expected on the prefab's root object.
            MapPirate pirateComponent = pirateGO.GetComponent<MapPirate>();
            _pirates.Enqueue(pirateComponent);
            pirateGO.SetActive(false);
        }
    }
}
