/*
 * Makes a chain that hooks onto a character's body part and holds it to a dragged weapon. Each
 * physics step the chain root is pulled toward the last input position. While the chain is visible
 * and not attached, the hook tip is tested against the character, and on contact a DistanceJoint2D
 * is added to the part that was hit. That joint's presence is the hooked state. Dragging while
 * hooked deals blood and damage by distance. Releasing or unequipping destroys the joint and deals
 * the unhook amounts.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class HookAndChain : WeaponBehaviour
	{
		public Rigidbody2D chainRoot;
		public Rigidbody2D draggedWeapon;
		public Transform hookTip;
		
		private Vector3 draggedWeaponBaseLocalPosition;
		private Quaternion draggedWeaponBaseLocalRotation;
		private DistanceJoint2D addedJoint;
		
		public float followVelocity = 20f;
		public float onReleaseVelocityMultiplier = 3.5f;
		
		public ParticleSystem hookBloodEffect;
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
		/// Drag distance built up while hooked that has not yet been spent on a blood and damage
		/// tick.
		/// </summary>
		private float hookedDragDistance;

        public override void OnUnequip()
        {
            if (HookedSomething())
            {
                Unhook();
            }                
        }

        public override void Activate(Vector3 atWorldPosition)
		{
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
		/// Each call adds the input delta's length and spends at most one threshold's worth. With
		/// threshold 0.5, bloodPerMeterOnDrag 10 and damagePerMeterOnDrag 4, deltas of 0.3 then 0.4
		/// reach 0.7. That gives one tick of 5 blood and 2 damage, and 0.2 is carried forward.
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

		/// <summary>
		/// Hiding comes first, and any attached part is then freed so the character is not left
		/// pinned to a hidden chain.
		/// </summary>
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
			// The velocity is proportional to the gap, so the root eases in as it nears the input.
			// With followVelocity 20, an offset of 0.1 gives a speed of 2. This runs even while
			// the chain is hidden.
			Vector3 vectorToMouse = positionOfLastWorldInput - chainRoot.transform.position;
			chainRoot.rigidbody2D.velocity = vectorToMouse * followVelocity;
			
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
		/// Public entry for grabs that are detected elsewhere. Hook itself ignores the call if a
		/// part is already attached.
		/// </summary>
		public void OnTipGrabbedBodyPart(Collider2D bodyPart)
		{
			Hook(bodyPart);
		}
		
		public bool HookedSomething()
		{
			// The joint reference is the only hooked flag. Hook sets it, and Unhook destroys it.
			return (addedJoint != null);
		}

		private void Hook(Collider2D partGrabbed)
		{
			if (!HookedSomething())
			{
				// The joint goes on the grabbed part, so the part is the joint's own body and
				// draggedWeapon is the connected body. A distance of 0 pins their two anchors
				// together.
				addedJoint = partGrabbed.gameObject.AddComponent<DistanceJoint2D>();
				addedJoint.connectedBody = draggedWeapon;
				addedJoint.distance = 0f;
			
				// This is the hook tip's offset from the part's pivot in world space.
				Vector3 posHandLocal = hookTip.position - partGrabbed.transform.position;
				// Rotates the world offset from the part's pivot back by the part's rotation, into
				// the part's own frame, before it becomes the joint anchor.
				posHandLocal = Quaternion.Inverse(partGrabbed.transform.rotation) * posHandLocal;
				
				// The connected anchor is taken from the tip's local x and y, and the part-side
				// anchor from the rotated offset above.
				addedJoint.connectedAnchor = new Vector2(hookTip.transform.localPosition.x, hookTip.transform.localPosition.y);
				addedJoint.anchor = new Vector2(posHandLocal.x, posHandLocal.y);
			
				hookBloodEffect.Play();
				bleedingDripEffect_Time.Play();
				bleedingDripEffect_Distance.Play();
				// Emission is switched on explicitly because Unhook turns it off without stopping
				// the systems.
				bleedingDripEffect_Time.enableEmission = true;
				bleedingDripEffect_Distance.enableEmission = true;

				AddBlood(bloodOnHook);
				ApplyDamage(damageOnHook);
				character.OnGrab();
				
				sfxPlayer.Play(sfxHook);
			}
		}
		
		/// <summary>
		/// Destroying the joint lets the part fall free. Drip emission stops but existing particles
		/// finish. The hook burst replays as an unhook splash.
		/// </summary>
		private void Unhook()
		{
			Destroy(addedJoint);
			hookBloodEffect.Play();
			bleedingDripEffect_Time.enableEmission = false;
			bleedingDripEffect_Distance.enableEmission = false;

			AddBlood(bloodOnUnhook);
			ApplyDamage(damageOnUnhook);

			character.OnRelease();
			
			sfxPlayer.Play(sfxUnhook);
		}
	}
}
