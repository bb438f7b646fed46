/*
 * Stored pvp match: the user and opponent ids, the events as a string, an integer outcome and a
 * changelist number.
 */
namespace carnage.common.services.pvp {
    public class pvpMatchReport {

        public long id { get; set; }

        public long userid { get; set; }

        public int opponent_user_id { get; set; }

        public string events { get; set; }

        public int outcome { get; set; }
        public int changelistNumber { get; set; }
    }
}
