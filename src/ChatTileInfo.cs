/*
 * Holds label references for one chat tile: sender name, message text and time stamp.
 */
using UnityEngine;

public class ChatTileInfo : MonoBehaviour
{
    public UILabel playerName;
    public UILabel chatContent;
    public UILabel timeStamp;
}
