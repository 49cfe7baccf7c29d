/*
 * Implements the axe weapon: a physics-driven held axe that follows the finger and slashes the
 * character, plus thrown copies launched on release. A tap activates the held axe at that point,
 * facing away from the character's centre of mass. Each physics step then pulls it toward the last
 * input position, while a steady force keeps the blade upright. A fast-moving blade over a body
 * part deals damage and gives blood once per contact, subject to a cooldown. Releasing throws the
 * next axe from a pool of six toward the character and hides the held axe, and a character reset
 * hides all thrown axes.
 */
using UnityEngine;
using ZalbeTix;

namespace ZalbeTix.Weapons
{
    public class AxeController : WeaponBehaviour
    {
        /// <summary>
        /// Size of the thrown-axe pool; the seventh throw reuses the first instance.
        /// </summary>
        private const int MAX_AXE_INSTANCES = 6;
        
        public Transform originOffset;
        public Rigidbody2D bladeEndWeight;
        /// <summary>
        /// Constant force applied to bladeEndWeight each physics step. Activate picks the left or
        /// right variant by facing.
        /// </summary>
        public Vector2 holdUprightForceLeftFacing;
        public Vector2 holdUprightForceRightFacing;
        private Vector2 currentUprightForce;
        private bool isFlipped = false;
        public GameObject rootSpriteParent;
        public Transform spriteToFlip;
        
        // Dragging:
        public Rigidbody2D draggedWeapon;
        /// <summary>
        /// Rest pose of draggedWeapon, captured in OnInit and restored on each Activate.
        /// </summary>
        private Vector3 draggedWeaponBaseLocalPosition;
        private Quaternion draggedWeaponBaseLocalRotation;

        // Damage things:
        public float slashVelocityThresholdSquared;
        public Transform bladeDamagePointLeftFacing;
        public Transform bladeDamagePointRightFacing;
        private Transform bladeDamagePoint;
        public float slashCooldown;
        private float timeOfLastSlash;
        /// <summary>
        /// Latch so that one pass over a part counts as a single slash.
        /// </summary>
        private bool wasSlashing;

        public int bloodRewardOnSlash;
        public float forceAppliedOnSlash;
        public float damageOnSlash;
        public SFXClip sfxSlash;
        public SFXClip sfxThrow;

        // Throwing:
        public GameObject thrownAxeInstancePrefab;
        private AxeThrownInstance[] axePool;
        private int nextInstanceIndex;
        public Transform throwOrigin;
        public float throwSpeed;
        /// <summary>
        /// Gain from distance to velocity. For example, 0.1 units from the input at 20 gives 2
        /// units per second.
        /// </summary>
        public float followVelocity = 20f;
        public float throwSpin = 1200f;
        
        //
        // - - - - WeaponBehaviour Functions - - - -
        //
        public override bool IsActive()
        {
            return this.rootSpriteParent.activeSelf;
        }

        public override void OnInit()
        {
            this.draggedWeaponBaseLocalPosition = this.draggedWeapon.transform.localPosition;
            this.draggedWeaponBaseLocalRotation = this.draggedWeapon.transform.localRotation;

            this.axePool = new AxeThrownInstance[ MAX_AXE_INSTANCES ];

            for( int i = 0; i < MAX_AXE_INSTANCES; i++ )
            {
                // Pooled instances are parented under this weapon, initialised with its shared
                // services, and hidden until thrown.
                GameObject axeInstance = Instantiate( this.thrownAxeInstancePrefab, Vector3.zero, Quaternion.identity ) as GameObject;
                axeInstance.name = "Thrown Axe - Instance " + i;
                axeInstance.transform.parent = this.transform;

                AxeThrownInstance instance = axeInstance.GetComponent< AxeThrownInstance>();
                this.axePool[i] = instance;

                instance.Init( this.effectsManager, this.character, this.sfxPlayer, this);
                
                axeInstance.SetActive( false );
            }
        }

        public override void OnInitComplete()
        {
            this.SetSpritesEnabledTo( true );
            // Sprites are enabled but the root is hidden, so the held axe stays invisible until
            // the first tap.
            this.rootSpriteParent.SetActive( false );
        }

        public void SetNextAxe()
        {
            this.nextInstanceIndex++;
            
            if( this.nextInstanceIndex == MAX_AXE_INSTANCES )
            {
                this.nextInstanceIndex = 0;
            }
        }
        
        public override void Activate(Vector3 atWorldPosition)
        {
            // Defaults are for the left-facing pose. A tap left of the character's centre of mass
            // flips the angle to 135 and the sprite x scale to 1, and picks the right-facing force
            // and damage point.
            float originOffsetAngle = -135f;
            Vector3 spriteParentScale = new Vector3(-1, 1, 1);
            this.currentUprightForce = this.holdUprightForceLeftFacing;
            this.bladeDamagePoint = this.bladeDamagePointLeftFacing;

            // Flipping:
            isFlipped = atWorldPosition.x < this.character.GetCenterOfMass().x;
            
            if( isFlipped )
            {
                originOffsetAngle *= -1f;
                spriteParentScale.x *= -1f;
                this.currentUprightForce = this.holdUprightForceRightFacing;
                this.bladeDamagePoint = this.bladeDamagePointRightFacing;
            }

            this.spriteToFlip.localScale = spriteParentScale;

            // A newly activated held axe starts with its bloodied sprite reset; ThrowAxe copies
            // that state onto the thrown instance before resetting it.
            this.bloodiedSpriteManager.Reset();
            
            // Disable physics so we can set positions of stuff:
            this.rigidbody2D.isKinematic = true;
            // Both bodies stay kinematic while being repositioned, then physics is re-enabled and
            // velocities are zeroed, so no motion carries over from the previous hold.
            this.draggedWeapon.isKinematic = true;

            // Re-set positions:
            this.transform.position = new Vector3( atWorldPosition.x, atWorldPosition.y, 0f );
            this.originOffset.transform.rotation = Quaternion.AngleAxis( originOffsetAngle, Vector3.forward );
            this.draggedWeapon.transform.localPosition  = this.draggedWeaponBaseLocalPosition;
            this.draggedWeapon.transform.localRotation = this.draggedWeaponBaseLocalRotation;
            
            // Reenable physics:
            this.rigidbody2D.isKinematic = false;
            this.draggedWeapon.isKinematic = false;

            // Null velocity everything we care about:
            this.rigidbody2D.velocity = Vector3.zero;
            this.rigidbody2D.angularVelocity = 0f;
            this.draggedWeapon.velocity = Vector3.zero;
            this.draggedWeapon.angularVelocity = 0f;
            
            // Start locked on held position:
            this.rootSpriteParent.SetActive( true );
            this.SetCollidersEnabledTo( true );
        }

