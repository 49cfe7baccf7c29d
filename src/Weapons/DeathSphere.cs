/*
 * Runs a sphere weapon through three phases: held, thrown and drilling. While held it follows the
 * input, turns its up axis toward the character, and stabs once each time its fast-moving blade
 * tip enters a part. Release fires it straight at the character's centre of mass with gravity off.
 * If the drill tip then reaches a part, the OnSphereHitCharacter coroutine sticks it there, pays
 * blood and calls KillCharacter after five seconds, while UpdateDrillEvent shakes and advances it
 * each step. Whenever that coroutine is not running, a thrown sphere deactivates after
 * deactivateTimeout.
 */
using UnityEngine;
using System.Collections;

namespace ZalbeTix.Weapons
{
    public class DeathSphere : WeaponBehaviour
    {
        public Transform drillTip;

        public Transform bladeTip;
        
        public int bloodOnBladeStab;
        public float damageOnBladeStab;
        private Vector3 lastBladeTipPosition;
        public float speedNeededToStab;
        public float forceAppliedOnBladeStab;
        private bool wasStabbing;
        public SFXClip sfxOnBladeStab;

        public float flySpeed;

        public float forceAppliedOnImpact;

        public SFXClip sfxOnActivate;
        public SFXClip sfxOnThrow;
        public AudioSource sfxOnImpact;

        private Rigidbody2D partDrillStuckTo;

        public ParticleSystem bloodSpray;

        //Shake settings
        public AnimationCurve drillVibrationCurve;
        public float drillVibrationIntensity;

        public AnimationCurve drillMoveCurve;
        public float drillMoveSpeed;

        //Effects
        public int bloodOnImpact;

        public AnimationCurve giveBloodCurve;
        public float bloodPerSecondWhileDrilling;
        public float bloodRewardTickCooldown;
        private float timeOfLastTick;

        private bool held;
        public float followVelocity = 20f;

        private float timeReleased;
        private float timeDrillStarted;
        public float deactivateTimeout;

        /// <summary>
        /// Set by the coroutine's first line and cleared when it ends or Deactivate stops it; it
        /// blocks new taps, the timeout and a second drill start.
        /// </summary>
        private bool impactCoroutinePlaying;

        public override void Activate(Vector3 atWorldPosition)
        {
            this.held = true;

            this.transform.parent = weaponManager.transform;
            this.rigidbody2D.isKinematic = true;

            this.transform.position = new Vector3(atWorldPosition.x, atWorldPosition.y, 0.0f);
            UpdateRotation();
            // Seeds the blade tip position so the first held step measures speed from here, not
            // from where the sphere last was.
            lastBladeTipPosition = bladeTip.position;

            this.rigidbody2D.isKinematic = false;
            this.rigidbody2D.velocity = Vector3.zero;
            this.rigidbody2D.angularVelocity = 0.0f;
            this.rigidbody2D.gravityScale = 0.0f;

            bloodiedSpriteManager.Reset();

            sfxPlayer.Play(sfxOnActivate);
            SetSpritesEnabledTo(true);
            SetCollidersEnabledTo(true);
        }

        public override void Deactivate()
        {
            this.transform.parent = weaponManager.transform;
            this.rigidbody2D.isKinematic = true;
            this.rigidbody2D.velocity = Vector3.zero;
            this.rigidbody2D.angularVelocity = 0.0f;

            this.bloodSpray.Stop();
            this.bloodSpray.Clear();

            this.sfxOnImpact.Stop();

            SetSpritesEnabledTo(false);
            SetCollidersEnabledTo(false);

            if (impactCoroutinePlaying)
            {
                StopCoroutine("OnSphereHitCharacter");
                impactCoroutinePlaying = false;
            }
        }

        public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
        {
            // Ignored while the sphere is out or drilling, so a tap cannot pull it back mid-throw.
            if (!IsActive() && !impactCoroutinePlaying)
            {
                Activate(inputWorldPosition);
            }
        }

        public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
        {
            if (held)
            {
                held = false;
                // The release velocity is aimed once at the character's centre; with gravity at
                // zero the sphere flies straight until a part is met or the timeout hits.
                Vector3 vecToCharacter = (this.character.GetCenterOfMass() - this.transform.position).normalized;
                this.rigidbody2D.velocity = vecToCharacter * flySpeed;

                sfxPlayer.Play(sfxOnThrow);
                timeReleased = Time.time;
            }
        }

