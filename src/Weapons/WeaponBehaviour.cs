/*
 * Base for the weapons. Init pulls shared services from the game manager, collects child colliders
 * and sprite renderers, and hides the weapon with collision off. Subclasses override the empty
 * virtual hooks for input, updates and lifecycle. They use the protected helpers to show or hide
 * themselves and to send blood and damage to the supply, the character's damage manager and the
 * bloodied-sprite display. Whether a weapon is active is read from its first sprite's enabled
 * flag.
 */
using ZalbeTix.Character;
using UnityEngine;


namespace ZalbeTix.Weapons{
	/// <summary>
	/// Parent to all weapon type behaviour classes.
	/// Child class must implement the OnInit method at a minimum.
	/// </summary>
	public class WeaponBehaviour : MonoBehaviour
	{
		protected CharacterManager character;
		protected EffectsManager effectsManager;
		protected SFXPlayer sfxPlayer;
		protected WeaponManager weaponManager;
		
		protected Collider2D[] colliders;
		protected SpriteRenderer[] sprites;
		protected Vector3 positionOfLastWorldInput;

		private BloodSupply bloodSupply;
		private DamageManager damageManager;

		public BloodiedSpriteManager bloodiedSpriteManager;
		
		public void Init(GameManager gameManager)
		{
			character = gameManager.character;
			bloodSupply = gameManager.bloodSupply;
			effectsManager = gameManager.effectsManager;
			sfxPlayer = gameManager.sfxPlayer;
			weaponManager = gameManager.weaponManager;
			// The damage manager is taken from the character, so the game manager's character must
			// be set before Init.
			damageManager = character.GetComponent<DamageManager>();
			
			// Colliders are gathered before OnInit and sprites after it. Children a subclass
			// creates in OnInit, such as the stake clones, are therefore in sprites but not in
			// colliders.
			colliders = GetComponentsInChildren<Collider2D>(true);
			bloodiedSpriteManager.Init();
			OnInit();
			
			sprites = GetComponentsInChildren<SpriteRenderer>(true);
			// The weapon starts hidden, and OnInitComplete runs last so a subclass can undo this,
			// as the stake does.
			SetSpritesEnabledTo(false);
			SetCollidersEnabledTo(false);
			OnInitComplete();
		}
		
		public void SetSpriteTintTo(Color newTint)
		{
			foreach(SpriteRenderer sprite in sprites)
			{
				sprite.color = newTint;
			}
		}
		
		/// <summary>
		/// By calling this method each frame, the weaponBehaviour class will remember the where
		/// the latest user input was registered. This is helpful on Android devices when the 
		/// app looses focus and you cannot retrieve the last input.
		/// </summary>
		/// <param name="inputWorldPosition">Input world position.</param>
		public void SetPositionOfLastWorldInput(Vector3 inputWorldPosition)
		{
			positionOfLastWorldInput = inputWorldPosition;
		}
		
		protected void SetSpritesEnabledTo(bool newSetting)
		{
			foreach(SpriteRenderer sprite in sprites)
			{
				sprite.enabled = newSetting;
			}
		}
		
		protected void SetCollidersEnabledTo(bool newSetting)
		{
			foreach(Collider2D collider in colliders)
			{
				collider.enabled = newSetting;
			}
		}

		/// <summary>
		/// With no sprites, the weapon always reports inactive.
		/// </summary>
		public virtual bool IsActive()
		{
			if(sprites.Length > 0)
			{
				return sprites[0].enabled;
			}
			else
			{
				return false;
			}
		}
		
		public bool IsCharacterToTheRight()
		{
			// True when the weapon's x is left of the character's center of mass.
			return transform.position.x < character.GetCenterOfMass().x;
		}

		public virtual void AddBlood(int amount)
		{
			bloodSupply.AddBlood(amount);
			// The same amount goes to the shared supply and to this weapon's bloodied display.
			bloodiedSpriteManager.Update(amount);
		}
		
		public void ApplyDamage(float amount)
		{
			damageManager.TakeDamage(amount);
		}
		
		public void KillCharacter()
		{
			// Damage equal to healthMax is applied in a single call.
			damageManager.TakeDamage(damageManager.healthMax);
		}

		public void Equip ()
		{
			bloodiedSpriteManager.Reset();
			OnEquip ();
		}

		public void Unequip ()
		{
			OnUnequip ();
		}
		
		public void OnApplicationPause(bool isPaused)
		{
			if(isPaused)
			{
				// On pause, the weapon is treated as released at the last stored input with no
				// part, so a touch lost while the app is paused does not leave it active.
				OnRelease(positionOfLastWorldInput, null);
			}
		}
		
		public virtual void OnInit(){}
		public virtual void OnInitComplete(){}
		public virtual void OnEquip(){}
		public virtual void OnUnequip(){}
		public virtual void Activate(Vector3 atWorldPosition){}
		public virtual void Deactivate(){}
		public virtual void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit){}
		public virtual void OnDrag(Vector3 inputWorldDelta){}
		public virtual void OnRelease(Vector3 inputWorldPosition, Collider2D overPart){}
		public virtual void OnCharacterReset(){}
		public virtual void OnUpdate(){}
		public virtual void OnFixedUpdate(){}
	}
}
