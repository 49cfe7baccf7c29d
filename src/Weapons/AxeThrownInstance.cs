/*
 * Drives a thrown axe: once Init has supplied the managers and OnThrow has started the flight
 * clock, Update tests the blade edge against the character each frame while flying. The first part
 * found takes the strike, which splats blood, pushes the part, sticks the axe to it and hands
 * blood and damage to the AxeController. A throw that hits nothing within disableTimeout is hidden
 * and stopped, so each throw ends either in one strike or in a timeout.
 */
using UnityEngine;
using ZalbeTix.Character;
using System.Linq;

namespace ZalbeTix.Weapons
{
    public class AxeThrownInstance : MonoBehaviour
    {
        private CharacterManager characterManager;
        private EffectsManager effectsManager;
        private SFXPlayer sfxPlayer;
        private AxeController axeController;

        public BloodiedSpriteManager bloodiedSpriteManager;

        public Transform bladeEdgeStart;
        public Transform bladeEdgeEnd;

        public int bloodRewardOnThrownHit;
        public float damageOnThrownHit;
        public float strikeImpactForceMultiplier;

        private bool flying;

        public SFXClip sfxStrikeImpact;

        private float timeThrown;
        public float disableTimeout;

        /// <summary>
        /// Must run before the axe flies, since Update and OnAxeStrikeBody use these references; it
        /// also puts the bloodied sprites on their first level.
        /// </summary>
        public void Init(EffectsManager effectsManager, CharacterManager characterManager, SFXPlayer sfxPlayer, AxeController axeController)
        {
            this.effectsManager = effectsManager;
            this.characterManager = characterManager;
            this.sfxPlayer = sfxPlayer;
            this.axeController = axeController;

            bloodiedSpriteManager.Init();
        }

        public void Update()
        {
            if (flying)
            {
                // Check for collision over two points instead of a single point (lasts one frame)
                Collider2D[] partsHit = characterManager.GetPartsOver(bladeEdgeStart.position, bladeEdgeEnd.position);
                
                Collider2D primaryHitPart = null;
                if (partsHit.Length > 0)
                {
                    // Only the first part returned is struck, even when the edge crosses several.
                    primaryHitPart = partsHit.First();
                }

                if (primaryHitPart)
                {
                    Vector3 point = characterManager.GetBestIntersectionPointForEdge(primaryHitPart.transform.position, bladeEdgeStart.position, bladeEdgeEnd.position, true);
                    this.OnAxeStrikeBody(primaryHitPart, point);
                }
                else
                {
                    // Hide the thrown axe if it doesn't hit anything after a timeout to stop it continuing to affect gameplay
                    if (Time.time - timeThrown > disableTimeout)
                    {
                        // Deactivating, clearing flying and zeroing velocity together leave the
                        // axe still and idle until the next OnThrow.
                        gameObject.SetActive(false);
                        flying = false;
                        rigidbody2D.velocity = Vector2.zero;
                    }
                }
            }
        }

        public void OnThrow()
        {
            // Sets the start time for the disableTimeout check in Update; flying stays false, and
            // Update does nothing, until this is called.
            timeThrown = Time.time;
            flying = true;
        }

        public void OnAxeStrikeBody(Collider2D partHit, Vector3 pointOfImpact)
        {
            effectsManager.PlayLargeSplat(pointOfImpact);

            if (partHit.rigidbody2D)
            {
                // The impulse is taken from the axe's velocity before it is zeroed below, so a
                // faster throw shoves the part harder; e.g. velocity (8, -2) with multiplier 0.5
                // gives an impulse of (4, -1).
                Vector2 forceAppliedToBody = rigidbody2D.velocity * strikeImpactForceMultiplier;
                partHit.rigidbody2D.AddForce(forceAppliedToBody, ForceMode2D.Impulse);
            }

            // Stick the axe to the body where it hit
            transform.parent = partHit.transform;
            // Zeroing the motion and making the body kinematic keeps physics from pulling the axe
            // off the part it is now parented to.
            rigidbody2D.velocity = Vector3.zero;
            rigidbody2D.angularVelocity = 0.0f;
            rigidbody2D.isKinematic = true;

            axeController.AddBlood(bloodRewardOnThrownHit);
            bloodiedSpriteManager.Update(bloodRewardOnThrownHit);

            axeController.ApplyDamage(damageOnThrownHit);
            // Clearing flying stops Update from striking again, so one throw pays its blood and
            // damage once.
            flying = false;
            sfxPlayer.Play(sfxStrikeImpact);
        }
    }
}
