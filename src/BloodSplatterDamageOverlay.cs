/*
 * Keeps a fixed pool of blood-patch sprites placed just beyond the top or bottom edge of the
 * camera view, and shows more of them as health drops. Init must run first: it copies the screen
 * bounds from the game manager and instantiates the whole pool as children of this object.
 * OnDamageChange then only switches pooled objects on or off and never creates or destroys any.
 */
using UnityEngine;
using System.Collections.Generic;



namespace ZalbeTix
{
    public class BloodSplatterDamageOverlay : MonoBehaviour
    {
        private const int MAX_PATCH_COUNT = 20;
        private ScreenBounds screenBounds;

        public float patchSizeMin;
        public float patchSizeMax;
        public float patchOffset;

        public GameObject patchPrefab;

        private List<SpriteRenderer> patches;



        public void Init(GameManager gameManager)
        {
            screenBounds = gameManager.screenBounds;
            InitPatches();
        }



        private void InitPatches()
        {
            patches = new List<SpriteRenderer>();
            patches.Capacity = MAX_PATCH_COUNT;

            for (int i = 0; i < MAX_PATCH_COUNT; i++)
            {
                Vector3 randomSpawnPosition = Vector3.zero;
                randomSpawnPosition.x = UnityEngine.Random.Range(0f, screenBounds.playableWorldWidth) - screenBounds.playableWorldWidth / 2f + screenBounds.camera.transform.position.x;
                // The camera-relative height is the distance from the camera to the screen top
                // plus patchOffset, so every patch sits that far from the camera centre
                // vertically.
                randomSpawnPosition.y = screenBounds.GetWorldYOfScreenTop() - screenBounds.camera.transform.position.y + patchOffset;

                // Half the patches get their height above the camera mirrored, placing them below
                // instead of above.
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    randomSpawnPosition.y *= -1;
                }

                randomSpawnPosition.y += screenBounds.camera.transform.position.y;

                // Each patch gets a random angle about the Z axis.
                GameObject instance = GameObject.Instantiate(patchPrefab, randomSpawnPosition, Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward)) as GameObject;
                instance.name = "Blood Patch " + i;
                instance.transform.parent = transform;

                float scale = UnityEngine.Random.Range(patchSizeMin, patchSizeMax);
                instance.transform.localScale = new Vector3(scale, scale, 1);
                SpriteRenderer spriteRenderer = instance.GetComponent<SpriteRenderer>();

                patches.Add(spriteRenderer);
            }
        }



        public void OnDamageChange(float newHealthLevel)
        {
            // Treating health as a fraction, 0.75 gives 20 - floor(15) = 5 patches, 1 gives none
            // and 0 gives all 20; patches are switched on from index 0 upward.
            int numPatchesToShow = MAX_PATCH_COUNT - Mathf.FloorToInt(MAX_PATCH_COUNT * newHealthLevel);

            for (int i = 0; i < MAX_PATCH_COUNT; i++)
            {
                if (i < numPatchesToShow)
                {
                    patches[i].gameObject.SetActive(true);
                }
                else
                {
                    patches[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