        public override void Deactivate()
        {
            this.rootSpriteParent.SetActive( false );
            this.SetCollidersEnabledTo( false );
        }

        public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
        {
            // Activates at the tap, whatever part was hit, if any.
            this.Activate( inputWorldPosition );
        }

        public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
        {
            // Throws only when a tap has activated the axe; Deactivate then hides the held axe.
            if( this.IsActive() )
            {
                this.ThrowAxe( inputWorldPosition );
                Deactivate();
            }
        }

        public override void OnCharacterReset()
        {
            foreach( AxeThrownInstance instance in this.axePool )
            {
                instance.gameObject.SetActive( false );
            }
        }

        public override void OnFixedUpdate()
        {
            // Try to upright itself:
            this.bladeEndWeight.AddForce( this.currentUprightForce );

            // Follows position:
            Vector3 differenceVector = this.positionOfLastWorldInput - this.transform.position;
            // Velocity-based follow runs whether or not the axe is active.
            this.transform.rigidbody2D.velocity = differenceVector * this.followVelocity;

            if( this.IsActive() )
            {
                // The speed test uses bladeEndWeight, the body that swings.
                bool isSlashing = this.bladeEndWeight.velocity.sqrMagnitude > this.slashVelocityThresholdSquared;
            
                // Parts are looked up only on fast frames past the cooldown, so wasSlashing clears
                // only on such a frame with no part under the damage point.
                if( isSlashing && Time.time - this.timeOfLastSlash > this.slashCooldown )
                {
                    Collider2D partHit = this.character.GetPartAt( this.bladeDamagePoint.position );

                    if( !partHit && this.wasSlashing )
                    {
                        // Left over slash ended:
                        this.wasSlashing = false;
                    }
                    else if( partHit && !this.wasSlashing )
                    {
                        // New slashing:
                        this.OnHeldBladeStruck( partHit );
                        this.wasSlashing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies one hit: blood reward, damage, a large splat at the damage point, and an impulse
        /// along the damage point's up direction scaled by forceAppliedOnSlash. Recording the time
        /// starts the cooldown.
        /// </summary>
        private void OnHeldBladeStruck(Collider2D partStruck)
        {
            this.AddBlood( this.bloodRewardOnSlash );
            this.ApplyDamage( this.damageOnSlash );
            this.effectsManager.PlayLargeSplat( this.bladeDamagePoint.position );
            Vector2 force = new Vector2( this.bladeDamagePoint.up.x, this.bladeDamagePoint.up.y ) * this.forceAppliedOnSlash;
            partStruck.rigidbody2D.AddForce( force, ForceMode2D.Impulse );
            this.timeOfLastSlash = Time.time;

            this.sfxPlayer.Play( this.sfxSlash );
        }

        private void ThrowAxe(Vector3 fromPosition)
        {
            // Takes the current pool slot and advances it, reusing an instance even if it is still
            // in flight.
            AxeThrownInstance instance = this.axePool[ this.nextInstanceIndex ];
            this.SetNextAxe();
            instance.gameObject.SetActive( true );
            // The thrown axe carries the held axe's blood state, and the held axe is cleaned for
            // the next tap.
            instance.bloodiedSpriteManager.SetToIndex( this.bloodiedSpriteManager.GetCurrentIndex() );
            this.bloodiedSpriteManager.Reset();

            // Position/rotation:
            instance.transform.position = this.throwOrigin.position;
            instance.transform.rotation = this.throwOrigin.rotation;

            // Scale/flipping:
            Vector3 localScale = new Vector3(-1f, 1f, 1f);
            
            // Unflipped throws use an x scale of -1 and flipped ones 1, matching the held sprite's
            // facing set in Activate.
            if( this.isFlipped )
            {
                localScale.x *= -1f;
            }
            
            instance.transform.localScale = localScale;

            // Give it a direction to go and a spin facing which way it's flipped:
            Vector3 vectorToCenter = (this.character.GetCenterOfMass() - this.throwOrigin.position).normalized;
            
            instance.rigidbody2D.isKinematic = false;
            // The direction is normalised, so the speed is throwSpeed whatever the distance to the
            // character's centre of mass.
            instance.rigidbody2D.velocity = vectorToCenter * this.throwSpeed;
            float throwAngularVelocity = this.throwSpin;

            if( isFlipped )
            {
                // Spin follows facing: throwSpin when unflipped, negated when flipped.
                throwAngularVelocity *= -1f;
            }
                
            instance.rigidbody2D.angularVelocity = throwAngularVelocity;
            instance.OnThrow();
            this.sfxPlayer.Play( this.sfxThrow );
        }
    }
}
