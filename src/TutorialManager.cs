/*
 * Shows a two-step pointer tutorial that guides the first weapon purchase. Once blood reaches the
 * cost of store item 1, an arrow points at the inventory button. When the inventory is then
 * opened, an arrow on that item's stock button replaces it. Owning more than one weapon hides both
 * arrows and disables the component, and OnDataReset restarts the sequence after a progress wipe.
 */
using UnityEngine;
using ZalbeTix.Weapons;
using ZalbeTix.Data;
using ZalbeTix.UI;

namespace ZalbeTix
{
    public class TutorialManager : MonoBehaviour
    {
        private BloodSupply bloodSupply;
        private WeaponManager weaponManager;
        private Inventory inventory;
        private WeaponData weaponData;
        private bool triggeredStep_1 = false;
        private bool triggeredStep_2 = false;
        /// <summary>
        /// Blood cost of store entry 1, read in Init.
        /// </summary>
        private int bloodToTriggerStep_1 = -1;

        public GameObject pointToInventoryOpenButton;
        public GameObject pointToFirstPurchase;
        private Transform firstPurchaseStockButton;

        public void Init(GameManager gameManager)
        {
            this.bloodSupply = gameManager.bloodSupply;
            this.weaponManager = gameManager.weaponManager;
            this.inventory = gameManager.inventory;

            this.weaponData = gameManager.gameData.GetComponent<WeaponData>();
            this.bloodToTriggerStep_1 = this.weaponData.GetStoreData()[1].bloodCost;

            this.firstPurchaseStockButton = inventory.inventoryPages[0].GetStockButton(1).transform;
            // Parents the second pointer to stock button 1 on page 0, so it moves with that
            // button.
            this.pointToFirstPurchase.transform.parent = firstPurchaseStockButton;

            this.enabled = true;
            this.pointToInventoryOpenButton.SetActive( false );
            this.pointToFirstPurchase.SetActive( false );

            // Evaluated once right away, so loaded progress is shown before the first frame.
            this.Update();
        }

        private void Update()
        {
            // Trigger first bit of tutorial:
            if( !this.triggeredStep_1 && this.bloodSupply.GetCurrent() >= this.bloodToTriggerStep_1)
            {
                // Stays triggered even if blood later drops below the threshold.
                this.triggeredStep_1 = true;
                this.pointToInventoryOpenButton.SetActive( true );
            }
            
            // Trigger second bit:
            if( this.triggeredStep_1 && !this.triggeredStep_2 && this.inventory.IsOpen )
            {
                this.triggeredStep_2 = true;
                this.pointToInventoryOpenButton.SetActive( false );
                this.pointToFirstPurchase.SetActive( true );
            }

            // Get weapon -> deactivate tutorial:
            if( this.weaponManager.GetOwnedItemCount() > 1)
            {
                // Weapon 0 is always owned, so a count above 1 means some purchase has happened,
                // whichever step was reached.
                this.pointToInventoryOpenButton.SetActive( false );
                this.pointToFirstPurchase.SetActive( false );
                this.enabled = false;
            }
        }

        public void OnDataReset()
        {
            // Clears both steps. The blood threshold and pointer parent set in Init are kept.
            this.triggeredStep_1 = false;
            this.triggeredStep_2 = false;

            this.enabled = true;
            this.pointToInventoryOpenButton.SetActive( false );
            this.pointToFirstPurchase.SetActive( false );
        }
    }
}
