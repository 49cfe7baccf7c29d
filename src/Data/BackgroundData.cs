/*
 * Holds the inspector-assigned background list; GetStoreData copies each shop entry into an array
 * in the same order, so store index i refers to backgrounds[i].
 */
using UnityEngine;



namespace ZalbeTix.Data
{
    public class BackgroundData : MonoBehaviour
    {
        public Background[] backgrounds;

        public StoreData[] GetStoreData()
        {
            StoreData[] returnData = new StoreData[backgrounds.Length];

            for (int i = 0; i < backgrounds.Length; i++)
            {
                returnData[i] = backgrounds[i].storeData;
            }

            return returnData;
        }
    }



    [System.Serializable]
    public class Background
    {
        public string name;
        public GameObject prefab;
        public StoreData storeData;
    }
}
