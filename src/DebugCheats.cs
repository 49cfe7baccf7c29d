/*
 * Debug shortcuts that grant blood or unlock every shop item, reachable through the 1 and 2 keys
 * or by index from an on-screen cheat menu. Awake fills the action list in key order, so
 * debugMethods[0] runs Cheat_1 and debugMethods[1] runs Cheat_2, and both Update and CallCheat
 * rely on that order.
 */
using UnityEngine;
using ZalbeTix.UI;
using ZalbeTix.Weapons;
using ZalbeTix.Data;
using System;
using System.Collections.Generic;



namespace ZalbeTix
{
    public class DebugCheats : MonoBehaviour
    {
        public GameManager gameManager;
        public WeaponManager weaponManager;
        public BackgroundManager backgroundManager;
        public Inventory inventory;
        public BloodSupply bloodSupply;
        public SaveGameManager saveGameManager;
        private List<Action> debugMethods;

        public bool enableDebugMenu;
        public GameObject debugCheatMenuRoot;
        /// <summary>
        /// Menu visibility is read from and written to the root object's active state instead of a
        /// separate field.
        /// </summary>
        public bool MobileCheatsOn
        {
            get
            {
                return debugCheatMenuRoot.activeSelf;
            } 
            set
            {
                debugCheatMenuRoot.SetActive(value);
            }
        }



        private void Awake()
        {
            debugMethods = new List<Action>();
            debugMethods.Add(() => Cheat_1());
            debugMethods.Add(() => Cheat_2());
        }
        
        
        
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                debugMethods[0]();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                debugMethods[1]();
            }
        }



        public void CallCheat(int index)
        {
            if (index < debugMethods.Count)
            {
                debugMethods[index]();
            }
        }



        // Add a chunk of blood
        private void Cheat_1()
        {
            bloodSupply.AddBlood(1000);
        }



        // Unlock everything
        private void Cheat_2()
        {
            // Ownership changes before the inventory refresh so the UI shows the new unlocks.
            backgroundManager.UnlockEverything();
            weaponManager.UnlockEverything();
            inventory.UpdateOwnedObjectStatus();
        }



        public void OnDebugMenuOpenInputEntered()
        {
            if (enableDebugMenu)
            {
                MobileCheatsOn = true;
            }
        }



        /// <summary>
        /// Closing is not gated by enableDebugMenu, so the menu can be hidden whatever that flag
        /// is.
        /// </summary>
        public void OnDebugMenuCloseInputEntered()
        {
            MobileCheatsOn = false;
        }
    }
}
