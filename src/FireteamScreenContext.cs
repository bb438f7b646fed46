/*
 * Event payloads for the fireteam screens. OnUpdateFireteamMissionGrid feeds FireteamDescription,
 * which sends OnFireteamUIRefresh with key -1 and state None to clear a selection.
 */
using System;
using TalviNia;

public class OnUpdateFireteam : System.EventArgs
{

}

public class OnFireteamScreenReset : System.EventArgs
{
    public Reward[] rewards = null;
}

public class OnFireteamUIRefresh : System.EventArgs
{
    public carnage.common.services.fireteam.SlotAction state;
    public long key;
    public FireteamSlotButton slotButton;
}

public class OnUpdateFireteamMissionGrid : System.EventArgs
{
    public carnage.common.services.fireteam.SlotAction state;
    public long key;
}
