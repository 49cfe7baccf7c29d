/*
 * Runs the in-game store drawer: Init must be called first, to take the managers from the
 * GameManager, record the closed positions and build both pages. Opening and closing are
 * coroutines that slide the drawer and its tabs along a curve, with isAnimating blocking a second
 * animation until the first ends. A press on a store item either buys it (spend blood, notify the
 * matching manager, refresh ownership, save) or, if it is owned, equips it on the current tab.
 * Pages are indexed by InventoryTabState values, so page 0 holds weapons and page 1 backgrounds.
 */
using System.Collections;
using UnityEngine;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

namespace ZalbeTix.UI
{
	public class Inventory : MonoBehaviour 
	{
		private WeaponManager weaponManager;
		private BackgroundManager backgroundManager;
		private SaveGameManager saveGameManager;
		private SFXPlayer sfxPlayer;
		private SystemMenu systemMenu;
		private BloodSupply bloodSupply;
		
		/// <summary>
		/// Assigned in the inspector, unlike the manager references above, and bound to the blood
		/// supply in Init.
		/// </summary>
		public BloodCounter bloodCounter;
		
		public Transform movingInventoryParent;

		public Transform tabParent;

		public GameObject hideOnClose;

		/// <summary>
		/// Distances the drawer and its tab strip move down from their closed positions when
		/// opened.
		/// </summary>
		public float parentOpenHeight = 300f;
		public float tabOpenHeight = 100f;

		public float openDuration;
		public AnimationCurve openYCurve;

		public float closeDuration;
		public AnimationCurve closeYCurve;

		private Vector3 parentClosedPosition;
		private Vector3 parentOpenPosition;

		private Vector3 tabClosedPosition;
		private Vector3 tabOpenPosition;

		/// <summary>
		/// Doubles as the index of the visible page in inventoryPages.
		/// </summary>
		private InventoryTabState currentTabState;

		public InventoryPage[] inventoryPages;

		public UIScrollView scrollView;

		public SFXClip sfxPurchaseFail;
		public SFXClip sfxPurchaseSuccess;

		public GameObject pointRightSprite;
		public GameObject pointLeftSprite;

		/// <summary>
		/// Set during both Open and Close, and checked by every entry point so only one slide runs
		/// at a time.
		/// </summary>
		private bool isAnimating;
		
