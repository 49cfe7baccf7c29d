/*
 * Builds one hidden instance per background from the data, tracks which backgrounds the player
 * owns, and switches the visible one. A switch happens either at once or through a coroutine that
 * starts the new music, flashes a black overlay and swaps the visuals while the screen is dark.
 * Each swap tells the inventory the old and new index and retints the character and weapon
 * sprites. Init must run before any other call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ZalbeTix.Character;
using ZalbeTix.Weapons;
using ZalbeTix.UI;
using ZalbeTix.Data;

namespace ZalbeTix
{
	public class BackgroundManager : MonoBehaviour 
	{
		private MusicManager musicManager;
		private CharacterManager characterManager;
		private WeaponManager weaponManager;
		private ColorOverlay colorOverlay;
		private Inventory inventory;

		private BackgroundBehaviour[] backgrounds;
		/// <summary>
		/// Indexed like the backgrounds array; true means the player owns that background.
		/// </summary>
		private List<bool> ownedStatus;

		public Transform backgroundParent;
		public int initialBackgroundIndex;

		/// <summary>
		/// -1 until the first background is shown, so GetCurrent returns null until then.
		/// </summary>
		private int indexOfCurrent = -1;

		public float fadeInDuration = 1f;
		public float fadeOutDuration = 2f;
		public AnimationCurve fadeLerpCurve;
		private bool isTransitioning;

		public void Init(BackgroundData data, GameManager gameManager)
		{
			musicManager = gameManager.musicManager;
			characterManager = gameManager.character;
			weaponManager = gameManager.weaponManager;
			colorOverlay = gameManager.colorOverlay;
			inventory = gameManager.inventory;

			ownedStatus = new List<bool>();
			for (int i = 0; i < data.backgrounds.Length; i++ )
			{
				ownedStatus.Add(false);
			}
			// The first background always starts owned, so the data must list at least one
			// background.
			ownedStatus[0] = true;

			backgrounds = new BackgroundBehaviour[data.backgrounds.Length];
			for (int i = 0; i < data.backgrounds.Length; i++)
			{
				GameObject newBackground = Instantiate (data.backgrounds[i].prefab, Vector3.zero, Quaternion.identity) as GameObject;
				newBackground.transform.parent = backgroundParent;
				newBackground.name = data.backgrounds[i].name;

				BackgroundBehaviour behaviour = newBackground.GetComponent<BackgroundBehaviour>();
				// If the prefab lacks the component, this slot stays null.
				if (behaviour)
				{	
					backgrounds[i] = newBackground.GetComponent<BackgroundBehaviour>();
				}
				else
				{
					Debug.LogError("Behaviour not found on " + data.backgrounds[i].name + "'s prefab");
				}

				// Every instance starts hidden; only FlipBackgroundVisualsTo activates one.
				newBackground.SetActive(false);
			}

		}

		public void ApplySaveData(List<bool> newOwnedStatus)
		{
			// Copies by position, so a shorter saved list leaves later entries unchanged; the
			// saved list must not be longer than ownedStatus.
			for (int i = 0; i < newOwnedStatus.Count; i++)
			{
				ownedStatus[i] = newOwnedStatus[i];
			}
		}

		public List<bool> GetOwnedStatus()
		{
			// Returns the live list, so a caller that edits it changes the owned state directly.
			return ownedStatus;
		}

		public void ResetOwnedStatus(int listSize)
		{
			ownedStatus = new List<bool>();
			for (int i = 0; i < listSize; i++ )
			{
				ownedStatus.Add(false);
			}
			ownedStatus[0] = true;
		}

		public void OnPurchase(int indexPurchased)
		{
			ownedStatus[indexPurchased] = true;
		}

		public int GetCurrentIndex()
		{
			return indexOfCurrent;
		}

		public BackgroundBehaviour GetCurrent()
		{
			if (indexOfCurrent == -1)
			{
				return null;
			}
			return backgrounds[indexOfCurrent];
		}

		public void ChangeBackgroundTo(int index, bool instantChange)
		{
			// Ignored while a transition is running or when the target is already the current
			// background.
			if (backgrounds[index] != GetCurrent() && isTransitioning == false)
			{
				if (instantChange)
				{
					FlipBackgroundVisualsTo(index);
				}
				else
				{
					StartCoroutine("TransitionBackgroundTo", index);
				}
			}
		}

		private IEnumerator TransitionBackgroundTo(int index)
		{
			isTransitioning = true;
			
			//tell music player to start playing this bg's music
			musicManager.OnBackgroundTransition(backgrounds[index].music);
			// The flash lasts fadeInDuration + fadeOutDuration, and the swap below happens
			// fadeInDuration into it.
			colorOverlay.PlayFlashOverlay(Color.black, fadeLerpCurve, fadeInDuration + fadeOutDuration);

			yield return new WaitForSeconds(fadeInDuration);

			// Forces full black so the swap is hidden, then waits one frame before swapping.
			colorOverlay.SetColorTo(Color.black);

			yield return null;

			FlipBackgroundVisualsTo(index);

			yield return new WaitForSeconds(fadeOutDuration);

			isTransitioning = false;
		}

		private void FlipBackgroundVisualsTo(int newIndex)
		{
			if (GetCurrent())
			{
				GetCurrent().gameObject.SetActive(false);
			}

			// Called before indexOfCurrent changes so the inventory receives the old index, which
			// is -1 on the first switch.
			inventory.OnBackgroundChanged(indexOfCurrent, newIndex);

			indexOfCurrent = newIndex;

			GetCurrent().gameObject.SetActive(true);

			characterManager.SetSpriteTintTo(GetCurrent().objectTintColor);
			weaponManager.SetSpriteTintTo(GetCurrent().objectTintColor);
		}

		public void UnlockEverything()
		{
			for (int i = 0; i < ownedStatus.Count; i ++)
			{
				ownedStatus[i] = true;
			}
		}
	}

}
