/*
 * Maps collected blood onto a level index and shows that level's sprite on every listed renderer
 * at once. Init finds the shortest sprite array, which caps the level, and must run before Update
 * or Reset do anything; with no sets, or any empty set, both stay inert.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
    [System.Serializable]
    public class BloodiedSpriteManager
    {
        public SpriteSet[] spriteRenderersToUpdate;

        public int bloodNeededPerLevel;

        private int bloodCollected;

        /// <summary>
        /// -1 marks that Init has not yet seen a set.
        /// </summary>
        private int minSetLength = -1;

        [System.Serializable]
        public class SpriteSet
        {
            public SpriteRenderer spriteToBloody;
            public Sprite[] spriteSet;

            /// <summary>
            /// Stays -1 until the first SetToIndex, and GetCurrentIndex reports it as is.
            /// </summary>
            private int currentIndex = -1;

            public int GetCurrentIndex()
            {
                return currentIndex;
            }

            public void SetToIndex(int newIndex)
            {
                this.currentIndex = newIndex;

                spriteToBloody.sprite = spriteSet[newIndex];
            }
        }

        public void Init()
        {
            // Sanity check that the sprit array lengths are not 0
            foreach (var spriteSet in spriteRenderersToUpdate)
            {
                if (minSetLength == -1 || spriteSet.spriteSet.Length < minSetLength)
                {
                    minSetLength = spriteSet.spriteSet.Length;
                }
            }

            if (minSetLength > 0)
            {
                foreach (var spriteSet in spriteRenderersToUpdate)
                {
                    spriteSet.SetToIndex(0);
                }
            }
        }

        public void Update(int bloodAdded)
        {
            if (minSetLength > 0)
            {
                bloodCollected += bloodAdded;

                // Integer division gives whole levels, clamped to the shortest set: with
                // bloodNeededPerLevel 10, blood 25 and a shortest set of 3, min(2, 2) = 2, and
                // blood 45 also stays at 2. bloodNeededPerLevel must be nonzero.
                int newIndex = Mathf.Min((bloodCollected / bloodNeededPerLevel), this.minSetLength - 1);

                for (int i = 0; i < spriteRenderersToUpdate.Length; i++)
                {
                    spriteRenderersToUpdate[i].SetToIndex(newIndex);
                }
            }
        }

        public void Reset()
        {
            if (minSetLength > 0)
            {
                this.bloodCollected = 0;

                for (int i = 0; i < spriteRenderersToUpdate.Length; i++)
                {
                    spriteRenderersToUpdate[i].SetToIndex(0);
                }
            }
        }

        public int GetCurrentIndex()
        {
            // Using index from first renderer in array
            return spriteRenderersToUpdate[0].GetCurrentIndex();
        }

        public void SetToIndex(int newIndex)
        {
            // Rebases the blood count to the start of the level so later Update calls build from
            // it; this index is not clamped to the set lengths.
            this.bloodCollected = bloodNeededPerLevel * newIndex;

            for (int i = 0; i < spriteRenderersToUpdate.Length; i++)
            {
                this.spriteRenderersToUpdate[i].SetToIndex(newIndex);
            }
        }
    }
}
