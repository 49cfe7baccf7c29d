/*
 * Makes a lawn mower weapon. A tap places the mower, turns it to face the character, disables
 * gravity, and starts the activation sound, with the running loop scheduled for when that clip
 * ends. While the mower is held, each physics step makes it follow the input with random jitter.
 * After release, gravity and wheels take over, a spin rights it, and a timeout deactivates it.
 * Each active step finds parts between two impact points. Entering or leaving a body toggles the
 * blood fountain and chewing sound, and contact applies blood, damage and opposing impulses at
 * most once per tickCooldown.
 */
using UnityEngine;
using System.Collections;

namespace ZalbeTix.Weapons
{
	public class LawnMower : WeaponBehaviour
	{
		public float vibrationIntensity;
		public Transform impactPointLeft;
		public Transform impactPointRight;

		/// <summary>
		/// Whether the previous active physics step found a part. This is used to detect entry and
		/// exit.
		/// </summary>
		private bool wasMowerChewingBody;
		public float tickCooldown;
		/// <summary>
		/// Time of the last damage tick. It starts at 0, so the first contact after startup ticks
		/// at once if tickCooldown has passed.
		/// </summary>
		private float timeOfLastTick;
		public float bloodPerSecond;
		public float forceAppliedToTalPerTick;
		public float forceAppliedToSawPerTick;
		public float damagePerSecond;
		
		public SFXClip sfxOnActivate;
		private AudioSource activateSource;
		
		public AudioSource mowerRunningLoop; 
		public float mowerRunningFadeOutTime;
		public AudioSource mowerChewingFleshLoop; 
		
		public ParticleSystem bloodFountain;

		public float followVelocity = 20f;

		/// <summary>
		/// True from tap until release. While false, the mower is no longer steered by input.
		/// </summary>
		private bool held = true;
		private float timeReleased;
		public float releasedGravityScale = 2f;
		public float releasedCorrectionTorquePower = 5f;
		public float releaseDeactivateTimeout;
		
		public GameObject wheelLeft;
		public GameObject wheelRight;

		public override void OnInit()
		{
			wheelLeft.SetActive(false);
			wheelRight.SetActive(false);
		}

		public override void Activate(Vector3 atWorldPosition) 
		{
			rigidbody2D.isKinematic = true;
			transform.position = new Vector3(atWorldPosition.x, atWorldPosition.y, 0f);
			// Rotation is set while the body is kinematic so the placement is a direct teleport.
			UpdateRotation();
			rigidbody2D.isKinematic = false;
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.angularVelocity = 0f;
			rigidbody2D.gravityScale = 0f;
			
			//Animation & Sound stuff:
			bloodiedSpriteManager.Reset();
			
			activateSource = sfxPlayer.Play(sfxOnActivate);
		
			// A loop still playing here is mid-fade. Stopping the fade lets PlayMowerRunningLoop
			// restore full volume.
			if(mowerRunningLoop.isPlaying)
			{
				StopCoroutine("FadeOutMowerRunningLoop");
			}
			// The running loop starts only once the activation clip has finished.
			Invoke("PlayMowerRunningLoop", sfxOnActivate.clip.length);
			
			held = true;
			
			SetSpritesEnabledTo(true);
			SetCollidersEnabledTo(true);
			wheelLeft.SetActive(false);
			wheelRight.SetActive(false);
		}

		public override void Deactivate()
		{
			// If the running loop has not started yet, cancelling the pending call is enough.
			// Otherwise it is faded rather than cut.
			if (IsInvoking("PlayMowerRunningLoop"))
			{
				CancelInvoke("PlayMowerRunningLoop");
			}
			else if (mowerRunningLoop.isPlaying)
			{
				StartCoroutine("FadeOutMowerRunningLoop");
			}

			if (mowerChewingFleshLoop.isPlaying)
			{
				mowerChewingFleshLoop.Stop();
			}

			bloodFountain.Stop();
			wasMowerChewingBody = false;
			
			if (IsActive() && activateSource && activateSource.isPlaying)
			{
				sfxPlayer.FadeOut(activateSource, 0.5f);
			}

			bloodFountain.Stop();
			bloodFountain.Clear();
			
			rigidbody2D.isKinematic = true;
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.angularVelocity = 0f;
			rigidbody2D.gravityScale = 0f;
			
			SetSpritesEnabledTo(false);
			SetCollidersEnabledTo(false);
			
			wheelLeft.SetActive(false);
			wheelRight.SetActive(false);
		}
		
		public override void OnUnequip()
		{
			Deactivate();
		}

		public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
		{
			Activate(inputWorldPosition);
		}

		/// <summary>
		/// The mower is left in play. Gravity and the enabled wheels now move it until the timeout.
		/// </summary>
		public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
		{
			held = false;
			timeReleased = Time.time;
			rigidbody2D.gravityScale = releasedGravityScale;
			
			//Wheels be wheelin'
			
			
			wheelLeft.SetActive(true);
			wheelRight.SetActive(true);
		}

