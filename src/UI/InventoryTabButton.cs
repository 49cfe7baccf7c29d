/*
 * A tab button that asks the Inventory to switch pages and shows its own selected or deselected
 * look.
 */
using UnityEngine;
using ZalbeTix.UI;

namespace ZalbeTix.UI
{
	public class InventoryTabButton : MonoBehaviour
	{
		public Inventory inventoryManager;
		
		public InventoryTabState pageToOpen;

		public GameObject selectedMarker;

		public UILabel label;
		
		public void OnPress(bool isDown)
		{
			// Reacts on press-down only; the release is ignored.
			if(isDown)
			{
				inventoryManager.OnTabButtonPress(pageToOpen);
			}
		}

		public void OnTabOpen()
		{
			selectedMarker.SetActive(true);
			label.gradientTop = new Color(0.809f, 0f, 0f, 1f);
			label.gradientBottom = new Color(0.271f, 0f, 0f, 1f);
		}
		
		public void OnTabClose()
		{
			selectedMarker.SetActive(false);
			label.gradientTop = Color.black;
			label.gradientBottom = Color.black;
		}
	}
}
