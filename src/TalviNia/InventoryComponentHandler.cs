/*
 * Shows the items of one named inventory slot as a paged grid of slot children, and keeps a static
 * map from slot name to handler while a handler is enabled. Each page holds _upperSequenceLimit+1
 * sequence numbers, so page p starts at p times that count. OnEnable loads the slot description,
 * draws the current page, then registers and listens for server success events, which redraw the
 * same page; OnDisable removes the registration and the listener.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using common.x;
using online.common.services.itemtx;
using TalviNia.Tags;
using Rules;
using TalviNia;

namespace TalviNia
{
	public class InventoryComponentHandler : MonoBehaviour
	{		
		private static XDictionary<string, InventoryComponentHandler> handleById = new XDictionary<string, InventoryComponentHandler>(16, 1.4f);
		
		[SerializeField] private GameObject _itemIconPrefab = null;
		[SerializeField] private string _slotName = string.Empty;
		[SerializeField] private bool _enableDragging = true;
		[SerializeField] private int _lowerSequenceLimit = 0;
		[SerializeField] private int _upperSequenceLimit = 1;
		[SerializeField] private UILabel _itemsCountLabel = null;
		
		private UIGrid _grid = null;
		
		public int _itemsCount = 0;
		private UISprite _frame = null;
		
		private ItemSlotDTO _slotDTO = null;
		
		private int currentPage = 0;
		
		public static void RegisterHandle(string slot, InventoryComponentHandler handle)
		{
			// Registering a slot name that is already registered replaces its handler.
			handleById.Add(slot, handle);
		}

		public static void UnregisterHandle(string slot)
		{
			handleById.Remove(slot);
		}

		public static InventoryComponentHandler GetHandle(string slot)
		{
			InventoryComponentHandler handle;
			handleById.TryGetValue(slot, out handle);
			return handle;
		}
		
		protected void OnEnable()
		{		
			_grid = GetComponent<UIGrid>();
			_frame = GetComponent<UISprite>();
			// Grid and frame must be found before the redraw below uses them, and the slot
			// description must be loaded before Tags or CanAccept are used.
			_slotDTO = CarnageOnlineManager.Instance.Client.GetItemSlotDTO(_slotName);
			
			RedrawCurrent();
			
			RegisterHandle(_slotName, this);
			
			Singleton< EventBus >.Instance.AddListener< InventoryScreenServerCallSuccessEvent >(OnHeardBackFromServer);
		}
		
		protected void OnDisable()
		{			
			UnregisterHandle(_slotName);
			
			Singleton< EventBus >.Instance.RemoveListener< InventoryScreenServerCallSuccessEvent >(OnHeardBackFromServer);
		}
		
		public string SlotName
		{
			get { return _slotName;}
		}
		
		public InventoryItemModule[] GetItems()
		{
			return transform.GetComponentsInChildren< InventoryItemModule >();
		}
		
		public XHashSet<long> Tags
		{
			get{return _slotDTO.GetTags();}
		}
		
		public bool CanAccept(InventoryItemModule iim)
		{
			XHashSet<long> itemTags = iim.Item.GetTags();
			XHashSet<long> destinationTags = Tags;
			// True when at least one slot tag is also an item tag; an empty tag set on either side
			// gives false.
			return destinationTags.Any(itemTags.Contains);
		}
		
		/// <summary>
		/// Example: with _upperSequenceLimit 9, an item at sequence 23 goes into child 3, and no
		/// other child is redrawn.
		/// </summary>
		public void AddNew(ItemInstanceDTO itemInstance)
		{
			// The child index is the item's place within its page.
			var child = transform.GetChild((int)(itemInstance.itemSlotSequence % (_upperSequenceLimit + 1))).GetComponent<InventorySlotModule>();
			child.Initialize(this, itemInstance);
		}
		
		public void RedrawCurrent ()
		{
			Redraw(currentPage);
		}
		
		public void Redraw(int page)
		{
			_itemsCount = 0;
			currentPage = page;
			
			// Example: with _upperSequenceLimit 9, lower limit 0 and page 2, the offset is 20, the
			// filter keeps sequences 20 to 29, and child i shows sequence i+20.
			var pageOffset = page * (_upperSequenceLimit + 1);
			var items = CarnageOnlineManager.Instance.Client.GetActiveCharacterItemsInSlot(_slotName);
			var itemsDict = items.Where(x => x.itemSlotSequence >= _lowerSequenceLimit + pageOffset && x.itemSlotSequence <= _upperSequenceLimit + pageOffset)
				.ToDictionary(k => (int)k.itemSlotSequence, v => v);
			
			for (int i = _lowerSequenceLimit; i < (_upperSequenceLimit + 1); i++)
			{
				if (transform.childCount > i)
				{
					var child = transform.GetChild(i).GetComponent<InventorySlotModule>();
					
					ItemInstanceDTO itemDTO = null;
					itemsDict.TryGetValue(i + pageOffset, out itemDTO);

					if (itemDTO != null)
					{
						child.Initialize(this, itemDTO);
						child.SetSequence(i + pageOffset);

						_itemsCount++;
						if (_frame != null)
						    _frame.SetFrameBorder(itemDTO.GetWargear().rarity);
					}
					else
					{
						child.Clear();
						child.SetSequence(i + pageOffset);
					}
				}
				else
				{
					// Children are created only when the grid has fewer than needed, and each new
					// child is initialized with the item found for its sequence, or with none.
					ItemInstanceDTO itemDTO = null;
					itemsDict.TryGetValue(i + pageOffset, out itemDTO);
					// The grid is repositioned once the last child is added.
					var newChild = AddChild(i == _upperSequenceLimit, itemDTO);
					newChild.SetSequence(i + pageOffset);
				}
			}
			
			if( _itemsCountLabel != null )
			{
				_itemsCountLabel.text = _itemsCount+"/"+(_upperSequenceLimit+1);
			}
			
			// Sent after every redraw, whether or not the page holds any items.
			Singleton< EventBus >.Instance.Send< EmptyInventoryEvent >(new EmptyInventoryEvent());
		}
				
		private InventorySlotModule AddChild(bool reposition, ItemInstanceDTO itemInstance = null)
		{
			var go = NGUITools.AddChild(gameObject, _itemIconPrefab);
			var iconHandler = go.GetComponent<InventorySlotModule>();
			iconHandler.Initialize(this, itemInstance);
			
			if (!reposition)
				return iconHandler;
			
			// Smooth animation is switched off for this one reposition so the new layout applies
			// at once, and the caller's setting is then restored.
			var anim = _grid.animateSmoothly;
			_grid.animateSmoothly = false;
			_grid.Reposition();
			_grid.animateSmoothly = anim;
			
			return iconHandler;
		}
		
		public void TurnOffChild(ItemInstanceDTO itemInstance)
		{
			// GetComponentsInChildren without includeInactive returns only active modules, so an
			// item already turned off is not found again; only the first match is deactivated.
			var items = GetItems();
			for (int i = 0, iMax = items.Length; i < iMax; i++)
			{
				var item = items[i];
				if( item.Item == itemInstance )
				{
					item.gameObject.SetActive(false);
					break;
				}
			}
		}
		
		public int GetLastSlotSequence(int page)
		{
			// Equals the page offset Redraw uses, for example 30 for page 3 with ten slots a page;
			// GetPage of that value returns 2.
			return (_upperSequenceLimit + 1) * page;
		}
		
		public int GetPage(int upperLimit)
		{
			// Example: with upper limit 9, ten slots a page, an upperLimit argument of 30 gives
			// 30/10-1 = 2.
			return (upperLimit / (_upperSequenceLimit + 1)) - 1;
		}
		
		public bool CanDrag()
		{
			return _enableDragging;
		}
		
		// Callbacks
		public void OnHeardBackFromServer(object sender, InventoryScreenServerCallSuccessEvent args )
		{
			// Redraws the page last passed to Redraw, because currentPage persists between calls.
			RedrawCurrent();
		}
	}
}
