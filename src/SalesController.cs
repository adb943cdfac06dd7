/*
 * Lists the bank's current sales as SalesView items and rebuilds that list from the bank every 60
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SalesController : UIBuilder
{
    private const float WaitToUpdate = 60f;

	void Start ()
	{
        // With no sales at start, no list is built and the refresh loop never starts.
        if (AManager<BankClerk>.Instance.Sales.Count <= 0)
            return;

        container.CreateViewList<SalesView, SalesEntryData>(viewPrefab, AManager<BankClerk>.Instance.Sales);
        StartCoroutine(UpdateSales());
	}

    private IEnumerator UpdateSales()
    {
        while (true)
        {
            yield return new WaitForSeconds(WaitToUpdate);
            container.ClearViewList();
            container.CreateViewList<SalesView, SalesEntryData>(viewPrefab, AManager<BankClerk>.Instance.Sales);
            yield return null;
        }
    }
}
