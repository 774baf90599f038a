/*
 * On first launch only, it saves an upgrade record for each Unit on the listed prefabs and then
 * marks the game as initialized.
 */
using System.Collections.Generic;
using Assets.Scripts.Repository;
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
    public List<GameObject> UnitsToUnlock;
    void Start () {
	    if (!Repository.IsGameInitialized())
	    {
	        foreach (var unitToUnlock in UnitsToUnlock)
	        {
                Repository.SaveUpgrade(unitToUnlock.GetComponent<Unit>());
            }
	        Repository.InitGame();
	    }
	}

    public GameInitializer()
    {
        UnitsToUnlock = new List<GameObject>();
    }

}
