/*
 * Runs a cricket bat that a tap places at the input point, swung downward on the side chosen from
 * the character's centre, and that a release hides. Each physics step pulls the bat toward the
 * last input and holds up its end weight with a side-specific force. While active, a fast enough
 * swing of the end that is past its cooldown tests the bat edge against the character. wasBashing
 * turns this into one strike per contact: it is set on the strike and cleared only by a later
 * check that finds no part.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
    public class CricketBat : WeaponBehaviour
    {
        // Directs the input position to the weapon position
        public Transform originOffset;

        // Represents the origin child object that determines the orientation of the weapon
        public Rigidbody2D batEndWeight;
        public Vector2 holdUprightForceLeftFacing;
        public Vector2 holdUprightForceRightFacing;
        private Vector2 currentUprightForce;

        private bool isFlipped;

        public Rigidbody2D draggedWeapon;
        private Vector3 draggedWeaponBaseLocalPosition;
        private Quaternion draggedWeaponBaseLocalRotation;

        /// <summary>
        /// Compared with the squared speed of the end weight, so a value of 25 means 5 units per
        /// second.
        /// </summary>
        public float bashVelocityThresholdSquared;

        public Transform impactPointLeftFacingBase, impactPointLeftFacingTip;
        public Transform impactPointRightFacingBase, impactPointRightFacingTip;
        private Transform currentImpactPointTip;
        private Transform currentImpactPointBase;

        public float bashCooldown;
        private float timeOfLastBash;
        public float followVelocity = 20f;

        private bool wasBashing;
        public int bloodRewardOnBash;
        public float forceAppliedOnBash;
        public float damangeOnBash;

        public SFXClip sfxBash;

        public override void OnInit()
        {
            // Keep track of base local position and rotation so we always reset the part back to the grip
            this.draggedWeaponBaseLocalPosition = this.draggedWeapon.transform.localPosition;
            this.draggedWeaponBaseLocalRotation = this.draggedWeapon.transform.localRotation;
        }

        public override void Activate(Vector3 atWorldPosition)
        {
            var originAngle = -135.0f; // Swinging downwards with arched back on left for elegance

            this.currentUprightForce = holdUprightForceLeftFacing;
            this.currentImpactPointTip = impactPointLeftFacingTip;
            this.currentImpactPointBase = impactPointLeftFacingBase;

            // Input left of the character's centre of mass flips the angle to +135 and picks the
            // right-facing force and impact points.
            this.isFlipped = atWorldPosition.x < character.GetCenterOfMass().x;
            if (isFlipped)
            {
                originAngle *= -1.0f;

                this.currentUprightForce = holdUprightForceRightFacing;
                this.currentImpactPointTip = impactPointRightFacingTip;
                this.currentImpactPointBase = impactPointRightFacingBase;
            }
            
            // Kinematic while the bat is moved and the dragged part is reset to its grip pose,
            // then dynamic with velocities zeroed so the new swing starts from rest.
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

            SetSpritesEnabledTo(true);
            SetCollidersEnabledTo(true);
        }

        public override void Deactivate()
        {
            // Only hides and disables the bat; wasBashing and the timers keep their values into
            // the next Activate.
            SetSpritesEnabledTo(false);
            SetCollidersEnabledTo(false);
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
            // Centre of mass of the bat is at the end
            batEndWeight.AddForce(currentUprightForce);

            // Move the bat to the input location
            var deltaPosition = positionOfLastWorldInput - transform.position;
            // The follow velocity grows with distance: a bat 0.5 units behind the input with
            // followVelocity 20 moves at 10 units per second.
            transform.rigidbody2D.velocity = deltaPosition * followVelocity;

            if (IsActive())
            {
                bool isBashing = batEndWeight.velocity.sqrMagnitude > bashVelocityThresholdSquared;
                // While wasBashing is set the block runs at any speed, so leaving the body during
                // a slow swing or during cooldown is noticed.
                if ((isBashing && Time.time - timeOfLastBash > bashCooldown) || wasBashing)
                {
                    Collider2D[] batBashable = character.GetPartsOver(currentImpactPointBase.position, currentImpactPointTip.position);
                    
                    Collider2D primaryHitPart = null;
                    Vector3 point = Vector3.zero;

                    // Only the first part returned is struck, and the impact point is computed
                    // only when there is one.
                    if (batBashable.Length > 0)
                    {
                        primaryHitPart = batBashable[0];
                        Vector2 impactPoint = character.GetBestIntersectionPointForEdge(primaryHitPart.transform.position, currentImpactPointBase.position, currentImpactPointTip.position, true);
                        point = new Vector3(impactPoint.x, impactPoint.y, 0.0f);
                    }

                    // Exit the body, start looking for bash
                    if ((!primaryHitPart && wasBashing))
                    {
                        wasBashing = false;
                    }

                    // Enter the body
                    if ((primaryHitPart && !wasBashing))
                    {
                        // A strike needs both a part and a cleared flag, so holding the bat in the
                        // body after a strike gives no further hits.
                        OnBatStruck(primaryHitPart, point);
                        wasBashing = true;
                    }
                }
            }
        }

        private void OnBatStruck(Collider2D partStruck, Vector3 pointOfImpact)
        {
            // Blood and damage are fixed amounts per strike, not timed ticks.
            AddBlood(bloodRewardOnBash);
            ApplyDamage(damangeOnBash);

            effectsManager.PlayTinySplat(pointOfImpact);

            // Add a force to the character body when hit
            var forceAppliedToBody = new Vector2(currentImpactPointTip.up.x, currentImpactPointTip.up.y) * forceAppliedOnBash;
            // The impulse follows the tip transform's up axis scaled by forceAppliedOnBash, so the
            // push direction depends on the facing chosen in Activate.
            partStruck.rigidbody2D.AddForce(forceAppliedToBody, ForceMode2D.Impulse);

            // Starts the cooldown that the fast-swing condition in OnFixedUpdate checks.
            timeOfLastBash = Time.time;

            sfxPlayer.Play(sfxBash);
        }
    }
}
