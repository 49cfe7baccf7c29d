/*
 * Builds one page of store buttons from an array of store data and forwards equip, ownership, tab
 * and reset changes to those buttons. Init must run before the other methods, which index the
 * button array it creates.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalbeTix.Character;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

namespace ZalbeTix.UI
{
	public class InventoryPage : MonoBehaviour
	{
		protected Inventory inventory;

		public Transform stockOrigin;
		public GameObject stockButtonPrefab;
		public float buttonSpacing;
		private InventoryObjectButton[] stockButtons;

		public InventoryTabButton tabButton;
		
		public float scrollViewXMin;
		public float scrollViewXMax;

		public void Init(StoreData[] storeData, Inventory inventory, BloodSupply bloodSupply)
		{
			this.inventory = inventory;
			stockButtons = new InventoryObjectButton[storeData.Length];

			// Each button's index equals its position in storeData and sets its x offset: with
			// buttonSpacing 200, button 2 sits at x 400 from stockOrigin.
			for(int i = 0; i < storeData.Length; i++)
			{
				Vector3 pos = Vector3.zero;
				pos.x = buttonSpacing * i;

				GameObject buttonObj = GameObject.Instantiate(stockButtonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				buttonObj.transform.parent = stockOrigin;
				buttonObj.transform.localPosition = pos; 
				buttonObj.transform.localScale = stockButtonPrefab.transform.localScale;
				buttonObj.name = storeData[i].storeLabelString;
				// Drags on a button scroll the inventory's shared scroll view.
				buttonObj.GetComponent<UIDragScrollView>().scrollView = inventory.scrollView;
				
				InventoryObjectButton button = buttonObj.GetComponent<InventoryObjectButton>();
				button.Init(inventory, bloodSupply, storeData[i], i);
				stockButtons[i] = button;
			}
		}
		
		public void OnCurrentlyEquippedChange(int oldIndex, int newIndex)
		{
			// An old index of -1 means nothing was equipped before, so only the new item is
			// marked.
			if(oldIndex != -1)
			{
				stockButtons[oldIndex].OnThisItemUnequipped();
			}
			stockButtons[newIndex].OnThisItemEquipped();
		}
		
		public void OnUpdateOwnership(List<bool> newStatus)
		{
			// The loop follows the list's length, so the list must not be longer than the button
			// array or indexing throws.
			for(int i = 0; i < newStatus.Count; i++)
			{
				stockButtons[i].SetOwnership(newStatus[i]);
			}
		}

		public void OnTabOpen()
		{
			tabButton.OnTabOpen();
		}

		public void OnTabClose()
		{
			tabButton.OnTabClose();
		}
		
		public InventoryObjectButton GetStockButton(int index)
		{
			return stockButtons[index];
		}
		
		/// <summary>
		/// Marks exactly the given index as equipped and every other button as unequipped; an index
		/// outside the array unmarks every button.
		/// </summary>
		public void OnDataReset(int indexOfNewEquipped)
		{
			for(int i = 0; i < stockButtons.Length; i++)
			{
				if(indexOfNewEquipped == i)
				{
					stockButtons[i].OnThisItemEquipped();
				}
				else
				{
					stockButtons[i].OnThisItemUnequipped();
				}
			}
		}
	}
}
