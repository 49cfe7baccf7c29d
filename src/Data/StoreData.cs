/*
 * Serializable shop entry giving one item's label, preview prefab, equip sound and blood price.
 */
using UnityEngine;



namespace ZalbeTix.Data
{
    [System.Serializable]
    public class StoreData
    {
        public string storeLabelString;
        public GameObject storeSpritePrefab;
        public SFXClip sfxEquip;
        public int bloodCost;
    }
}
