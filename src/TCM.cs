/*
 * Holds the API key and two item lists, the player's inventory and the tracked items, each loaded
 * in Awake from its JSON file under Application.persistentDataPath, or empty when that file is
 * missing. Start waits for Torn's profile request, treats a null user name as a failed login and
 * otherwise raises the static LoggedIn event; the Save methods write the lists back as indented
 * JSON.
 */
using System.Collections;
using System.IO;
using TornCity;
using UnityEngine;

public class TCM : MonoBehaviour {

    public static event System.Action LoggedIn;

    /// <summary>
    /// Static, so each TCM's Awake overwrites it and every TCM then uses the Torn of the one that
    /// woke last.
    /// </summary>
    static Torn _TORN;

    [Header("Settings")]
    public string API_KEY;

    public User_Inventory INVENTORY;
    public User_Inventory MARKET_TRACKER;

    void Awake() {
        _TORN = GetComponent<Torn>();

        INVENTORY = Load("inventory.json");
        MARKET_TRACKER = Load("market_tracker.json");
    }

    IEnumerator Start() {
        yield return StartCoroutine(_TORN.LoadUser(API_KEY, UserSelectionTypes.Profile));

        if (_TORN.USER.name == null) {
            print("Login failed: " + _TORN.ERROR);
            yield break;
        }

        print("Logged in as " + _TORN.USER.name);
        LoggedIn?.Invoke();
    }

    public void SaveInventory() {
        Save("inventory.json", INVENTORY);
    }

    public void SaveMarketTracker() {
        Save("market_tracker.json", MARKET_TRACKER);
    }

    User_Inventory Load(string file) {
        string path = Path.Combine(Application.persistentDataPath, file);

        return File.Exists(path) ? JsonUtility.FromJson<User_Inventory>(File.ReadAllText(path)) : new User_Inventory();
    }

    void Save(string file, User_Inventory inventory) {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, file), JsonUtility.ToJson(inventory, true));
    }
}
