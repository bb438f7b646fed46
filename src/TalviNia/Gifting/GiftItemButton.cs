/*
 * Holds the background sprite and text label of a gift button. It has no behaviour of its own.
 */
using UnityEngine;

namespace TalviNia.Gifting
{
	public class GiftItemButton : MonoBehaviour
	{
		public UISprite background;
		public UILabel text;
	}
}
