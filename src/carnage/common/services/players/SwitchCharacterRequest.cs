/*
 * Makes characterType the active character. The reply returns that character and its timed quest.
 */
using online.common;
using carnage.common.services.carnquest;

namespace carnage.common.services.players
{
    [RhRoute("/switchcharacter", "POST")]
    [RhAuthenticated]
    public class SwitchCharacterRequest
    {
        public int characterType { get; set; }
    }

    public class SwitchCharacterResponse
    {
        public Character activeCharacter { get; set; }
        
        public CarnTimedQuestDTO characterQuest { get; set; }
    }
}
