/*
 * Plain data for the game's item catalogue: Torn_Items holds a list of Torn_Items_Item, whose
 * constructor copies each argument into the field of the same name, and TornSelectionTypes names
 * its single selection, Items.
 */
using System.Collections.Generic;

namespace TornCity {
    public enum TornSelectionTypes {
        Items
    }

    public class Torn_Items {

        /// <summary>
        /// Starts empty, not null, so a catalogue never filled enumerates as zero items.
        /// </summary>
        public List<Torn_Items_Item> items = new List<Torn_Items_Item>();
    }

    public class Torn_Items_Item {

        public string name;
        //place in the catalogue, counted from 1
        public int id;
        public string description;
        public string type;
        public long buy_price;
        public long sell_price;
        public long market_value;
        public long circulation;
        public string image;

        public Torn_Items_Item(string name, int id, string description, string type, long buy_price, long sell_price, long market_value, long circulation, string image) {
            this.name = name;
            this.id = id;
            this.description = description;
            this.type = type;
            this.buy_price = buy_price;
            this.sell_price = sell_price;
            this.market_value = market_value;
            this.circulation = circulation;
            this.image = image;
        }
    }
}