		public override void OnFixedUpdate()
		{
			if (IsActive())
			{
				if (held)
				{
					UpdateRotation();
					
					//Motion:
					Vector3 vectorToMouse = positionOfLastWorldInput - transform.position;
					Vector3 vibration = Random.insideUnitCircle * vibrationIntensity;
					rigidbody2D.velocity = vectorToMouse * followVelocity + vibration;
				}
				else
				{
					// The unsigned tilt from world up is scaled into an angular velocity. For
					// example, a 30° tilt with power 5 gives 150. The sign is chosen by which side
					// the character is on, not by which way the mower leans.
					float uprightError = Vector2.Angle(transform.up, Vector2.up) * releasedCorrectionTorquePower;
					if (IsCharacterToTheRight())
					{
						uprightError *= -1f;	
					}
					
					rigidbody2D.angularVelocity = uprightError;
				}

				// After release, this step ends once the timeout passes, so a deactivated mower
				// does no further strike checks.
				if (!held)
				{
					if (Time.time - timeReleased > releaseDeactivateTimeout)
					{
						OnTimeout();
						return;
					}
				}
				
				Collider2D[] struckParts = character.GetPartsOver(impactPointLeft.position, impactPointRight.position);
			
				Collider2D partStruck = null;
				Vector3 pointOfImpact = Vector3.zero;
				// Only the first part returned is used. The impact point comes from the
				// intersection of the blade edge with that part.
				if (struckParts.Length > 0)
				{
					partStruck = struckParts[0];
					
					Vector2 bestImpactPoint = character.GetBestIntersectionPointForEdge(partStruck.transform.position, impactPointLeft.position, impactPointRight.position, true);
					pointOfImpact = new Vector3(bestImpactPoint.x, bestImpactPoint.y, 0f);
				}
				
				if(partStruck && !wasMowerChewingBody)
				{
					OnMowerBladeEntryBody(partStruck);
				}
				else if(!partStruck && wasMowerChewingBody)
				{
					OnMowerBladeExitBody();
				}
			
				if(partStruck)
				{
					OnActiveMowerFixedUpdate(partStruck, pointOfImpact);
				}

				wasMowerChewingBody = (partStruck != null);
			}
		}
		
		/// <summary>
		/// The mower is turned so that its up axis points away from the character's centre of mass.
		/// With the character to the right, (1,0) gives 90°, which is negated to -90, and adding
		/// 180 gives 90. Up then becomes (-1,0), away from the character.
		/// </summary>
		private void UpdateRotation()
		{
			Vector3 vectorTowardChar = (character.GetCenterOfMass() - transform.position).normalized;
			float angle = Vector3.Angle(vectorTowardChar, Vector3.up);
			if (vectorTowardChar.x > 0f)
			{ 
				angle *= -1f;	
			}
			
			rigidbody2D.isKinematic = true;
			transform.rotation = Quaternion.identity;
			transform.Rotate(Vector3.forward, angle + 180f);
			rigidbody2D.isKinematic = false;
		}

		private void OnMowerBladeEntryBody(Collider2D partStruck)
		{
			bloodFountain.Play();
			mowerChewingFleshLoop.Play();
		}

		private void OnMowerBladeExitBody()
		{
			bloodFountain.Stop();
			mowerChewingFleshLoop.Stop();
		}
		
		/// <summary>
		/// Per-second rates are scaled to one tick. With bloodPerSecond 40 and tickCooldown 0.25,
		/// this gives floor(10) = 10 blood. The part is pushed along impactPointLeft.up and the
		/// mower is pushed back the opposite way.
		/// </summary>
		private void OnActiveMowerFixedUpdate(Collider2D partStruck, Vector3 pointOfImpact)
		{
			if (Time.time - timeOfLastTick > tickCooldown)
			{
				AddBlood(Mathf.FloorToInt(bloodPerSecond * tickCooldown));
				ApplyDamage(damagePerSecond * tickCooldown);
				
				Vector2 forceVector = new Vector2(impactPointLeft.up.x, impactPointLeft.up.y);
	        	partStruck.rigidbody2D.AddForce(forceVector * forceAppliedToTalPerTick, ForceMode2D.Impulse);
				rigidbody2D.AddForce(forceVector * -1f * forceAppliedToSawPerTick, ForceMode2D.Impulse);

				bloodFountain.transform.position = pointOfImpact;
				
				timeOfLastTick = Time.time;
			}
		}
		
		private void PlayMowerRunningLoop()
		{
			mowerRunningLoop.volume = 1;
			mowerRunningLoop.Play();
		}

		/// <summary>
		/// Volume falls linearly from 1 to 0 over the fade time. With a 2 s fade, it is 0.75 after
		/// 0.5 s. When the fade time is 0 or less, the loop stops at once.
		/// </summary>
		private IEnumerator FadeOutMowerRunningLoop()
		{
			float startTime = Time.time;
			while(Time.time - startTime < mowerRunningFadeOutTime)
			{
				float fadeLevel = 1f - (Time.time - startTime) / mowerRunningFadeOutTime;
				mowerRunningLoop.volume = fadeLevel;
				yield return null;				
			}
			mowerRunningLoop.Stop();
		}

		public override void OnCharacterReset()
		{
			Deactivate();
		}

		private void OnTimeout()
		{
			Deactivate();
		}
	}
}
