using UnityEngine;



namespace ZalbeTix.Data
{
    public class SaveGameManager : MonoBehaviour
    {
        private SaveData currentData;
        
        private BloodSupply bloodSupply;
        private ZalbeTix.Weapons.WeaponManager weaponManager;
        private BackgroundManager backgroundManager;
        private ZalbeTix.UI.Inventory inventory;



        /// <summary>
        /// Must run before LoadSaveData, which hands loaded data to these references.
        /// </summary>
        public void Init(GameManager gameManager)
        {
            bloodSupply = gameManager.bloodSupply;
            weaponManager = gameManager.weaponManager;
            backgroundManager = gameManager.backgroundManager;
            inventory = gameManager.inventory;
        }



        /// <summary>
        /// Must run before Save, which writes through currentData.
        /// </summary>
        public void LoadSaveData()
        {
            // Check for save data
            currentData = new SaveData();

            // With no file, or fewer than three fields, the world keeps its current state.
            if (currentData.containsLoadedData)
            {
                // Apply save
                ApplySaveDataToWorld(currentData);
            }
        }



        public void Save()
        {
            // Take current world state, create a save data, and then save that data to disk.
            ApplyWorldToSaveData(currentData);

            currentData.Save();
        }



        /// <summary>
        /// Prints the current in-memory save data.
        /// (Can't print a file from disk unless the game is shut off and reloaded)
        /// </summary>
        public void PrintCurrentData()
        {
            Debug.Log(currentData.ToString());
        }



        private void ApplySaveDataToWorld(SaveData data)
        {
            // Do not give the player money. It's already been factored in when the game has saved restored their blood.
            bloodSupply.SetBloodTo(data.blood);

            weaponManager.ApplySaveData(data.ownedWeapons);
            backgroundManager.ApplySaveData(data.ownedBackgrounds);

            // Runs after both managers so the inventory shows the loaded ownership.
            inventory.UpdateOwnedObjectStatus();
        }



        /// <summary>
        /// Replaces the saved lists with the managers' current ones rather than merging them.
        /// </summary>
        private void ApplyWorldToSaveData(SaveData data)
        {
            // Keep track of blood
            data.blood = bloodSupply.GetCurrent();

            // Keep track of purchased weapons
            data.ownedWeapons = weaponManager.GetOwnedStatus();

            // Keep track of purchased backgrounds
            data.ownedBackgrounds = backgroundManager.GetOwnedStatus();
        }
    }
}
