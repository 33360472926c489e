// The start: does the Unity engine's part. It builds the scene's GameObject with TCM's components, sets their
// inspector values and plays it until Ctrl+C. Usage: Example SERVER_URL API_KEY
using TornCity;
using UnityEngine;

// Torn is added before TCM because AddComponent runs Awake at once, and TCM's Awake fetches Torn.
GameObject scene = new GameObject();
scene.AddComponent<Connection>().url = args[0];
scene.AddComponent<Torn>();
scene.AddComponent<TCM>().API_KEY = args[1];
scene.AddComponent<TCM_InventoryStockMarket>();
scene.AddComponent<TCM_MarketTracker>();
scene.AddComponent<Ticker>();
scene.Play();
