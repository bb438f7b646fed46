/*
 * Holds UI references for one fireteam friend entry: name, score, portrait and invite button.
 */
using UnityEngine;

public class FireteamFriendInfo : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UITexture portrait;
    public UIButton inviteButton;
}
