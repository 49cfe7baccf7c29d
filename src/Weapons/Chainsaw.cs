/*
 * Runs the chainsaw weapon: a tap snaps it to the input point, oriented by which side of the
 * character's centre that point is on, and a release hides it and winds its sounds down. Each
 * physics step OnFixedUpdate pulls the body toward the last input with a random shake and props it
 * up with a side-specific force. While active, it also flips the animation frame and tests the
 * chain segment against the character. Contact is tracked across steps through wasChainInBody:
 * entering starts the blood fountain and flesh sound, staying pays blood and damage and pushes
 * both bodies on a cooldown, and leaving stops them.
 */
using UnityEngine;
using System.Collections;
using ZalbeTix.Character;

namespace ZalbeTix.Weapons
{
    public class Chainsaw : WeaponBehaviour
    {
        // Directs the input position to the weapon position
        public Transform originOffset;

        // Represents the origin that bends the saw around
        public Rigidbody2D centreOfWeight;
        public Vector2 holdUprightForceLeftFacing;
        public Vector2 holdUprightForceRightFacing;
        /// <summary>
        /// Chosen in Activate from the left or right facing value and applied every physics step.
        /// </summary>
        private Vector2 currentUprightForce;

        private bool isFlipped;

        // Animating the swinging motion
        public SpriteRenderer chainsawSprite;
        public Sprite[] animateSprites;
        public float animationSpeed;
        private float timeOfLastSpriteChange;
        /// <summary>
        /// Which sprite the next animation change shows: true picks the bloodied set-zero sprite,
        /// false the matching animateSprites frame.
        /// </summary>
        public bool onSpriteSetZero = true;

        public Rigidbody2D draggedWeapon;
        private Vector3 draggedWeaponBaseLocalPosition;
        private Quaternion draggedWeaponBaseLocalRotation;
        public float followVelocity = 20f;

        //Shaking effect
        public float vibrationIntensity;

        //Impact calculations
        public Transform impactPointLeftFacingTip, impactPointLeftFacingBase;
        public Transform impactPointRightFacingTip, impactPointRightFacingBase;
        private Transform currentImpactPointStart;
        private Transform currentImpactPointEnd;
        /// <summary>
        /// Whether the chain touched a part on the previous active step; enter and exit events fire
        /// only when this changes.
        /// </summary>
        private bool wasChainInBody;

        // Rewards
        public float tickCooldown;
        private float timeOfLastTick;
        public float bloodPerSecond;
        public float forceAppliedToTalPerTick;
        public float forceAppliedToSawPerTick;
        public float damagePerSecond;

        public AudioSource sfxOnActivate;
        public AudioSource chainsawRunningLoop;
        public float chainsawRunningFadeOutTime;
        public AudioSource chainsawChewingFleshLoop;

        public GameObject bloodFountainPrefab;

        private ParticleSystem bloodFountainLeft;
        private ParticleSystem bloodFountainRight;
        private ParticleSystem currentBloodFountain;

        /// <summary>
        /// Two fountains are built once under centreOfWeight, the left one turned 180 degrees about
        /// world z, so Activate only has to pick one per side.
        /// </summary>
        public override void OnInit()
        {
            // Keep track of base local position and rotation so we always reset the part back to the grip
            draggedWeaponBaseLocalPosition = draggedWeapon.transform.localPosition;
            draggedWeaponBaseLocalRotation = draggedWeapon.transform.localRotation;

            bloodFountainLeft = (Instantiate(bloodFountainPrefab, Vector3.zero, bloodFountainPrefab.transform.localRotation) as GameObject).GetComponent<ParticleSystem>();
            bloodFountainLeft.transform.parent = centreOfWeight.transform;
            bloodFountainLeft.transform.Rotate(new Vector3(0f, 0f, 180f), Space.World);
            bloodFountainLeft.gameObject.name = "Blood Fountain - Left";

            bloodFountainRight = (Instantiate(bloodFountainPrefab, Vector3.zero, bloodFountainPrefab.transform.localRotation) as GameObject).GetComponent<ParticleSystem>();
            bloodFountainRight.transform.parent = centreOfWeight.transform;
            bloodFountainRight.gameObject.name = "Blood Fountain - Right";
        }

