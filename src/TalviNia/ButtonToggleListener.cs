/*
 * Each click on the linked button flips isEnabled and applies it to this GameObject with
 * SetActive.
 */
using UnityEngine;

namespace TalviNia
{
	public class ButtonToggleListener : MonoBehaviour
	{
		#region public Fields

		public UIButton toggleButton;
		public bool isEnabled;

		#endregion

		#region public Methods and Operators

		public void Start()
		{
			if (toggleButton != null)
			{
				UIEventListener.Get(toggleButton.gameObject).onClick += OnToggle;
			}
		}
		
		public	void Awake()
		{
		}
		
		
		/// <summary>
		///     Does the enable button toggle.
		/// </summary>
		public void OnToggle(GameObject go)
		{
			// The inspector value of isEnabled is the starting state, so it should match the
			// object's initial active state.
			isEnabled = !isEnabled;
			gameObject.SetActive(isEnabled);
		}

		#endregion
	}
}
