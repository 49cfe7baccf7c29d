/*
 * Holds the inspector-assigned weapon list; GetStoreData copies each weapon's shop entry into an
 * array in the same order, so store index i maps to weapons[i].
 */
using UnityEngine;



namespace ZalbeTix.Data
{
    public class WeaponData : MonoBehaviour
    {
        public Weapon[] weapons;



        public StoreData[] GetStoreData()
        {
            StoreData[] returnData = new StoreData[weapons.Length];

            for (int i = 0; i < weapons.Length; i++)
            {
                returnData[i] = weapons[i].storeData;
            }

            return returnData;
        }
    }



    [System.Serializable]
    public class Weapon
    {
        public string name;
        public GameObject interactionPrefab;
        public StoreData storeData;
    }
}
