/*
 * Makes a hand-held hook that follows the input and attaches to character body parts through a
 * DistanceJoint2D. OnInit records the dragged weapon's local pose so that each tap can snap the
 * hand to the tap point and restore that pose with motion cleared. While the hand is active and
 * unattached, each physics step checks the hook tip against the character and hooks the part found
 * there. The joint's presence is the hooked state. Dragging while hooked ticks blood and damage by
 * distance, and release or unequip detaches the part with the unhook effects, sound, blood and
 * damage.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class HookHand : WeaponBehaviour
	{
		public Rigidbody2D draggedWeapon;
		public Transform hookTip;

		/// <summary>
		/// The resting local pose of the dragged weapon, captured once in OnInit and restored on
		/// every Activate.
		/// </summary>
		private Vector3 draggedWeaponBaseLocalPosition;
		private Quaternion draggedWeaponBaseLocalRotation;
		private DistanceJoint2D addedJoint;
		
		public float followVelocity = 20f;
		public float onReleaseVelocityMultiplier = 3.5f;
		
		public ParticleSystem hookEffect;
		public ParticleSystem unhookEffect;
		public ParticleSystem bleedingDripEffect_Time;
		public ParticleSystem bleedingDripEffect_Distance;
		public SFXClip sfxHook;
		public SFXClip sfxUnhook;
		
		public int bloodOnHook;
		public float bloodPerMeterOnDrag;
		public float distanceToTickBloodAndDamageThreshold;
		public int bloodOnUnhook;
		
		public float damageOnHook;
		public float damagePerMeterOnDrag;
		public float damageOnUnhook;

		/// <summary>
		/// Drag distance built up while hooked that has not yet been spent on a tick.
		/// </summary>
		private float hookedDragDistance;

		public override void OnInit()
		{
			// These values must be read before any physics moves the dragged weapon, or Activate
			// would restore a displaced pose.
			draggedWeaponBaseLocalPosition = draggedWeapon.transform.localPosition;
			draggedWeaponBaseLocalRotation = draggedWeapon.transform.localRotation;
		}

        public override void OnUnequip()
        {
            if (HookedSomething())
            {
                Unhook();
            }                
        }

        public override void Activate(Vector3 atWorldPosition)
		{
			//Prevent wonky physics when lining up the hand:
			rigidbody2D.isKinematic = true;
			draggedWeapon.isKinematic = true;
			
			// Z is forced to 0 so the hand stays on the 2D plane whatever depth the input position
			// carries.
			transform.position = new Vector3(atWorldPosition.x, atWorldPosition.y, 0f);
			transform.rotation = Quaternion.identity;
			draggedWeapon.transform.localPosition = draggedWeaponBaseLocalPosition;
			draggedWeapon.transform.localRotation = draggedWeaponBaseLocalRotation;

			rigidbody2D.isKinematic = false;
			draggedWeapon.isKinematic = false; 

			// Velocities are cleared after the teleport so motion left over from the last use does
			// not fling the hand on its first step.
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.angularVelocity = 0f;
			draggedWeapon.velocity = Vector3.zero;
			draggedWeapon.angularVelocity = 0f;
			
			SetSpritesEnabledTo(true);
			SetCollidersEnabledTo(true);
		}

		public override void Deactivate()
		{
			SetSpritesEnabledTo(false);
			SetCollidersEnabledTo(false);
		}

		public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
		{
			Activate(inputWorldPosition);
		}

		/// <summary>
		/// At most one tick is spent per call. For example, with threshold 1, bloodPerMeterOnDrag 3
		/// and damagePerMeterOnDrag 2, a total of 1.4 ticks once for 3 blood and 2 damage and keeps
		/// 0.4.
		/// </summary>
		public override void OnDrag(Vector3 inputWorldDelta)
		{
			if (HookedSomething())
			{
				hookedDragDistance += inputWorldDelta.magnitude; 
				if (hookedDragDistance > distanceToTickBloodAndDamageThreshold)
				{
					hookedDragDistance -= distanceToTickBloodAndDamageThreshold;
					AddBlood(Mathf.FloorToInt(distanceToTickBloodAndDamageThreshold * bloodPerMeterOnDrag));
					ApplyDamage(distanceToTickBloodAndDamageThreshold * damagePerMeterOnDrag);
				}
			}
		}

		public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
		{
			Deactivate();
			if (HookedSomething())
			{
				Unhook();
			}
		}

		public override void OnFixedUpdate()
		{
			// The hand's velocity is proportional to its distance from the last input. With
			// followVelocity 20 and a 0.25 gap, the speed is 5.
			Vector3 vectorToMouse = positionOfLastWorldInput - transform.position;
			transform.rigidbody2D.velocity = vectorToMouse * followVelocity;
			
			if(IsActive() && !HookedSomething())
			{
				Collider2D over = character.GetPartAt(hookTip.transform.position); //Requires pixel own layer to be set!
				if(over)
				{
					Hook(over);
				}
			}
		}

		/// <summary>
		/// Public entry for grabs detected elsewhere. It is a no-op while a part is already
		/// attached.
		/// </summary>
		public void OnTipGrabbedBodyPart(Collider2D bodyPart)
		{
			Hook(bodyPart);
		}
		
		public bool HookedSomething()
		{
			return (addedJoint != null);
		}

		private void Hook(Collider2D partGrabbed)
		{
			if (!HookedSomething())
			{
				// The joint is added to the grabbed part with draggedWeapon as the connected body.
				// Distance 0 holds the two anchors together.
				addedJoint = partGrabbed.gameObject.AddComponent<DistanceJoint2D>();
				addedJoint.connectedBody = draggedWeapon;
				addedJoint.distance = 0f;
			
				// The world offset from the part's pivot to the hook tip is rotated into the
				// part's frame so the anchor stays on the same spot as the part turns.
				Vector3 posHandLocal = hookTip.position - partGrabbed.transform.position;
				posHandLocal = Quaternion.Inverse(partGrabbed.transform.rotation) * posHandLocal;
				
				addedJoint.connectedAnchor = new Vector2(hookTip.transform.localPosition.x, hookTip.transform.localPosition.y);
				addedJoint.anchor = new Vector2(posHandLocal.x, posHandLocal.y);
			
				hookEffect.Play();
				bleedingDripEffect_Time.Play();
				bleedingDripEffect_Distance.Play();
				// Emission is re-enabled here because Unhook only turns emission off and leaves
				// the systems playing.
				bleedingDripEffect_Time.enableEmission = true;
				bleedingDripEffect_Distance.enableEmission = true;
				
				sfxPlayer.Play(sfxHook);
				AddBlood(bloodOnHook);
				ApplyDamage(damageOnHook);
				character.OnGrab();
			}
		}
		
		/// <summary>
		/// Destroying the joint frees the part. The unhook burst plays, drips stop emitting, and
		/// the unhook sound, blood and damage follow before the character is told it was released.
		/// </summary>
		private void Unhook()
		{
			Destroy(addedJoint);
			unhookEffect.Play();
			bleedingDripEffect_Time.enableEmission = false;
			bleedingDripEffect_Distance.enableEmission = false;
			
			sfxPlayer.Play(sfxUnhook);
			AddBlood(bloodOnUnhook);
			ApplyDamage(damageOnUnhook);

			character.OnRelease();
		}
	}
}