        public override void Activate(Vector3 atWorldPosition)
        {
            var direction = new Vector3(-1f, -1f, 1f);
            var originAngle = -135.0f; // Swinging downwards with arched back on left for elegance

            this.currentUprightForce = holdUprightForceLeftFacing;
            this.currentImpactPointStart = impactPointLeftFacingBase;
            this.currentImpactPointEnd = impactPointLeftFacingTip;
            this.currentBloodFountain = bloodFountainLeft;

            // Input left of the character's centre of mass flips the angle to +135, mirrors the
            // sprite's scale to (-1, 1, 1), and swaps in the right-facing force, impact points and
            // fountain.
            isFlipped = atWorldPosition.x < character.GetCenterOfMass().x;
            if (isFlipped)
            {
                originAngle *= -1.0f;

                this.currentUprightForce = holdUprightForceRightFacing;
                this.currentImpactPointStart = impactPointRightFacingBase;
                this.currentImpactPointEnd = impactPointRightFacingTip;
                this.currentBloodFountain = bloodFountainRight;

                //Reverse directions
                direction.y *= -1;
            }
            chainsawSprite.transform.localScale = direction;

            // The bodies are kinematic while the saw is moved to the input and the dragged part is
            // snapped back to its grip pose. They are then made dynamic again with velocities
            // zeroed, so no motion from a previous swing carries over.
            this.rigidbody2D.isKinematic = true;
            draggedWeapon.isKinematic = true;

            this.transform.position = new Vector3(atWorldPosition.x, atWorldPosition.y, 0.0f);
            originOffset.transform.rotation = Quaternion.AngleAxis(originAngle, Vector3.forward);

            draggedWeapon.transform.localPosition = draggedWeaponBaseLocalPosition;
            draggedWeapon.transform.localRotation = draggedWeaponBaseLocalRotation;

            this.rigidbody2D.isKinematic = false;
            draggedWeapon.isKinematic = false;

            this.rigidbody2D.velocity = Vector3.zero;
            this.rigidbody2D.angularVelocity = 0.0f;

            draggedWeapon.velocity = Vector3.zero;
            draggedWeapon.angularVelocity = 0.0f;


            // A new tap during the activation sound cancels any fade the SFXPlayer is running and
            // restarts the sound at full volume, since Deactivate may have started fading it.
            if (sfxOnActivate.isPlaying)
            {
                sfxPlayer.CancelFadeOut();
                sfxOnActivate.Stop();
            }
            sfxOnActivate.volume = 1.0f;

            if (chainsawRunningLoop.isPlaying)
            {
                // The fade is stopped by name, which works because Deactivate starts it with the
                // same string.
                this.StopCoroutine("FadeOutChainsawRunningLoop");
                chainsawRunningLoop.Stop();
            }

            sfxOnActivate.Play();
            if (sfxOnActivate.clip)
            {
                // The running loop starts when the activation sound ends; with no clip set, the
                // loop never starts.
                Invoke("PlayChainsawRunningLoop", sfxOnActivate.clip.length);
            }

            SetSpritesEnabledTo(true);
            SetCollidersEnabledTo(true);
        }

        public override void Deactivate()
        {
            // Cancelling the pending start keeps the running loop from beginning after a release
            // that comes during the activation sound.
            if (IsInvoking("PlayChainsawRunningLoop"))
            {
                CancelInvoke("PlayChainsawRunningLoop");
            }

            if (chainsawRunningLoop.isPlaying)
            {
                this.StartCoroutine("FadeOutChainsawRunningLoop");
            }

            if (chainsawChewingFleshLoop.isPlaying)
            {
                chainsawChewingFleshLoop.Stop();
            }

            if (currentBloodFountain)
            {
                currentBloodFountain.Stop();
            }
            // Reset so the first contact of the next activation raises an enter event.
            wasChainInBody = false;

            if (IsActive())
            {
                if (sfxOnActivate.isPlaying)
                {
                    sfxPlayer.FadeOut(sfxOnActivate, 0.5f);    
                }

                SetSpritesEnabledTo(false);
                SetCollidersEnabledTo(false);
            }
        }

        public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
        {
            Activate(inputWorldPosition);
        }

        public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
        {
            Deactivate();
        }

