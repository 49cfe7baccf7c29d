/*
 * One store item button: Init builds its icon from store data and shows the name and cost,
 * starting in the unowned look with every sprite tinted black. SetOwnership switches between the
 * owned and unowned look, and Update outlines the labels in red while the item is unowned and
 * costs more blood than is available. A press is passed to the Inventory, which buys or equips,
 * then plays a scale tween.
 */
using UnityEngine;
using ZalbeTix.Data;

namespace ZalbeTix.UI
{
	public class InventoryObjectButton : MonoBehaviour
	{
		private Inventory inventory;
		private InventoryTabState inventoryPage;
		private int buttonIndex;
		private BloodSupply bloodSupply;
		
		public Transform spriteParent;

		public UISprite[] objectSprites;
		
		public UILabel nameLabel;
		public UILabel statusLabel;

		public UISprite equipSprite;
		
		private int bloodCost;
		private bool owned;

		private StoreData storeData;

		public TweenScale scaleTweener;

		public void Init(Inventory inventory, BloodSupply bloodSupply, StoreData data, int index)
		{
			this.inventory = inventory;
			this.bloodSupply = bloodSupply;

			// The clone keeps the prefab's local position and rotation under spriteParent, but its
			// scale is reset to one.
			GameObject spriteInstance = GameObject.Instantiate(data.storeSpritePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			spriteInstance.transform.parent = spriteParent;
			spriteInstance.transform.localPosition = data.storeSpritePrefab.transform.localPosition;
			spriteInstance.transform.localRotation = data.storeSpritePrefab.transform.localRotation;
			spriteInstance.transform.localScale = Vector3.one;

			bloodCost = data.bloodCost;

			nameLabel.text = data.storeLabelString;
			statusLabel.text = bloodCost.ToString();
			buttonIndex = index;
			
			equipSprite.gameObject.SetActive(false);

			// Replaces any inspector-assigned array with every UISprite under this object,
			// inactive ones included, so the new icon and equipSprite are tinted as well.
			objectSprites = GetComponentsInChildren<UISprite>(true);
			foreach(UISprite spr in objectSprites)
			{
				spr.color = Color.black;
			}
			
			storeData = data;
		}

		/// <summary>
		/// Acts only on a real change; owned starts false, so a first call with false keeps the
		/// unowned look set in Init.
		/// </summary>
		public void SetOwnership(bool newStatus)
		{
			if(owned != newStatus)
			{
				owned = newStatus;
				if(owned)
				{
					statusLabel.text = "Owned";
					statusLabel.fontSize = 40;
					foreach(UISprite spr in objectSprites)
					{
						spr.color = Color.white;
					}
				}
				else
				{
					statusLabel.text = storeData.bloodCost.ToString();
					statusLabel.fontSize = 60;
					foreach(UISprite spr in objectSprites)
					{
						spr.color = Color.black;
					}
				}
			}
		}

		private void Update()
		{
			// Equal cost and supply counts as affordable and gives a white outline.
			if(!owned && bloodCost > bloodSupply.GetCurrent())
			{
				nameLabel.effectColor = Color.red;
				statusLabel.effectColor = Color.red;
			}
			else
			{
				nameLabel.effectColor = Color.white;
				statusLabel.effectColor = Color.white;
			}
		}

		public int GetIndex()
		{
			return buttonIndex;
		}

		public int GetBloodCost()
		{
			return bloodCost;
		}

		public bool IsOwned()
		{
			return owned;
		}

		public void OnThisItemEquipped()
		{
			equipSprite.gameObject.SetActive(true);

			// The equipped item's labels get a red gradient; OnThisItemUnequipped resets them to
			// black.
			statusLabel.gradientTop = new Color(0.809f, 0f, 0f, 1f);
			statusLabel.gradientBottom = new Color(0.271f, 0f, 0f, 1f);
			nameLabel.gradientTop = new Color(0.809f, 0f, 0f, 1f);
			nameLabel.gradientBottom = new Color(0.271f, 0f, 0f, 1f);
		}

		public void OnThisItemUnequipped()
		{
			equipSprite.gameObject.SetActive(false);

			statusLabel.gradientTop = Color.black;
			statusLabel.gradientBottom = Color.black;
			nameLabel.gradientTop = Color.black;
			nameLabel.gradientBottom = Color.black;
		}

		/// <summary>
		/// The purchase or equip runs first; the tween then restarts from its first frame each
		/// time.
		/// </summary>
		public void OnUse()
		{
			inventory.OnInventoryObjectPress(this);

			scaleTweener.ResetToBeginning();
			scaleTweener.PlayForward();
		}
		
		public SFXClip GetAudioOnEquip()
		{
			return storeData.sfxEquip;
		}
	}
	
}
