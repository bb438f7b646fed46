/*
 * Shows a gift action's success or failure by switching on one label and sprite pair and switching
 * off the other pair. HideAll switches off both pairs.
 */
using UnityEngine;

namespace TalviNia.Gifting
{
	public class GiftItemActionFeedback : MonoBehaviour
	{
		public GameObject labelSuccess;
		public GameObject spriteSuccess;
		public GameObject labelFailed;
		public GameObject spriteFailed;

		/// <summary>
		/// All four fields must be assigned, for example in the inspector, or any of these methods
		/// throws on the first unassigned one.
		/// </summary>
		public void HideAll()
		{
			labelSuccess.SetActive(false);
			spriteSuccess.SetActive(false);
			labelFailed.SetActive(false);
			spriteFailed.SetActive(false);
		}

		public void ToggleSuccess()
		{
			labelSuccess.SetActive(true);
			spriteSuccess.SetActive(true);
			labelFailed.SetActive(false);
			spriteFailed.SetActive(false);
		}

		public void ToggleFailure()
		{
			labelSuccess.SetActive(false);
			spriteSuccess.SetActive(false);
			labelFailed.gameObject.SetActive(true);
			spriteFailed.gameObject.SetActive(true);
		}
	}
}
