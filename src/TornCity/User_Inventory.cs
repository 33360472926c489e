/*
 * A serializable list of inventory items that TCM loads and saves as JSON, with lookups by item
 * id: Contains and GetItemIndex rest on the first matching index, FindItem gives the first match
 * or null, and Remove deletes every item with that id, so duplicates go together.
 */
using System.Collections.Generic;

namespace TornCity {
    [System.Serializable]
    public class User_Inventory {

        public List<User_Inventory_Item> items;

        /// <summary>
        /// Gives an empty list, so an inventory built without data, as TCM does when no file
        /// exists, can be searched and added to at once.
        /// </summary>
        public User_Inventory() : this(new List<User_Inventory_Item>()) {
        }

        public User_Inventory(List<User_Inventory_Item> items) {
            this.items = items;
        }

        public bool Contains(int itemId) {
            return GetItemIndex(itemId) != -1;
        }

        public int GetItemIndex(int itemId) {
            return items.FindIndex(item => item.id == itemId);
        }

        public User_Inventory_Item FindItem(int itemId) {
            return items.Find(item => item.id == itemId);
        }

        public void Remove(int itemId) {
            items.RemoveAll(item => item.id == itemId);
        }
    }

    [System.Serializable]
    public class User_Inventory_Item {

        public int id;
        public string name;
        public string type;
        public int quantity;
        public bool equipped;
        public long market_price;
        public long market_profit;
        public long bazaar_price;
        public long bazaar_profit;
        public bool sync;
        //on the item market until a bazaar answers null
        public bool onItemMarket = true;

        /// <summary>
        /// Fields not taken here start at zero or false, except onItemMarket, which its initialiser
        /// sets to true.
        /// </summary>
        public User_Inventory_Item(int id, string name, string type, int quantity, bool equipped, long market_price) {
            this.id = id;
            this.name = name;
            this.type = type;
            this.quantity = quantity;
            this.equipped = equipped;
            this.market_price = market_price;
        }
    }
}
