/*
 * Models bazaar listings by item: ItemMarket keeps a list of bazaars, each a list of listings with
 * id, cost and quantity, and GetItemBazaar returns the first bazaar holding the given item id, or
 * null, by way of GetItemBazaarIndex.
 */
using System.Collections.Generic;

namespace TornCity {
    public enum ItemMarketSelectionTypes {
        Bazaar,
        ItemMarket,
        PointsMarket
    }

    public class ItemMarket {

        public List<ItemMarket_Bazaar> bazaars = new List<ItemMarket_Bazaar>();

        public ItemMarket_Bazaar GetItemBazaar(int itemId) {
            int index = GetItemBazaarIndex(itemId);
            return index == -1 ? null : bazaars[index];
        }

        public int GetItemBazaarIndex(int itemId) {
            // Scans bazaars in list order and stops at the first whose items contain the id; gives
            // -1 when none does, including when bazaars is empty.
            return bazaars.FindIndex(bazaar => bazaar.items.Exists(item => item.id == itemId));
        }
    }

    public class ItemMarket_Bazaar {

        //cheapest first
        public List<ItemMarket_Bazaar_Item> items;

        public ItemMarket_Bazaar(List<ItemMarket_Bazaar_Item> items) {
            this.items = items;
        }
    }

    public class ItemMarket_Bazaar_Item {

        public int id;
        public long cost;
        public int quantity;

        public ItemMarket_Bazaar_Item(int id, long cost, int quantity) {
            this.id = id;
            this.cost = cost;
            this.quantity = quantity;
        }
    }
}
