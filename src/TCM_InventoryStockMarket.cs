/*
 * Keeps a tracked copy of the user's inventory in step with the game data and adds up profit
 * figures on it. Execute runs two steps in order. Update_User_Inventory reloads the inventory
 * through Torn, folds price and quantity changes into the tracked items, adds new items and drops
 * items no longer held. Update_User_Inventory_Item_Bazaar then fetches bazaar listings one item at
 * a time for items still flagged for sync.
 */
using System.Collections;
using System.Collections.Generic;
using TornCity;
using UnityEngine;

public class TCM_InventoryStockMarket : MonoBehaviour {

    /// <summary>
    /// Static, so all instances share the components found by the last Awake, which must run before
    /// Execute.
    /// </summary>
    static Torn _TORN;
    static TCM _TCM;

    void Awake() {
        _TORN = GetComponent<Torn>();
        _TCM = GetComponent<TCM>();
    }

    public IEnumerator Execute() {
        yield return StartCoroutine(Update_User_Inventory());
        yield return StartCoroutine(Update_User_Inventory_Item_Bazaar());
    }

    IEnumerator Update_User_Inventory() {
        // Kept so that a failed load, which leaves USER_INVENTORY as the same object, can be
        // detected below.
        User_Inventory lastInventory = _TORN.USER_INVENTORY;
        yield return StartCoroutine(_TORN.LoadUser(_TCM.API_KEY, UserSelectionTypes.Inventory));

        print("Tracked Users Inventory");

        foreach (User_Inventory_Item tornItem in _TORN.USER_INVENTORY.items) {

            bool found = false;

            foreach (User_Inventory_Item currentItem in _TCM.INVENTORY.items) {
                if (tornItem.id == currentItem.id) {
                    found = true;

                    // Price change times the quantity now held: a price going from 100 to 120 with
                    // 3 held adds 60.
                    currentItem.market_profit += (tornItem.market_price - currentItem.market_price) * tornItem.quantity;

                    currentItem.name = tornItem.name;
                    currentItem.type = tornItem.type;
                    currentItem.equipped = tornItem.equipped;
                    currentItem.market_price = tornItem.market_price;

                    // When fewer are held, each removed unit is charged at the new market price
                    // and at the first bazaar listing's cost, for example 5 to 3 at 120 subtracts
                    // 240; this is skipped when no bazaar is cached for the item.
                    if (currentItem.quantity > tornItem.quantity) {
                        ItemMarket_Bazaar bazaar = _TORN.ITEM_MARKET.GetItemBazaar(currentItem.id);
                        
                        if (bazaar != null) {
                            if (currentItem.market_profit != 0) {                                
                                currentItem.market_profit -= currentItem.market_price * (currentItem.quantity - tornItem.quantity);
                            }
                            if (currentItem.bazaar_profit != 0) {                                                          
                                currentItem.bazaar_profit -= bazaar.items[0].cost * (currentItem.quantity - tornItem.quantity);
                            }
                        } else {
                            print("no bazaar found");
                        }                        
                    }

                    currentItem.quantity = tornItem.quantity;
                }
            }

            if (!found) {
                // New equipped items start with sync off, so the bazaar step skips them.
                tornItem.sync = !tornItem.equipped;
                _TCM.INVENTORY.items.Add(tornItem);
            }
        }

        List<int> removedIds = new List<int>();

        foreach (User_Inventory_Item item in _TCM.INVENTORY.items) {
            // If the load failed the reference is unchanged and nothing is removed; ids are
            // gathered first because removing inside the foreach would break the enumeration.
            if (_TORN.USER_INVENTORY != lastInventory && !_TORN.USER_INVENTORY.Contains(item.id)) {
                removedIds.Add(item.id);
            }
        }

        foreach (int id in removedIds) {
            _TCM.INVENTORY.Remove(id);
        }        
    }

    IEnumerator Update_User_Inventory_Item_Bazaar() {
        foreach (User_Inventory_Item item in _TCM.INVENTORY.items) {

            if (!item.sync || !_TORN.USER_INVENTORY.Contains(item.id))
                continue;

            yield return StartCoroutine(
                _TORN.LoadItemMarket(_TCM.API_KEY, item.id.ToString(), ItemMarketSelectionTypes.Bazaar)
            );

            print("Tracked Users Bazaar");

            // LoadItemMarket clears onItemMarket on this inventory entry when the reply contains
            // null, which then turns sync off for the tracked item here.
            User_Inventory_Item tornItem = _TORN.USER_INVENTORY.FindItem(item.id);

            if (!tornItem.onItemMarket) {
                item.sync = false;
                item.onItemMarket = false;                
            }

            if (!item.onItemMarket) 
                continue;
            
            ItemMarket_Bazaar bazaar = _TORN.ITEM_MARKET.GetItemBazaar(item.id);

            if (bazaar == null)
                continue;

            ItemMarket_Bazaar_Item cheapestItem = bazaar.items[0];

            // A zero price means no earlier reading, so the first pass only records the price;
            // after that, 50 to 45 with 4 held subtracts 20.
            if (item.bazaar_price != 0)
                item.bazaar_profit += (cheapestItem.cost - item.bazaar_price) * item.quantity;

            item.bazaar_price = bazaar.items[0].cost;
            _TCM.SaveInventory();

            // Spaces the item requests one second apart.
            yield return new WaitForSeconds(1f);            
        }
    }
}
