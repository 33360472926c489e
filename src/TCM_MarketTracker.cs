/*
 * Refreshes the bazaar price of each item on TCM's market tracker list, sending one request per
 * item with a one-second pause and saving the list after each item.
 */
using System.Collections;
using TornCity;
using UnityEngine;

public class TCM_MarketTracker : MonoBehaviour {

    static Torn _TORN;
    static TCM _TCM;

    void Awake() {
        _TORN = GetComponent<Torn>();
        _TCM = GetComponent<TCM>();
    }

    public IEnumerator Execute() {
        yield return StartCoroutine(TrackItems());
    }

    IEnumerator TrackItems() {
        // Iterates over a copy, so changes made to the list while this coroutine waits do not
        // break the enumeration.
        foreach (User_Inventory_Item item in _TCM.MARKET_TRACKER.items.ToArray()) {

            yield return StartCoroutine(_TORN.LoadItemMarket(_TCM.API_KEY, item.id.ToString(), ItemMarketSelectionTypes.Bazaar));

            if (_TORN.ITEM_MARKET.GetItemBazaar(item.id) != null) {
                item.bazaar_price = _TORN.ITEM_MARKET.GetItemBazaar(item.id).items[0].cost;
            }

            print("Tracked Item");
            _TCM.SaveMarketTracker();

            yield return new WaitForSeconds(1f);
        }
    }
}
