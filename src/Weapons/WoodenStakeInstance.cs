/*
 * Drives one pooled stake. While it is held, the weapon calls UpdatePoke, which strikes once per
 * entry into a body part. After OnLaunch, Update checks the tip each frame and either sticks the
 * stake into the part it reaches or hides it once disableTimeout has passed. Each hit gives blood
 * and damage through the owning weapon, pushes the part with an impulse, and plays a splat and a
 * sound.
 */
using UnityEngine;
using ZalbeTix.Character;

namespace ZalbeTix.Weapons
{
	public class WoodenStakeInstance : MonoBehaviour
	{
		private CharacterManager characterManager;
		private EffectsManager effectsManager;
		private SFXPlayer sfxPlayer;
		private WoodenStake stakeController;
		
		public BloodiedSpriteManager bloodiedSpriteManager;
		public Transform stakeTip;
		public int bloodRewardOnThrownHit;
		public int bloodRewardOnPoke;
		public float damageOnThrownHit;
		public float damageOnPoke;
		public float strikeImpactForceMultiplier;
		public float pokeImpactForceMultiplier;
		private bool poking;
		private bool flying;
		public SFXClip sfxStakeImpact;
		private float timeThrown;
		public float disableTimeout;
		
		
		public void Init (EffectsManager effectsManager, CharacterManager characterManager, SFXPlayer sfxPlayer, WoodenStake stakeController)
		{
			this.effectsManager = effectsManager;
			this.characterManager = characterManager;
			this.sfxPlayer = sfxPlayer;
			this.stakeController = stakeController;
			bloodiedSpriteManager.Init();
		}
		
		public void Update()
		{
			if(flying)
			{
				// The tip is tested every frame while flying; a hit ends the flight through
				// OnStakeHitBody.
				Collider2D partHit = characterManager.GetPartAt(stakeTip.position);
				if(partHit)
				{
					OnStakeHitBody(partHit);
				}
				else if(Time.time - timeThrown > disableTimeout)
				{
					this.gameObject.SetActive(false);
					flying = false;
					rigidbody2D.velocity = Vector2.zero;
				}
			}
		}
		
		public void UpdatePoke()
		{
			Collider2D partHit = characterManager.GetPartAt(stakeTip.position);
			// poking limits pokes to one per entry; it clears only once the tip is outside every
			// part.
			if(poking && !partHit)
			{
				poking = false;
			}
			else if(partHit && !poking)
			{
				OnStakePokeBody(partHit);
				poking = true;
			}
		}
		
		public void OnPickUp()
		{
			// A recycled stake may still be in flight; held, it neither hits nor times out.
			flying = false;
		}
		
		public void OnLaunch()
		{
			timeThrown = Time.time;
			flying = true;
			transform.parent = null;
		}
		
		public void OnStakeHitBody(Collider2D partHit)
		{
			effectsManager.PlaySmallSplat(new Vector2(this.stakeTip.transform.position.x, stakeTip.transform.position.y));
			
			if(partHit.rigidbody2D)
			{
				// The impulse scales the stake's own velocity at impact; for example, (0,-8) with
				// multiplier 0.5 gives (0,-4).
				Vector2 vectorToApply = rigidbody2D.velocity * strikeImpactForceMultiplier;
				partHit.rigidbody2D.AddForce(vectorToApply, ForceMode2D.Impulse);
			}
			
			// Parenting to the part and going kinematic with zero velocity leaves the stake stuck
			// in the part and moving with it.
			transform.parent = partHit.transform;
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.isKinematic = true;
			// The supply gets the blood once, but two sprite managers count it: the controller's,
			// through AddBlood, and this instance's own.
			stakeController.AddBlood(bloodRewardOnThrownHit);
			bloodiedSpriteManager.Update(bloodRewardOnThrownHit);
			stakeController.ApplyDamage(damageOnThrownHit);

			flying = false;
			sfxPlayer.Play(sfxStakeImpact);
		}
		
		public void OnStakePokeBody(Collider2D partHit)
		{
			effectsManager.PlaySmallSplat(new Vector2(this.stakeTip.transform.position.x, stakeTip.transform.position.y));
			
			if(partHit.rigidbody2D)
			{
				// A poke pushes along the stake's up axis, which the weapon aims at the character.
				Vector2 vectorToApply = transform.up * pokeImpactForceMultiplier;
				partHit.rigidbody2D.AddForce(vectorToApply, ForceMode2D.Impulse);
			}
			
			stakeController.AddBlood(bloodRewardOnPoke);
			bloodiedSpriteManager.Update(bloodRewardOnPoke);
			stakeController.ApplyDamage(damageOnPoke);
			sfxPlayer.Play(sfxStakeImpact);
		}
	}
}
