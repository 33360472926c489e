/*
 * Fetches user, item market and item catalogue data over HTTP and keeps the latest parsed result
 * in public fields that other components read. Each Load coroutine builds a URL from Connection's
 * base address, waits for the WWW request, turns the text into a JSONNode, and overwrites its
 * field only when CheckForError finds no error, so a failed call leaves the previous data in
 * place. Error text goes into ERROR. SyncingItem holds the item id while a market request is
 * running and -1 once it ends. Awake must run first, because it sets Instance and the Connection
 * used by the request builders.
 */
using System.Collections;
using SimpleJSON;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TornCity {
    public class Torn : MonoBehaviour {

        /// <summary>
        /// Set in Awake to the last Torn that woke.
        /// </summary>
        public static Torn Instance;

        public string ERROR;

        static Connection Con;

        public User USER = new User();
        public User_Inventory USER_INVENTORY = new User_Inventory();
        public ItemMarket ITEM_MARKET = new ItemMarket();
        public Torn_Items TORN_ITEMS = new Torn_Items();
        public int SyncingItem {
            get; private set;
        }

        void Awake() {
            Instance = this;

            Con = GetComponent<Connection>();
        }

        public IEnumerator LoadUser(string key, UserSelectionTypes selection) {
            string query = string.Empty;

            switch (selection) {
                case UserSelectionTypes.Inventory:
                    query = UserRequest(key, "inventory");
                    break;
                default:
                    // Any other selection sends the request with an empty selection string.
                    query = UserRequest(key);
                    break;
            }

            WWW www = new WWW(query);
            yield return www;

            JSONNode json = ConvertWWWResponseToJSON(www.text);

            if (!CheckForError(json, www.text)) {
                switch (selection) {
                    case UserSelectionTypes.Inventory:
                        USER_INVENTORY = Convert_User_Inventory(json);
                        break;
                    default:
                        USER = Convert_User(json);
                        break;
                }
            }
        }

        public IEnumerator LoadItemMarket(string key, string itemId, ItemMarketSelectionTypes selection) {

            // int.Parse throws on an id that is not a whole number, before any request is sent.
            SyncingItem = int.Parse(itemId);

            string query = string.Empty;

            switch (selection) {
                case ItemMarketSelectionTypes.Bazaar:
                    query = ItemMarketRequest(itemId, key, "bazaar");
                    break;
                case ItemMarketSelectionTypes.ItemMarket:
                    query = ItemMarketRequest(itemId, key, "itemmarket");
                    break;
                case ItemMarketSelectionTypes.PointsMarket:
                    query = ItemMarketRequest(itemId, key, "pointsmarket");
                    break;
                default:
                    query = ItemMarketRequest(itemId, key);
                    break;
            }

            WWW www = new WWW(query);
            yield return www;

            JSONNode json = ConvertWWWResponseToJSON(www.text);
            int item = int.Parse(itemId);

            // Any occurrence of "null" in the text counts as an empty reply: the matching
            // inventory entry is taken off the market and out of sync, and ITEM_MARKET keeps its
            // old bazaar.
            if (www.text.Contains("null")) {
                if (USER_INVENTORY.Contains(item)) {
                    int index = USER_INVENTORY.GetItemIndex(item);
                    USER_INVENTORY.items[index].onItemMarket = false;
                    USER_INVENTORY.items[index].sync = false;
                }
            } else if (!CheckForError(json, www.text)) {
                switch (selection) {
                    case ItemMarketSelectionTypes.Bazaar:
                        // An existing bazaar is replaced by index, so this path adds at most one
                        // entry per item id.
                        if (ITEM_MARKET.GetItemBazaar(item) == null) {
                            ITEM_MARKET.bazaars.Add(Convert_ItemMarket_Bazaar(json, item));
                        } else {
                            ITEM_MARKET.bazaars[ITEM_MARKET.GetItemBazaarIndex(item)] = Convert_ItemMarket_Bazaar(json, item);
                        }
                        break;
                    // Item market and points market queries are built and sent, but their replies
                    // are only logged as unsupported.
                    default:
                        Debug.LogError("'ItemMarketSelectionType' not supported.", this);
                        break;
                }
            }

            // Reset after either branch, so SyncingItem is -1 whenever no market request is
            // running.
            SyncingItem = -1;
        }

        public IEnumerator LoadTorn(string key, TornSelectionTypes selection) {
            string query = string.Empty;

            switch (selection) {
                case TornSelectionTypes.Items:
                    query = TornItemsRequest(key, "items");
                    break;
                // With an unsupported selection the query stays an empty string.
                default:
                    Debug.LogWarning("type not supported", this);
                    break;
            }

            WWW www = new WWW(query);
            yield return www;

            JSONNode json = ConvertWWWResponseToJSON(www.text);

            if (!CheckForError(json, www.text)) {
                switch (selection) {
                    case TornSelectionTypes.Items:
                        TORN_ITEMS = Convert_Torn_Items(json);
                        break;
                    default:
                        Debug.LogError("type not supported", this);
                        break;
                }
            }
        }

        User Convert_User(JSONNode json) {
            string rank = json["rank"];
            int level = int.Parse(json["level"]);
            // The gender text is matched to the enum ignoring case; Enum.Parse throws when no name
            // matches.
            Gender gender = (Gender)System.Enum.Parse(typeof(Gender), json["gender"], true);
            string property = json["property"];
            string status = json["status"];
            string signup = json["signup"];
            int awards = int.Parse(json["awards"]);
            int friends = int.Parse(json["friends"]);
            int enemies = int.Parse(json["enemies"]);
            int forum_posts = int.Parse(json["forum_posts"]);
            int karma = int.Parse(json["karma"]);
            int age = int.Parse(json["age"]);
            string role = json["role"];
            // Only the value 1 maps to true.
            bool donator = int.Parse(json["donator"]) == 1 ? true : false;
            int player_id = int.Parse(json["player_id"]);
            string name = json["name"];
            int property_id = int.Parse(json["property_id"]);
            string last_action = json["last_action"];

            return new User(rank, level, gender, property, status, signup, awards, friends, enemies, forum_posts, karma, age, role, donator, player_id, name, property_id, last_action);
        }

        User_Inventory Convert_User_Inventory(JSONNode json) {
            var items = new System.Collections.Generic.List<User_Inventory_Item>();

            // Reads the items from the first child of the reply, whatever its key; each child
            // needs ID, name, type, quantity, equipped and market_price.
            foreach (JSONNode node in json[0].Children) {
                int id = int.Parse(node["ID"].Value);
                string name = node["name"].Value;
                string type = node["type"].Value;
                int quantity = int.Parse(node["quantity"].Value);

                // Any non-zero equipped value counts as equipped.
                bool equipped = int.Parse(node["equipped"].Value) == 0 ? false : true;
                long market_price = long.Parse(node["market_price"].Value);

                items.Add(new User_Inventory_Item(id, name, type, quantity, equipped, market_price));
            }

            return new User_Inventory(items);
        }

        ItemMarket_Bazaar Convert_ItemMarket_Bazaar(JSONNode json, int itemId) {
            var items = new System.Collections.Generic.List<ItemMarket_Bazaar_Item>();

            // A parse failure is printed, and the listings read up to that point are still
            // returned, possibly none.
            try {
                foreach (JSONNode node in json[0].Children) {
                    // Each listing carries the requested id, not an id taken from the reply.
                    int id = itemId;
                    long cost = long.Parse(node["cost"].Value);
                    int quantity = int.Parse(node["quantity"].Value);

                    items.Add(new ItemMarket_Bazaar_Item(id, cost, quantity));
                }
            } catch (System.Exception e) {
                print(itemId);
                print(json);
                print(e);
            }

            return new ItemMarket_Bazaar(items);
        }

        Torn_Items Convert_Torn_Items(JSONNode json) {
            Torn_Items list = new Torn_Items();
            // Numbers start at 1 and follow the order in which the reply lists the items.
            int enumeration = 1;

            foreach (JSONNode node in json[0].Children) {
                string name = node["name"].Value;
                string description = node["description"].Value;
                string type = node["type"].Value;
                long buy_price = long.Parse(node["buy_price"].Value);
                long sell_price = long.Parse(node["sell_price"].Value);
                long market_value = long.Parse(node["market_value"].Value);
                long circulation = long.Parse(node["circulation"].Value);
                string image = node["image"].Value;

                list.items.Add(
                    new Torn_Items_Item(name, enumeration, description, type, buy_price, sell_price, market_value, circulation, image)
                );

                enumeration++;
            }

            return list;
        }

        JSONNode ConvertWWWResponseToJSON(string response) {
            //a reply that is null, or whose one value is null, holds no data
            if (Regex.IsMatch(response, @"^\s*(\{\s*""\w+""\s*:\s*)?null\s*\}?\s*$", RegexOptions.IgnoreCase)) {
                return null;
            }

            // Text that the parser rejects is printed and also yields null.
            try {
                return JSON.Parse(response);
            }catch(System.Exception e) {
                print(response);
                print(e);
                return null;
            }
        }

        bool CheckForError(JSONNode json, string check) {

            // A null node, from an empty or unparsable reply, counts as an error so callers keep
            // their old data.
            if (json == null) {
                return true;
            }

            // Looks for the word error in the first child's text. For a reply such as
            // {"error":{"code":2,"error":"Incorrect key"}}, each child's second value is stored,
            // so ERROR ends as "Incorrect key", with the last child winning.
            if (Regex.IsMatch(json[0].ToString(), @"\berror\b")) {
                foreach (JSONNode node in json.Children) {
                    ERROR = node[1].Value;
                }

                return true;
            }

            return false;
        }

        public string UserRequest(string key) {
            return UserRequest(key, string.Empty);
        }

        public string UserRequest(string key, string selection) {
            // Key and selection go into the query string as given, and every request type uses
            // Con.GetUrl() as its base.
            return string.Format(Con.GetUrl() + "user_inventory.php?key={0}&selection={1}", key, selection);
        }

        public string ItemMarketRequest(string itemId, string key) {
            return ItemMarketRequest(itemId, key, string.Empty);
        }

        public string ItemMarketRequest(string itemId, string key, string selection) {
            return string.Format(Con.GetUrl() + "item_market.php?item={0}&key={1}&selection={2}", itemId, key, selection);
        }

        public string TornItemsRequest(string key, string selection) {
            return string.Format(Con.GetUrl() + "torn_items.php?key={0}&selection={1}", key, selection);
        }
    }
}
