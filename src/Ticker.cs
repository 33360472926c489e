/*
 * Once TCM reports a login, starts an endless loop that runs the inventory step and then the
 * market tracker step, each finishing before the next begins.
 */
using System.Collections;
using UnityEngine;

public class Ticker : MonoBehaviour {

    TCM_InventoryStockMarket m_inventoryStockMarket;
    TCM_MarketTracker m_marketTracker;

    [Header("Settings")]
    public int tickRate = 5;

    void Awake() {
        TCM.LoggedIn += TCM_LoggedIn;
    }

    void TCM_LoggedIn() {
        m_inventoryStockMarket = GetComponent<TCM_InventoryStockMarket>();
        m_marketTracker = GetComponent<TCM_MarketTracker>();

        StartCoroutine(Tick());
    }

    IEnumerator Tick() {
        while (true) {

            //Inventory / Stock Market
            yield return StartCoroutine(m_inventoryStockMarket.Execute());

            //Market Tracker
            yield return StartCoroutine(m_marketTracker.Execute());

            // The wait starts only after both steps end, so each tick lasts as long as the work
            // plus tickRate seconds.
            yield return new WaitForSeconds(tickRate);
        }
    }
}
