/*
 * Handles a throwable stake backed by a fixed pool of ten instances that are reused in a ring. A
 * press on empty space takes the next instance and holds it kinematic, offset from the finger
 * toward the character. The held stake keeps pointing at the character and pokes parts it touches.
 * Releasing throws it toward the character at launchSpeedTap. The weapon stays shown and
 * collidable from init, and a character reset hides every stake except the held one.
 */
using ZalbeTix.Weapons;
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class WoodenStake : WeaponBehaviour
	{
		private const int MAX_STAKE_INSTANCES = 10;
		public GameObject stakeInstancePrefab;
		private WoodenStakeInstance[] stakePool;
		private int nextStake = 0;
		public float inputToCharacterOffset;
		private WoodenStakeInstance heldStake;
		public float launchSpeedTap;
		public SFXClip sfxStakeLaunch;
		
		public override void OnInit ()
		{
			//Generate the pool of clones
			stakePool = new WoodenStakeInstance[MAX_STAKE_INSTANCES];
			for(int ii = 0; ii < MAX_STAKE_INSTANCES; ii++)
			{
				// Clones are parented under the weapon, so the base Init's sprite collection,
				// which runs after OnInit, includes them.
				GameObject newStakeObject = Instantiate(stakeInstancePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				newStakeObject.name = "Wooden Stake - Instance " + ii;
				newStakeObject.transform.parent = transform;
				WoodenStakeInstance newStake = newStakeObject.GetComponent<WoodenStakeInstance>();
				stakePool[ii] = newStake;
				newStake.Init(effectsManager, character, sfxPlayer, this);
			}
		}
		
		public override void OnInitComplete ()
		{
			SetSpritesEnabledTo(true);
			SetCollidersEnabledTo(true);
		}
		
		public void SetNextStake()
		{
			nextStake++;
			// The ring wraps from 9 to 0, so the eleventh pickup reuses the first stake even if it
			// is still stuck in the character.
			if(nextStake == MAX_STAKE_INSTANCES)
			{
				nextStake = 0;
			}
		}

		public override void OnTapDown (Vector3 inputWorldPosition, Collider2D partHit)
		{
			// Presses on a body part are ignored; only a press on empty space picks up a stake.
			if(!partHit)
			{
				heldStake = stakePool[nextStake];
				SetNextStake();
				heldStake.OnPickUp();
				
				heldStake.bloodiedSpriteManager.Reset();
				// The aim direction comes from the stored last input, while the position uses the
				// tap position passed in.
				Vector3 characterDiff = (character.GetCenterOfMass() - positionOfLastWorldInput).normalized;
				heldStake.rigidbody2D.isKinematic = true;
				// Reparenting under the weapon pulls a reused stake out of any body part it was
				// stuck to.
				heldStake.transform.parent = transform;
				heldStake.transform.position = inputWorldPosition + (characterDiff * inputToCharacterOffset);
				heldStake.transform.rotation = Quaternion.identity;
				heldStake.gameObject.SetActive(true);
				UpdateRotation(heldStake.transform.position);
			}
		}
		
		public override void OnUpdate ()
		{
			if(heldStake)
			{
				Vector3 characterDiff = (character.GetCenterOfMass() - positionOfLastWorldInput).normalized;
				heldStake.transform.position = positionOfLastWorldInput + (characterDiff * inputToCharacterOffset);

				UpdateRotation(heldStake.transform.position);
				heldStake.UpdatePoke();
			}
		}
		
		public void UpdateRotation(Vector3 currentPosition)
		{
			Vector3 characterDiff = (character.GetCenterOfMass() - currentPosition).normalized;
			
			float angle = Vector3.Angle(characterDiff, Vector3.up);
			if(characterDiff.x > 0)
			{
				angle = angle * -1;
			}
			
			// This rotates heldStake, so a stake must be held; both callers check that first.
			heldStake.transform.rotation = Quaternion.identity;
			heldStake.transform.Rotate(Vector3.forward, angle);
		}
		
		public override void OnRelease (Vector3 inputWorldPosition, Collider2D overPart)
		{
			if(heldStake)
			{
				Throw(inputWorldPosition);
			}
		}
		
		public override void OnCharacterReset ()
		{
			// The held stake is kept, so a reset does not take the stake out of the player's hand.
			foreach(WoodenStakeInstance stake in stakePool)
			{
				if(stake != heldStake)
				{
					stake.gameObject.SetActive(false);
				}
			}
		}
		
		private void Throw(Vector3 fromPosition)
		{
			if(heldStake)
			{
				Vector3 characterDiff = (character.GetCenterOfMass() - positionOfLastWorldInput).normalized;

				float angle = Vector3.Angle(characterDiff, Vector3.up);
				if(characterDiff.x > 0)
				{
					angle = angle * -1;
				}

				heldStake.transform.rotation = Quaternion.identity;
				heldStake.transform.Rotate(Vector3.forward, angle);
				
				heldStake.rigidbody2D.isKinematic = false;
				// The velocity is launchSpeedTap along the unit direction to the center of mass.
				// Clearing heldStake afterwards makes a second release do nothing.
				heldStake.rigidbody2D.velocity = characterDiff * launchSpeedTap;
				heldStake.OnLaunch();
				sfxPlayer.Play(sfxStakeLaunch);
				heldStake = null;
			}
		}
	}
}
