/*
 * Owns one instance of every weapon prefab listed in WeaponData, tracks which are owned, and
 * routes input and Unity updates to the single equipped weapon. Init creates all weapons inactive
 * under weaponRoot, builds the owned list with index 0 always owned, and activates the initially
 * equipped weapon. InputManager feeds positions, taps, drags and releases here. Taps and releases
 * are resolved to the character part under the point before they reach the weapon. Ownership
 * changes come from purchases, save data, resets and unlock-all.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalbeTix.Character;
using ZalbeTix.Data;

namespace ZalbeTix.Weapons
{
    public class WeaponManager : MonoBehaviour
    {
        public int initiallyEquippedWeapon = 0;
        public Transform weaponRoot;

        /// <summary>
        /// Indexed like WeaponData.weapons; ownedStatus, equippedWeaponIndex and purchase indices
        /// all share these positions.
        /// </summary>
        private WeaponBehaviour[] weapons;
        private List<bool> ownedStatus;
        /// <summary>
        /// -1 until Init, so GetEquipped cannot be used before then.
        /// </summary>
        private int equippedWeaponIndex = -1;
        
        private CharacterManager character;
        private Vector3 currentInputWorldPos;

        public void Init(GameManager gameManager, WeaponData weaponData)
        {
            this.character = gameManager.character;

            this.InstantiateWeaponObjects( gameManager, weaponData );

            this.ownedStatus = new List<bool>();
            for( int i = 0; i < weaponData.weapons.Length; i++ )
            {
                this.ownedStatus.Add(false);
            }
            // Always available from the start
            this.ownedStatus[0] = true;

            // No ownership check happens here or in EquipNew, so callers decide which indices may
            // be equipped.
            this.equippedWeaponIndex = this.initiallyEquippedWeapon;
            this.GetEquipped().gameObject.SetActive( true );
            this.GetEquipped().OnEquip();
        }

        public void ApplySaveData(List<bool> newOwnedStatus)
        {
            // Copies entries one by one into the existing list, so newOwnedStatus must not be
            // longer than the weapon list. If it is shorter, the later entries keep their current
            // values.
            for( int i = 0; i < newOwnedStatus.Count; i++ )
            {
                this.ownedStatus[i] = newOwnedStatus[i];
            }
        }

        private void InstantiateWeaponObjects(GameManager gameManager, WeaponData data)
        {
            this.weapons = new WeaponBehaviour[ data.weapons.Length ];

            for( int i = 0; i < data.weapons.Length; i++ )
            {
                // Each prefab instance is named after its data entry and parented under
                // weaponRoot, then initialised and left inactive until equipped.
                GameObject prefabInstance = Instantiate( data.weapons[i].interactionPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
                prefabInstance.transform.parent = this.weaponRoot;
                prefabInstance.name = data.weapons[i].name;

                WeaponBehaviour newWeaponBehaviour = prefabInstance.GetComponent<WeaponBehaviour>();

                if( newWeaponBehaviour )
                {
                    this.weapons[i] = prefabInstance.GetComponent<WeaponBehaviour>();
                }
                else
                {
                    Debug.LogError( "Behaviour not found on " + data.weapons[i].name + "'s prefab" );
                }
                
                newWeaponBehaviour.Init( gameManager );
                
                prefabInstance.SetActive( false );
            }
        }

        private void Update()
        {
            // Only the equipped weapon receives per-frame and physics updates.
            this.GetEquipped().OnUpdate();
        }

        private void FixedUpdate()
        {
            this.GetEquipped().OnFixedUpdate();
        }

        public WeaponBehaviour GetEquipped()
        {
            return this.weapons[ this.equippedWeaponIndex ];
        }

        public int GetEquippedIndex()
        {
            return this.equippedWeaponIndex;
        }

        public List<bool> GetOwnedStatus()
        {
            // Returns the live list, not a copy, so changes made by the caller alter ownership.
            // ResetOwnedStatus replaces the list, leaving earlier references pointing at the old
            // one.
            return this.ownedStatus;
        }

        public int GetOwnedItemCount()
        {
            int count = 0;
            
            for( int i = 0; i < this.ownedStatus.Count; i++ )
            {
                if( this.ownedStatus[i] ) count++;
            }

            return count;
        }

        public void ResetOwnedStatus(int listSize)
        {
            // listSize must be at least 1, because entry 0 is then set to owned.
            this.ownedStatus = new List<bool>();

            for( int i = 0; i < listSize; i++ )
            {
                ownedStatus.Add(false);
            }

            // Always available
            this.ownedStatus[0] = true;
        }

        public void OnPurchase(int indexPurchased)
        {
            this.ownedStatus[ indexPurchased ] = true;
        }

        public void SetSpriteTintTo(Color newTint)
        {
            // Tint and reset reach every weapon, including inactive ones.
            foreach( WeaponBehaviour weapon in this.weapons )
            {
                weapon.SetSpriteTintTo( newTint );
            }
        }
        
        public void OnCharacterReset()
        {
            foreach( WeaponBehaviour weapon in this.weapons )
            {
                weapon.OnCharacterReset();
            }
        }

        public void EquipNew(int weaponIndex)
        {
            // The old weapon is unequipped and deactivated before the index changes. Passing the
            // current index re-runs Unequip and Equip on the same weapon.
            this.GetEquipped().Unequip();
            this.GetEquipped().gameObject.SetActive( false );
            this.equippedWeaponIndex = weaponIndex;
            this.GetEquipped().gameObject.SetActive( true );
            this.GetEquipped().Equip();
        }

        public void OnInputUpdate(Vector3 inputWorldPosition)
        {
            this.GetEquipped().SetPositionOfLastWorldInput( inputWorldPosition );
        }

        public void OnInputDown(Vector3 inputWorldPosition)
        {
            // partHit may be null when no character part is under the point; the weapon receives
            // it either way.
            Collider2D partHit = this.character.GetPartAt( inputWorldPosition );
            this.GetEquipped().OnTapDown( inputWorldPosition, partHit );
        }

        public void OnInputDrag(Vector3 inputWorldDelta)
        {
            this.GetEquipped().OnDrag( inputWorldDelta );
        }

        public void OnInputUp(Vector3 inputWorldPosition)
        {
            Collider2D overPart= this.character.GetPartAt( inputWorldPosition );
            this.GetEquipped().OnRelease( inputWorldPosition, overPart );
        }

        public void UnlockEverything()
        {
            for( int i = 0; i < this.ownedStatus.Count; i++ )
            {
                this.ownedStatus[i] = true;
            }
        }
    }
}
