/*
 * Handles the character's health and what damage does. Impacts that are fast enough and outside
 * the cooldown deal damage, earn blood, and play a splat and a sound. Each damage reveals more of
 * a randomly chosen set of injury sprites in proportion to lost health. At zero health a coroutine
 * marks the character dead, plays the death effects, pays a blood reward, and waits until the
 * character has been left alone before asking the GameManager to reset the scene. OnReset restores
 * health, picks new injuries and cancels a pending death reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZalbeTix.Character
{
	public class DamageManager : MonoBehaviour 
	{
		private GameManager gameManager;
		private BloodSupply bloodSupply;
		private EffectsManager effectsManager;
		private SFXPlayer sfxPlayer;
		private CharacterManager characterManager;
		private TimeManager timeManager;
		private ColorOverlay colorOverlay;
		private BloodSplatterDamageOverlay damageOverlay;
		private MusicManager musicManager;
		private ExpressionManager expressionManager;

		public float damageOnImpact = 5f;
		public float impactCooldown;
		private float timeOfLastRewardedImpact = -5f;
		public float impactForceBloodThreshold;
		public int bloodEarnedOnImpact;

		public float healthMax;
		private float healthCurrent;
		private float timeOfLastDamage = -5f;
		
		public SFXClip sfxOnDeath;

		public Color deathFlashColor;
		public AnimationCurve deathFlashLerpCurve;
		public float deathFlashDuration;

		public int bloodRewardOnDeath;

		public SFXClip[] sfxOnImpact;
		public SFXClip[] sfxOnTakeDamage;
		public float sfxDamageCooldown;
		private float timeOfLastDamageSFX;

		public float resetCooldown;
		public float resetCooldownAfterLastDamage;
		public ParticleSystem deathEffect;

		public float timeScaleShiftDuration;
		public AnimationCurve timeScaleShiftCurve;
		public float duckMusicDuration;
		public AnimationCurve duckMusicVolumeCurve;

		private InjurySprite[] injurySprites;
		private List<InjurySprite> currentInjurySprites;
		public int shownInjuriesSoftMax;


		public void Init(GameManager gameManager)
		{
			this.gameManager = gameManager;
			bloodSupply = gameManager.bloodSupply;
			effectsManager = gameManager.effectsManager;
			sfxPlayer = gameManager.sfxPlayer;
			timeManager = gameManager.timeManager;
			colorOverlay = gameManager.colorOverlay;
			damageOverlay = gameManager.effectsManager.damageOverlay;
			musicManager = gameManager.musicManager;

			characterManager = GetComponent<CharacterManager>();
			if (!characterManager)
			{
				Debug.LogError("Character Manager Not Found");
			}

			expressionManager = GetComponent<ExpressionManager>();
			if(!expressionManager)
			{
				Debug.LogError("Expression Manager Not Found");
			}

			healthCurrent = healthMax;

			InitInjuries();
		}

		private void InitInjuries()
		{
			injurySprites = GetComponentsInChildren<InjurySprite>(true);
			foreach(InjurySprite sprite in injurySprites)
			{
				sprite.Init();
			}
			// The soft max can never exceed the number of injury sprites in the children.
			shownInjuriesSoftMax = Mathf.Clamp(shownInjuriesSoftMax, 0, injurySprites.Length);
			currentInjurySprites = new List<InjurySprite>();
			SelectNewInjurySprites();
		}

		private void SelectNewInjurySprites()
		{
			currentInjurySprites.Clear();
			List<InjurySprite> picked = new List<InjurySprite>();

			// Only the first shownInjuriesSoftMax sprites are considered, and each one is kept
			// with probability softMax / total. For example, with 10 sprites and a soft max of 4,
			// each of the first 4 is kept with a 40% chance.
			float ratio = (float)shownInjuriesSoftMax / injurySprites.Length;

			for (int i = 0; i < shownInjuriesSoftMax; i++)
			{
				bool show = Random.value < ratio;
				if (show)
				{
					picked.Add(injurySprites[i]);
				}
			}

			// Drawing at random from the picked sprites shuffles them, so the order in which
			// damage reveals injuries varies between lives.
			while(picked.Count > 0)
			{
				int index = Random.Range(0, picked.Count);
				currentInjurySprites.Add(picked[index]);
				picked.RemoveAt(index);
			}
		}

		private void HideAllInjuries()
		{
			foreach (InjurySprite sprite in injurySprites)
			{
				sprite.Show = false;
			}
		}

		public void OnImpact(Collision2D collision)
		{

			if (Time.time - timeOfLastRewardedImpact > impactCooldown)
			{
				// Squared values are compared, which avoids a square root.
				if (collision.relativeVelocity.sqrMagnitude > impactForceBloodThreshold * impactForceBloodThreshold)
				{
					TakeDamage(damageOnImpact);
					bloodSupply.AddBlood(bloodEarnedOnImpact);
					effectsManager.PlaySmallSplat(collision.contacts[0].point);
					sfxPlayer.Play(sfxOnImpact[Random.Range(0, sfxOnImpact.Length)]);
					characterManager.OnImpact();

					timeOfLastRewardedImpact = Time.time;
				}
			}
		}

		public void TakeDamage(float amount)
		{
			healthCurrent -= amount;
			healthCurrent = Mathf.Clamp(healthCurrent, 0f, healthMax);
			if (healthCurrent == 0 && !characterManager.IsDead())
			{
				// The coroutine calls OnDeath before its first yield, so IsDead is already true
				// afterwards and a later hit cannot start a second kill.
				StartCoroutine("KillCharacter");
			}

			float ratio = healthCurrent/healthMax;
			// For example, with healthMax 100, health 60 and 3 selected injuries, floor(0.4 × 3) =
			// 1 shows the first one. Injuries shown here stay visible until OnReset, even if
			// health rises.
			int amountToShow = Mathf.FloorToInt((1f - ratio) * currentInjurySprites.Count);
			for (int i = 0; i < amountToShow; i++)
			{
				currentInjurySprites[i].Show = true;
			}
			
			expressionManager.OnShock();
			timeOfLastDamage = Time.time;
			damageOverlay.OnDamageChange(healthCurrent / healthMax);

			
			if (amount > 0f && Time.time - timeOfLastDamageSFX > sfxDamageCooldown)
			{	
				// A fatal hit has already marked the character dead, so it plays the death sound
				// instead of a damage sound.
				if (!characterManager.IsDead())
				{
					sfxPlayer.Play(sfxOnTakeDamage[Random.Range(0, sfxOnTakeDamage.Length)]);
					timeOfLastDamageSFX = Time.time;
				}
			}
		}

		public void OnReset()
		{
			healthCurrent = healthMax;
			damageOverlay.OnDamageChange(healthCurrent / healthMax);
			HideAllInjuries();
			SelectNewInjurySprites();
			// Stopping by name works here because KillCharacter was started by name.
			StopCoroutine("KillCharacter");
		}

		private IEnumerator KillCharacter()
		{
			characterManager.OnDeath();
			sfxPlayer.Play(sfxOnDeath);
			timeManager.StartTimeScaleShift(timeScaleShiftDuration, timeScaleShiftCurve);
			deathEffect.Play();
			colorOverlay.PlayFlashOverlay(deathFlashColor, deathFlashLerpCurve, deathFlashDuration);
			musicManager.StartDuckMusicEvent(duckMusicVolumeCurve, duckMusicDuration);
			
			bloodSupply.AddBlood(bloodRewardOnDeath);

			yield return new WaitForSeconds(resetCooldown);

			float timeOfFirstCooldownEnd = Time.time;
			float timeOfLastAccost;
			// The reset waits until resetCooldownAfterLastDamage has passed since the latest of
			// three times: the end of the first cooldown, the last damage, and the last grab. It
			// also waits while the character is still being grabbed. For example, with a cooldown
			// of 2 and a post-damage cooldown of 1.5, a death at t=10 followed by a hit at t=12.5
			// delays the reset to at least t=14.
			do
			{
				timeOfLastAccost = Mathf.Max(timeOfLastDamage, timeOfFirstCooldownEnd);
				timeOfLastAccost = Mathf.Max(timeOfLastAccost, characterManager.GetMostRecentTimeBeingGrabbed());

				yield return null;
			}
			while(Time.time - timeOfLastAccost < resetCooldownAfterLastDamage || characterManager.IsGrabbed());

			gameManager.ResetScene();
		}
	}
}