		/// <summary>
		/// Reflects hideOnClose, which Open enables before sliding and Close disables only after
		/// sliding, so the inventory counts as open for the whole of both animations.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return hideOnClose.activeSelf;
			}
		}

		public void Init(GameManager gameManager)
		{
			weaponManager = gameManager.weaponManager;
			backgroundManager = gameManager.backgroundManager;
			saveGameManager = gameManager.saveGameManager;
			sfxPlayer = gameManager.sfxPlayer;
			systemMenu = gameManager.systemMenu;
			bloodSupply = gameManager.bloodSupply;
			bloodCounter.Init(bloodSupply);
			hideOnClose.SetActive(false);

			parentClosedPosition = movingInventoryParent.transform.localPosition;
			tabClosedPosition = tabParent.transform.localPosition;

			// Open positions are the closed ones shifted down; with a closed y of 0 and
			// parentOpenHeight 300, the drawer opens at y -300.
			parentOpenPosition = parentClosedPosition;
			parentOpenPosition.y -= parentOpenHeight;
			
			tabOpenPosition = tabClosedPosition;
			tabOpenPosition.y -= tabOpenHeight;

			inventoryPages[0].Init(gameManager.gameData.GetComponent<WeaponData>().GetStoreData(), this, gameManager.bloodSupply);
			inventoryPages[1].Init(gameManager.gameData.GetComponent<BackgroundData>().GetStoreData(), this, gameManager.bloodSupply);
			
			currentTabState = InventoryTabState.Weapons;
			inventoryPages[(int)currentTabState].gameObject.SetActive(true);
			inventoryPages[(int)currentTabState].OnTabOpen();

			// Passing -1 as the old index tells the page there is no previous item to unmark.
			inventoryPages[0].OnCurrentlyEquippedChange(-1, weaponManager.initiallyEquippedWeapon);
			inventoryPages[1].OnCurrentlyEquippedChange(-1, backgroundManager.initialBackgroundIndex);

			UpdateOwnedObjectStatus();
		}

		public void Update()
		{
			// The left arrow shows while the scroll view's x is below the page's xMax, and the
			// right arrow while it is above xMin, so both show when x lies strictly between them.
			float xMin = inventoryPages[(int)currentTabState].scrollViewXMin;
			float xMax = inventoryPages[(int)currentTabState].scrollViewXMax;
			bool showPointLeft = (scrollView.transform.localPosition.x < xMax);
			bool showPointRight = (scrollView.transform.localPosition.x > xMin);

			pointLeftSprite.SetActive(showPointLeft);
			pointRightSprite.SetActive(showPointRight);
		}

		public void ToggleInventory()
		{
			if(!isAnimating)
			{
				if(IsOpen)
				{
					StartCoroutine("Close");
				}
				else
				{
					StartCoroutine("Open");
				}
			}
		}
		
		public void OpenInventory()
		{
			if(!IsOpen && !isAnimating)
			{
				StartCoroutine("Open");
			}
		}
		
		public void CloseInventory()
		{
			if(IsOpen && !isAnimating)
			{
				StartCoroutine("Close");
			}
		}

		/// <summary>
		/// While a slide is running the close is retried after openDuration; if the inventory is
		/// closed or still animating by then, CloseInventory does nothing.
		/// </summary>
		public void OnSystemMenuOpen()
		{
			if(!isAnimating)
			{
				CloseInventory();
			}
			else
			{
				Invoke("CloseInventory", openDuration);
			}
		}

		private IEnumerator Open()
		{
			// The system menu is told before anything moves, and hideOnClose is enabled first so
			// the content is visible while it slides in.
			systemMenu.OnInventoryOpen();

			hideOnClose.SetActive(true);
			isAnimating = true;
			
			float timeStarted = Time.time;
			// The curve is sampled at the elapsed fraction; with openDuration 0.5 and 0.25 s
			// elapsed it reads openYCurve at 0.5. The loop stops before the fraction reaches 1,
			// and a zero duration skips it, so the positions are set exactly afterwards.
			while(Time.time - timeStarted < openDuration)
			{
				Vector3 newParentLocalPosition = Vector3.Lerp(parentClosedPosition, parentOpenPosition, openYCurve.Evaluate((Time.time - timeStarted) / openDuration));
				movingInventoryParent.localPosition = newParentLocalPosition;

				Vector3 newTabLocalPosition = Vector3.Lerp(tabClosedPosition, tabOpenPosition, openYCurve.Evaluate((Time.time - timeStarted) / openDuration));
				tabParent.localPosition = newTabLocalPosition;

				yield return null;
			}

			movingInventoryParent.localPosition = parentOpenPosition;
			tabParent.localPosition = tabOpenPosition;

			isAnimating = false;
		}
		
		private IEnumerator Close()
		{
			isAnimating = true;
			float timeStarted = Time.time;
			
			while(Time.time - timeStarted < closeDuration)
			{
				Vector3 newLocalPosition = Vector3.Lerp(parentOpenPosition, parentClosedPosition, closeYCurve.Evaluate((Time.time - timeStarted) / closeDuration));
				movingInventoryParent.localPosition = newLocalPosition;

				Vector3 newTabLocalPosition = Vector3.Lerp(tabOpenPosition, tabClosedPosition, closeYCurve.Evaluate((Time.time - timeStarted) / closeDuration));
				tabParent.localPosition = newTabLocalPosition;

				yield return null;
			}

			movingInventoryParent.localPosition = parentClosedPosition;
			tabParent.localPosition = tabClosedPosition;

			// Hidden only after the slide, keeping IsOpen true until the close has fully finished.
			hideOnClose.SetActive(false);
			isAnimating = false;
		}
		
		public void OnTabButtonPress(InventoryTabState pageToOpen)
		{
			// The scroll position is reset both before the old page is hidden and after the new
			// one is shown; pressing the current tab hides and re-shows the same page.
			scrollView.ResetPosition();

			inventoryPages[(int)currentTabState].gameObject.SetActive(false);
			inventoryPages[(int)currentTabState].OnTabClose();

			currentTabState = pageToOpen;
			inventoryPages[(int)currentTabState].gameObject.SetActive(true);
			inventoryPages[(int)currentTabState].OnTabOpen();

			scrollView.ResetPosition();
		}
		
		public void OnInventoryObjectPress(InventoryObjectButton button)
		{
			bool purchaseMade = false;
			
			if(!button.IsOwned())
			{
				// A cost equal to the current blood supply is affordable.
				if(button.GetBloodCost() <= bloodSupply.GetCurrent())
				{
					bloodSupply.SpendBlood(button.GetBloodCost());
					
					sfxPlayer.Play(sfxPurchaseSuccess);

					if(currentTabState == InventoryTabState.Weapons)
					{
						weaponManager.OnPurchase(button.GetIndex());
					}
					else if(currentTabState == InventoryTabState.Backgrounds)
					{
						backgroundManager.OnPurchase(button.GetIndex());
					}

					purchaseMade = true;

					// owned is changed only by InventoryObjectButton.SetOwnership, so the IsOwned
					// check below sees the new purchase only because this refresh runs first.
					UpdateOwnedObjectStatus();

					saveGameManager.Save();
				}
				else
				{
					bloodCounter.Blink();
					sfxPlayer.Play(sfxPurchaseFail);
				}
			}
			
			// Also runs just after a successful purchase, so a bought item is equipped at once.
			if(button.IsOwned())
			{
				if(currentTabState == InventoryTabState.Weapons)
				{
					EquipNewWeapon(button.GetIndex());
				}
				else if(currentTabState == InventoryTabState.Backgrounds)
				{
					SetNewBackground(button.GetIndex());
				}

				// After a purchase only the success sound plays, not the item's equip sound as
				// well.
				if(!purchaseMade)
				{
					sfxPlayer.Play(button.GetAudioOnEquip());
				}
			}
		}
		
		public void OnWorldInputDown()
		{
			if(IsOpen && !isAnimating)
			{
				StartCoroutine("Close");
			}
		}

		/// <summary>
		/// SetNewBackground only tells the backgroundManager; in this file the background page's
		/// equip markers change only here.
		/// </summary>
		public void OnBackgroundChanged(int oldIndex, int newIndex)
		{
			inventoryPages[1].OnCurrentlyEquippedChange(oldIndex, newIndex);
		}
		
		public void UpdateOwnedObjectStatus()
		{
			inventoryPages[0].OnUpdateOwnership(weaponManager.GetOwnedStatus());
			inventoryPages[1].OnUpdateOwnership(backgroundManager.GetOwnedStatus());
		}

		/// <summary>
		/// Both pages mark their first item as equipped and unmark every other.
		/// </summary>
		public void OnDataReset()
		{
			inventoryPages[0].OnDataReset(0);
			inventoryPages[1].OnDataReset(0);
		}

		private void EquipNewWeapon(int weaponIndex)
		{
			// The markers are moved before EquipNew, while GetEquippedIndex still returns the
			// weapon being replaced.
			inventoryPages[0].OnCurrentlyEquippedChange(weaponManager.GetEquippedIndex(), weaponIndex);
			weaponManager.EquipNew(weaponIndex);
		}

		private void SetNewBackground(int backgroundIndex)
		{
			backgroundManager.ChangeBackgroundTo(backgroundIndex, false);
		}
	}
}
