/*
 * Makes one thrown machete from the controller's pool. Init must be called first to supply the
 * character, effects, audio and controller references. After OnThrow, each frame tests the blade
 * stick point against the character. On a hit, the machete pushes the part, sticks to it as a
 * kinematic child, and credits blood and damage through the controller. If it misses for longer
 * than disableTimeout, it hides itself.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class MacheteThrownInstance : MonoBehaviour
	{
		private ZalbeTix.Character.CharacterManager characterManager;
		private EffectsManager effectsManager;
		private SFXPlayer sfxPlayer;
		private MacheteController macheteController;
		
		public BloodiedSpriteManager bloodiedSpriteManager;
		public Transform bladeStickPoint;
		
		public int bloodRewardOnThrownHit;
		public float damageOnThrownHit;
		public float strikeImpactForceMultiplier;
		
		/// <summary>
		/// Set by OnThrow and cleared on a hit or timeout. While true, Update keeps testing for
		/// hits.
		/// </summary>
		private bool flying;
		public SFXClip sfxStrikeImpact;
		
		private float timeThrown;
		public float disableTimeout; //If never sticks.
		
		public void Init(EffectsManager effectsManager, ZalbeTix.Character.CharacterManager characterManager, SFXPlayer sfxPlayer, MacheteController macheteController)
		{
			this.effectsManager = effectsManager;
			this.characterManager = characterManager;
			this.sfxPlayer = sfxPlayer;
			this.macheteController = macheteController;
			
			bloodiedSpriteManager.Init();
		}
		
		public void Update()
		{
			if(flying)
			{
				Collider2D over = characterManager.GetPartAt(bladeStickPoint.position);
				if(over)
				{
					// A hit is checked before the timeout, so a strike in the last frame still
					// counts.
					OnMacheteStrikeBody(over);
				}
				else if(Time.time - timeThrown > disableTimeout)
				{
					flying = false;
					gameObject.SetActive(false);
					rigidbody2D.velocity = Vector2.zero;
				}
			}
		}
		
		public void OnThrow()
		{
			timeThrown = Time.time;
			flying = true;
		}
		
		public void OnMacheteStrikeBody(Collider2D partHit)
		{
			effectsManager.PlayLargeSplat(bladeStickPoint.transform.position);

			//Physics:
			if(partHit.rigidbody2D)
			{
				// The impulse uses the flight velocity before it is zeroed below. For example, a
				// velocity of (10,0) with multiplier 0.5 pushes the part by (5,0).
				Vector2 forceVector = rigidbody2D.velocity * strikeImpactForceMultiplier;
				partHit.rigidbody2D.AddForce(forceVector, ForceMode2D.Impulse);
			}
			// Parenting to the part makes the stuck blade follow it. Kinematic mode stops physics
			// from pulling it off.
			transform.parent = partHit.transform;
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.angularVelocity = 0f;
			rigidbody2D.isKinematic = true;
			
			//GameState:
			macheteController.AddBlood(bloodRewardOnThrownHit);
			bloodiedSpriteManager.Update(bloodRewardOnThrownHit);
			macheteController.ApplyDamage(damageOnThrownHit);
			
			//Audio/Visual
			flying = false;
			sfxPlayer.Play(sfxStrikeImpact);
		}
	}
}
