/*
 * Drives a system menu panel whose open state is just its GameObject being active. Opening it
 * notifies the inventory, and OnInventoryOpen closes it. It also flips audio mute with matching
 * icons and puts data reset behind a confirm window. Init must run first to cache the managers and
 * start everything hidden.
 */
using UnityEngine;

namespace ZalbeTix.UI {
	public class SystemMenu : MonoBehaviour {
		private GameManager gameManager;
		private AudioManager audioManager;
		private Inventory inventory;

		public GameObject confirmDataResetWindow;

		public UISprite audioOffSprite;
		public UISprite audioOnSprite;

		public void Init(GameManager gameManager) {
			this.gameManager = gameManager;

			audioManager = gameManager.audioManager;
			inventory = gameManager.inventory;

			// Exactly one icon shows, matching the current mute state.
			audioOnSprite.gameObject.SetActive(!audioManager.Muted);
			audioOffSprite.gameObject.SetActive(audioManager.Muted);

			gameObject.SetActive(false);

			confirmDataResetWindow.SetActive(false);
		}

		public bool IsOpen() {
			return gameObject.activeSelf;
		}

		private void Open() {
			gameObject.SetActive(true);
			inventory.OnSystemMenuOpen();
		}

		private void Close() {
			gameObject.SetActive(false);
		}

		public void OnTapSystemMenuButton() {
			if (IsOpen()) {
				  Close();
			} else {
				  Open();
			}
		}

		public void OnTapCloseSystemMenuButton() {
			Close();
		}

		public void OnTapToggleAudio() {
			audioManager.Muted = !audioManager.Muted;
			audioOnSprite.gameObject.SetActive(!audioManager.Muted);
			audioOffSprite.gameObject.SetActive(audioManager.Muted);
		}

		public void OnTapResetGameData() {
			confirmDataResetWindow.SetActive(true);
		}

		public void OnTapCancelResetGameData() {
			confirmDataResetWindow.SetActive(false);
		}

		public void OnTapConfirmResetGameData() {
			gameManager.ResetGameData();

			confirmDataResetWindow.SetActive(false);
			Close();
		}

		/// <summary>
		/// Open notifies the inventory in turn, so the two panels close each other rather than
		/// stacking.
		/// </summary>
		public void OnInventoryOpen() {
			if (IsOpen()) {
				Close();
			}
		}
    }
}
