/*
 * Forwards clicks on a store tile and on its buy button to the EventBus, as events carrying the
 * tile object or the m_buyButton reference, and leaves handling to listeners.
 */
using UnityEngine;

// when attached to a prefab
public class StoreItemTile : MonoBehaviour
{

	public GameObject m_buyButton;

	// Use this for initialization
	void Start ()
	{

	}

	void OnDestroy ()
	{
	}


	public void OnItemTileClicked()
	{
		Singleton<EventBus>.Instance.Send( new OnStoreItemTileClick()
		                          {
			StoreItem = gameObject
		} );
	}

	public void OnBuyButtonClicked()
	{
		Singleton<EventBus>.Instance.Send( new OnStoreItemBuyClick()
		                          {
			BuyButton = m_buyButton
		} );
	}
}