        public override void OnFixedUpdate()
        {
            // Centre of mass of the saw is displace from original swing to keep it up
            centreOfWeight.AddForce(currentUprightForce);

            // Move the saw to the input location
            var deltaPosition = positionOfLastWorldInput - transform.position;
            
            //Add in a random vibration
            var shakeDelta = (Vector3)(Random.insideUnitCircle * vibrationIntensity);

            // Assigning the Vector3 to the 2D velocity drops z; e.g. input 0.5 units to the right
            // with followVelocity 20 gives a pull of (10, 0) plus the shake.
            transform.rigidbody2D.velocity = deltaPosition * followVelocity + shakeDelta;

            if (IsActive())
            {
                UpdateAnimation();

                Collider2D[] sawChainHit = character.GetPartsOver(currentImpactPointStart.position, currentImpactPointEnd.position);
                    
                Collider2D primaryHitPart = null;
                Vector3 point = Vector3.zero;


                if (sawChainHit.Length > 0)
                {
                    primaryHitPart = sawChainHit[0];
                    Vector2 impactPoint = character.GetBestIntersectionPointForEdge(primaryHitPart.transform.position, currentImpactPointStart.position, currentImpactPointEnd.position, true);
                    point = new Vector3(impactPoint.x, impactPoint.y, 0.0f);
                }

                // Enter the body
                if ((primaryHitPart && !wasChainInBody))
                {
                    OnChainEnterBody(primaryHitPart);
                }

                // Leave the body
                if ((!primaryHitPart && wasChainInBody))
                {
                    OnChainExitBody();
                }

                // Still in the body
                if (primaryHitPart)
                {
                    OnActiveChainFixedUpdate(primaryHitPart, point);
                }

                // Updated after the three checks so each of them compares against the previous
                // step's contact.
                wasChainInBody = (primaryHitPart != null);
            }
        }

        private void UpdateAnimation()
        {
            // Frames change every 1 / animationSpeed seconds, e.g. every 0.1 s at speed 10,
            // alternating between the two sprite sources at the current blood level;
            // animateSprites needs an entry for every level index.
            if (Time.time - timeOfLastSpriteChange > 1.0f / animationSpeed)
            {
                // Using index from first renderer in array
                if (onSpriteSetZero)
                {
                    chainsawSprite.sprite = bloodiedSpriteManager.spriteRenderersToUpdate[0].spriteSet[bloodiedSpriteManager.GetCurrentIndex()];
                }
                else
                {
                    chainsawSprite.sprite = animateSprites[bloodiedSpriteManager.GetCurrentIndex()];
                }
                
                onSpriteSetZero = !onSpriteSetZero;
                timeOfLastSpriteChange = Time.time;
            }
        }

        private void OnChainEnterBody(Collider2D partStruck)
        {
            currentBloodFountain.Play();
            chainsawChewingFleshLoop.Play();
        }

        private void OnChainExitBody()
        {
            currentBloodFountain.Stop();
            chainsawChewingFleshLoop.Stop();
        }

        private void OnActiveChainFixedUpdate(Collider2D partStruck, Vector3 pointOfImpact)
        {
            if (Time.time - timeOfLastTick > tickCooldown)
            {
                // Blood is floored per tick, so fractions are lost: 25 per second with a 0.1 s
                // cooldown pays 2, not 2.5, while 10 damage per second applies 1 unfloored.
                AddBlood(Mathf.FloorToInt(bloodPerSecond * tickCooldown));

                // Re-reads the blood index after AddBlood so an animated frame on screen matches
                // the current level.
                if (!onSpriteSetZero)
                {
                    chainsawSprite.sprite = animateSprites[bloodiedSpriteManager.GetCurrentIndex()];
                }

                ApplyDamage(damagePerSecond * tickCooldown);
                
                // The part is pushed along the base transform's up axis and the saw gets the
                // opposite impulse, so the blade kicks back from the body.
                Vector2 forceAppliedToBody = new Vector2(currentImpactPointStart.up.x, currentImpactPointStart.up.y);
                partStruck.rigidbody2D.AddForce(forceAppliedToBody * forceAppliedToTalPerTick, ForceMode2D.Impulse);
                centreOfWeight.AddForce(forceAppliedToBody * -1.0f * forceAppliedToSawPerTick, ForceMode2D.Impulse);
                // Moving the fountain to the contact point each tick keeps the spray at the cut.
                currentBloodFountain.transform.position = pointOfImpact;
                
                timeOfLastTick = Time.time;
            }
        }

        private void PlayChainsawRunningLoop()
        {
            chainsawRunningLoop.volume = 1.0f;
            chainsawRunningLoop.Play();
        }

        private IEnumerator FadeOutChainsawRunningLoop()
        {
            float startTime = Time.time;
            while (Time.time - startTime < chainsawRunningFadeOutTime)
            {
                // Volume falls linearly from 1 to 0: with a 0.5 s fade it is 0.5 after 0.25 s.
                // With a fade time of zero the loop is skipped and the sound stops at once.
                float fadeLevel = 1.0f - ((Time.time - startTime) / chainsawRunningFadeOutTime);
                chainsawRunningLoop.volume = fadeLevel;

                yield return null;
            }

            chainsawRunningLoop.Stop();
        }
    }
}
