/*
 * Makes a machete that is held and then thrown. The held blade follows the input, and a constant
 * force on its end weight keeps it pointed according to the side it faces. When the blade end is
 * moving fast enough and the slash cooldown has elapsed, the blade damage point is tested against
 * the character, and each new entry into a part counts as one slash. On release, the next instance
 * from a fixed pool is shown, given the held blade's blood-sprite stage, and thrown with spin at
 * the character's centre of mass, and the held blade is hidden. Visibility of rootSpriteParent is
 * the active state.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class MacheteController : WeaponBehaviour
	{
		#region VARIABLES

		public Transform originOffset;
		public Rigidbody2D bladeEndWeight;
		public Vector2 holdUprightForceLeftFacing;
		public Vector2 holdUprightForceRightFacing;
		/// <summary>
		/// The upright force chosen for the current facing in Activate.
		/// </summary>
		private Vector2 currentUprightForce;
		private bool isFlipped;
		public GameObject rootSpriteParent; //NOTE: Could easily be gotten from code but just fast/easy to set in inspector.
		public Transform spriteToFlip;

		public Rigidbody2D draggedWeapon;
		private Vector3 draggedWeaponBaseLocalPosition;
		private Quaternion draggedWeaponBaseLocalRotation;
		
		/// <summary>
		/// This is compared against squared speed to avoid a square root. A 5 units/s threshold is
		/// entered as 25.
		/// </summary>
		public float slashVelocityThresholdSquared;
		public Transform bladeDamagePointLeftFacing;
		public Transform bladeDamagePointRightFacing;
		/// <summary>
		/// The damage point for the current facing. It starts left-facing and is reselected on each
		/// Activate.
		/// </summary>
		private Transform bladeDamagePoint;
		public float slashCooldown;
		private float timeOfLastSlash;
		/// <summary>
		/// Whether the blade was inside a part at the last check. This keeps one continuous cut
		/// from scoring on every step.
		/// </summary>
		private bool wasSlashing;
		public int bloodRewardOnSlash;
		public float forceAppliedOnSlash;
		public float damageOnSlash;
		
		public SFXClip sfxSlash;
		public SFXClip sfxThrow;

		public GameObject thrownMacheteInstancePrefab;
		private const int MAX_MACHETE_INSTANCES = 6;
		private MacheteThrownInstance[] machetePool;
		/// <summary>
		/// Index of the pool instance the next throw will use.
		/// </summary>
		private int nextInstanceIndex;
		public Transform throwOrigin;
		public float throwSpeed;
		public float followVelocity = 20f;
		public float throwSpin = 1200;
		
		#endregion
		
		public override bool IsActive()
		{
			return rootSpriteParent.activeSelf;
		}

		public override void OnInit()
		{
			draggedWeaponBaseLocalPosition = draggedWeapon.transform.localPosition;
			draggedWeaponBaseLocalRotation = draggedWeapon.transform.localRotation;
			bladeDamagePoint = bladeDamagePointLeftFacing;
			
			// Six instances are created once and reused in turn. Each is parented under this
			// weapon and hidden until thrown.
			machetePool = new MacheteThrownInstance[MAX_MACHETE_INSTANCES];
			for(int i = 0; i < MAX_MACHETE_INSTANCES; i++)
			{
				//Machete Thrown Instance pool setup:
				GameObject macheteInstance = Instantiate(thrownMacheteInstancePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				macheteInstance.name = "Thrown Machete - Instance " + i;
				macheteInstance.transform.parent = transform;
				MacheteThrownInstance mtiBehaviour = macheteInstance.GetComponent<MacheteThrownInstance>();
				machetePool[i] = mtiBehaviour;
				mtiBehaviour.Init(effectsManager, character, sfxPlayer, this);
				macheteInstance.SetActive(false);
			}
		}
		
		public override void OnInitComplete()
		{
			//Beause on Machete Weapon behaviour Start is after the Machet Thrown Behaviour Start.
			SetSpritesEnabledTo(true); 
			rootSpriteParent.SetActive(false);
		}
		
		/// <summary>
		/// Advances round-robin through the pool, so index 5 wraps to 0. The seventh throw reuses
		/// the first instance, even if it is stuck in a body.
		/// </summary>
		public void SetNextMachete()
		{
			nextInstanceIndex++;
			if (nextInstanceIndex == MAX_MACHETE_INSTANCES)
			{
				nextInstanceIndex = 0;
			}
		}

		public override void Activate(Vector3 atWorldPosition) 
		{
			float angle = -135f;
			Vector3 scale = Vector3.one;
			currentUprightForce = holdUprightForceLeftFacing;
			bladeDamagePoint = bladeDamagePointLeftFacing;
			// The blade is flipped when the tap lands left of the character's centre of mass. The
			// -135° holding angle becomes 135°, the sprite is mirrored on x, and the right-facing
			// force and damage point are chosen.
			isFlipped = atWorldPosition.x < character.GetCenterOfMass().x;
			if (isFlipped)
			{
				angle *= -1f;
				scale.x *= -1f;
				currentUprightForce = holdUprightForceRightFacing;
				bladeDamagePoint = bladeDamagePointRightFacing;
			}
			spriteToFlip.localScale = scale;
			
			bloodiedSpriteManager.Reset();
			
			// The body and dragged weapon are made kinematic during the teleport and pose reset,
			// then made dynamic again with their motion cleared.
			rigidbody2D.isKinematic = true;
			draggedWeapon.isKinematic = true;
			
			transform.position = new Vector3(atWorldPosition.x, atWorldPosition.y, 0f);
			originOffset.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			draggedWeapon.transform.localPosition = draggedWeaponBaseLocalPosition;
			draggedWeapon.transform.localRotation = draggedWeaponBaseLocalRotation;

			rigidbody2D.isKinematic = false;
			draggedWeapon.isKinematic = false; 

			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.angularVelocity = 0f;
			draggedWeapon.velocity = Vector3.zero;
			draggedWeapon.angularVelocity = 0f;

			rootSpriteParent.SetActive(true);
			SetCollidersEnabledTo(true);
		}

		public override void Deactivate()
		{
			rootSpriteParent.SetActive(false);
			SetCollidersEnabledTo(false);
		}
		
		public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
		{
			Activate(inputWorldPosition);
		}

		/// <summary>
		/// The throw happens only if the blade is visible, so a release with nothing held does
		/// nothing.
		/// </summary>
		public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
		{
			if (IsActive())
			{
				ThrowMachete(inputWorldPosition);
				Deactivate();
			}
		}

		public override void OnCharacterReset()
		{
			// Every pooled instance is hidden, including any stuck in the body.
			foreach(MacheteThrownInstance mti in machetePool)
			{
				mti.gameObject.SetActive(false);
			}
		}

		public override void OnFixedUpdate()
		{
			//I did it this way because doing it with a joint introduced a strange
			//phenomenon where the point of the weight would wander away randomly but slowly,
			//which while it doesn't affect the gameplay really at all, unsettles me
			//to watch.
			bladeEndWeight.AddForce(currentUprightForce);
			
			Vector3 vectorToMouse = positionOfLastWorldInput - transform.position;
			transform.rigidbody2D.velocity = vectorToMouse * followVelocity;
			
			if(IsActive())
			{
				// wasSlashing is updated only while the blade is fast and off cooldown, so leaving
				// a part slowly does not clear it.
				bool swingingFast = (bladeEndWeight.velocity.sqrMagnitude > slashVelocityThresholdSquared);

				if(swingingFast && Time.time - timeOfLastSlash > slashCooldown)
				{
					Collider2D over = character.GetPartAt(bladeDamagePoint.transform.position); //Requires the Pixel layer to actually be the parent physics layer of the pixels prefab.
					
					if(!over && wasSlashing)
					{
						wasSlashing = false;
					}
					else if(over && !wasSlashing)
					{
						OnHeldBladeStruck(over);
						wasSlashing = true;
					}
				}
			}
		}
		
		private void OnHeldBladeStruck(Collider2D partStruck)
		{
			AddBlood(bloodRewardOnSlash);
			ApplyDamage(damageOnSlash);

			effectsManager.PlaySmallSplat(bladeDamagePoint.position);

			// The impulse pushes the part along the damage point's up axis, scaled by
			// forceAppliedOnSlash. The cooldown restarts from this hit.
			Vector2 forceVector = new Vector2(bladeDamagePoint.up.x, bladeDamagePoint.up.y) * forceAppliedOnSlash;
			partStruck.rigidbody2D.AddForce(forceVector, ForceMode2D.Impulse);
			timeOfLastSlash = Time.time;
			
			sfxPlayer.Play(sfxSlash);
		}
		
		/// <summary>
		/// The parameter receives the release position but is not used; the throw always aims at
		/// the character's centre of mass.
		/// </summary>
		private void ThrowMachete(Vector3 fromPosition)
		{
			// The instance is taken first and the index advanced, so the next throw uses the
			// following slot.
			MacheteThrownInstance macheteToThrow = machetePool[nextInstanceIndex];
			SetNextMachete();
			
			macheteToThrow.gameObject.SetActive(true);
			macheteToThrow.bloodiedSpriteManager.SetToIndex(bloodiedSpriteManager.GetCurrentIndex());
			// Detaching from this weapon lets the thrown blade move independently of the held one.
			macheteToThrow.transform.parent = null;
			bloodiedSpriteManager.Reset(); //After throwing we want ours to look undrawn ;)
			
			macheteToThrow.transform.position = throwOrigin.position;
			macheteToThrow.transform.rotation = throwOrigin.rotation;
			Vector3 scale = Vector3.one;
			if (isFlipped)
			{
				scale.x *= -1f;	
			}
			macheteToThrow.transform.localScale = scale;
			
			// The throw aims at the centre of mass from throwOrigin. The spin is negated when
			// flipped, so the blade turns the same way relative to its facing.
			Vector3 direction = (character.GetCenterOfMass() - throwOrigin.position).normalized;
			macheteToThrow.rigidbody2D.isKinematic = false;
			macheteToThrow.rigidbody2D.velocity = direction * throwSpeed;
			float spin = throwSpin;
			if (isFlipped)
			{
				spin *= -1f;
			}
			macheteToThrow.rigidbody2D.angularVelocity = spin;
			macheteToThrow.OnThrow();
			
			sfxPlayer.Play(sfxThrow);
		}
	}
}
