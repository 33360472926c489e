using UnityEngine;

namespace TornCity {
    public class Connection : MonoBehaviour {

        [Header("Settings")]
        //the Torn server's base URL, ending in '/'
        public string url;

        /// <summary>
        /// Returned as set, with no check for the trailing '/'.
        /// </summary>
        public string GetUrl() {
            return url;
        }
    }
}