        public override void OnFixedUpdate()
        {
            if (IsActive())
            {
                if (held)
                {
                    UpdateRotation();

                    var deltaPosition = positionOfLastWorldInput - transform.position;
                    this.rigidbody2D.velocity = deltaPosition * followVelocity;

                    // Check for weapon stabbing into flesh
                    float speed = (lastBladeTipPosition - bladeTip.position).magnitude / Time.fixedDeltaTime;
                    // Speed is the blade tip's distance since the last step over fixedDeltaTime,
                    // e.g. 0.2 units in a 0.02 s step is 10 units per second. The stab flag
                    // changes only above speedNeededToStab, so one fast entry stabs once and a
                    // slow exit leaves the flag set.
                    if (speed > speedNeededToStab)
                    {
                        Collider2D bladeTipHit = character.GetPartAt(bladeTip.position);
                        if (bladeTipHit && !wasStabbing)
                        {
                            wasStabbing = true;
                            OnBladeTipStabWhileHeld(bladeTipHit);
                        }
                        else if (!bladeTipHit && wasStabbing)
                        {
                            wasStabbing = false;   
                        }
                    }
                }
                else
                {
                    // Once the coroutine clears its flag, the next step deactivates the sphere if
                    // the timeout since release has passed; otherwise the drill tip is tested
                    // again.
                    if (Time.time - timeReleased > deactivateTimeout && !impactCoroutinePlaying)
                    {
                        Deactivate();
                    }
                    else if (!impactCoroutinePlaying) 
                    {
                        var drillPart = character.GetPartAt(drillTip.position);
                        if (drillPart)
                        {
                            // Starting the coroutine by name lets Deactivate stop it by name. It
                            // runs to its first wait at once, so the flag and the stuck part are
                            // set before the next step.
                            StartCoroutine("OnSphereHitCharacter", drillPart.transform);
                        }                       
                    }
                    else if (impactCoroutinePlaying)
                    {
                        UpdateDrillEvent();
                    }
                }
                
                lastBladeTipPosition = bladeTip.position;
            }
        }

        public override void OnUnequip()
        {
            Deactivate();
        }

        public override void OnCharacterReset()
        {
            Deactivate();
        }

        private void UpdateRotation()
        {
            Vector3 vecToCharacter = (this.character.GetCenterOfMass() - this.transform.position).normalized;
            // Vector3.Angle gives 0 to 180 degrees; it is negated when the character is to the
            // right, because a positive z rotation turns the up axis to the left.
            float angle = Vector3.Angle(vecToCharacter, Vector3.up);

            if (vecToCharacter.x > 0f)
            {
                angle *= -1f;
            }

            // The body is made kinematic around the rotation reset so physics does not act on the
            // snap.
            rigidbody2D.isKinematic = true;
            transform.rotation = Quaternion.identity;
            transform.Rotate(Vector3.forward, angle);
            rigidbody2D.isKinematic = false;
        }

        private void OnBladeTipStabWhileHeld(Collider2D partStruck)
        {
            AddBlood(bloodOnBladeStab);
            ApplyDamage(damageOnBladeStab);
            effectsManager.PlaySmallSplat(bladeTip.position);

            var forceAppliedToBody = new Vector2(bladeTip.up.x, bladeTip.up.y) * forceAppliedOnBladeStab;
            partStruck.rigidbody2D.AddForce(forceAppliedToBody, ForceMode2D.Impulse);

            sfxPlayer.Play(sfxOnBladeStab);
        }

        private IEnumerator OnSphereHitCharacter(Transform partStruck)
        {
            impactCoroutinePlaying = true;

            // Fixed delays: five seconds of drilling before the kill, then three more seconds
            // during which the flag stays set.
            float drillPierceFleshToKillDelay = 5.0f;
            float postKillLingerDelay = 3.0f;

            timeDrillStarted = Time.time;

            this.rigidbody2D.velocity = Vector2.zero;
            this.rigidbody2D.isKinematic = true;

            // Parenting and kinematic mode keep the sphere on the struck part as it moves;
            // UpdateDrillEvent pushes partDrillStuckTo.
            this.transform.parent = partStruck;
            this.partDrillStuckTo = partStruck.rigidbody2D;

            //Add impact to chest
            partStruck.rigidbody2D.AddForce(drillTip.up * forceAppliedOnImpact, ForceMode2D.Impulse);
            effectsManager.PlayTinySplat(drillTip.position);
            sfxOnImpact.Play();

            AddBlood(bloodOnImpact);
            bloodSpray.Play();

            yield return new WaitForSeconds(drillPierceFleshToKillDelay);

            KillCharacter();

            yield return new WaitForSeconds(postKillLingerDelay);

            impactCoroutinePlaying = false;
        }

        private void UpdateDrillEvent()
        {
            float timeSinceDrillStarted = Time.time - timeDrillStarted;

            //Shake the drill
            float drillForce = drillVibrationCurve.Evaluate(timeSinceDrillStarted) * drillVibrationIntensity;
            // The shake is a random impulse on the stuck part, scaled by the vibration curve at
            // the time since drilling started.
            partDrillStuckTo.AddForce(Random.insideUnitCircle *  drillForce, ForceMode2D.Impulse);

            Vector3 drillMovement = drillTip.up * drillMoveCurve.Evaluate(timeSinceDrillStarted) * drillMoveSpeed;
            // The move is applied per physics step, not scaled by time, along the drill tip's up
            // axis.
            transform.position += drillMovement;

            // Blood and a fixed 0.1 damage are paid each cooldown while giveBloodCurve is above
            // zero; e.g. 20 blood per second with a 0.25 s cooldown pays 5 per tick.
            if (Time.time - timeOfLastTick > bloodRewardTickCooldown && giveBloodCurve.Evaluate(timeSinceDrillStarted) > 0f)
            {
                AddBlood(Mathf.FloorToInt(bloodPerSecondWhileDrilling * bloodRewardTickCooldown));
                ApplyDamage(0.1f);
                timeOfLastTick = Time.time;
            }
        }
    }
}
