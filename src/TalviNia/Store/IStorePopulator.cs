using UnityEngine;
using System.Collections.Generic;

namespace TalviNia.Store 
{
	/// <summary>
	/// Implements something that populates a given frame gameobject with purchase entries,
	/// usually linked to buttons in the UI frame
	/// </summary>
	public interface IStorePopulator {
		/// <summary>
		/// Fills containerTarget from a whole catalog.
		/// </summary>
		void PopulateFrom (GameObject containerTarget, PurchaseCatalog purchaseCatalog);

		/// <summary>
		/// Overload for a plain item list. The parameter keeps the name purchaseCatalog even though
		/// it is a List.
		/// </summary>
		void PopulateFrom (GameObject containerTarget, List<PurchaseItem> purchaseCatalog);
	}
}
