/*
 * Plain data for a player's profile: User has one public field per profile value and two
 * constructors, an empty one and one that copies each argument into the field of the same name.
 * UserSelectionTypes names the two kinds of user request, of which TCM asks for Profile.
 */
namespace TornCity {
    public enum Gender {
        Male,
        Female
    }

    public enum UserSelectionTypes {
        Profile,
        Inventory
    }

    public class User {

        public string rank;
        public int level;
        public Gender gender;
        public string property;
        public string status;
        /// <summary>
        /// Signup and last_action are kept as text, not parsed into dates.
        /// </summary>
        public string signup;
        public int awards;
        public int friends;
        public int enemies;
        public int forum_posts;
        public int karma;
        public int age;
        public string role;
        public bool donator;
        public int player_id;
        public string name;
        public int property_id;
        public string last_action;

        /// <summary>
        /// Leaves strings null, numbers zero, gender Male (its first value) and donator false; a
        /// null name is what TCM's Start reads as a failed login.
        /// </summary>
        public User() {
        }

        public User(string rank, int level, Gender gender, string property, string status, string signup, int awards, int friends, int enemies, int forum_posts, int karma, int age, string role, bool donator, int player_id, string name, int property_id, string last_action) {
            this.rank = rank;
            this.level = level;
            this.gender = gender;
            this.property = property;
            this.status = status;
            this.signup = signup;
            this.awards = awards;
            this.friends = friends;
            this.enemies = enemies;
            this.forum_posts = forum_posts;
            this.karma = karma;
            this.age = age;
            this.role = role;
            this.donator = donator;
            this.player_id = player_id;
            this.name = name;
            this.property_id = property_id;
            this.last_action = last_action;
        }
    }
}
