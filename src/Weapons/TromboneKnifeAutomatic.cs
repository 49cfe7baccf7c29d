/*
 * Runs an automatic knife. From a tap until release, it stays tapOffset units from the finger on
 * the character's side and points at the character, while a coroutine sweeps the slide along a
 * curve again and again and schedules a horn in each pass. Each physics step, the tip is tested
 * against body parts, and entering one stabs, at most once per stabCooldown, for blood, damage, a
 * splat, an impulse and a sound. Deactivate stops the coroutine and any pending horn.
 */
using System.Collections;
using ZalbeTix.Weapons;
using UnityEngine;

namespace ZalbeTix.Weapons
{
    public class TromboneKnifeAutomatic : WeaponBehaviour
    {
        public float tapOffset = 1;
        public Transform slide;
        public Transform knifeTip;
        public float cycleDuration;
        public AnimationCurve cycleSlideCurve;
        public float movementNeededPerSecondForHorn = 2;
        public float hornCooldown = 0.05f;
        private bool wasStabbing;
        private float minSlideY;
        public float maxSlideY;
        public float stabCooldown;
        private float timeOfLastStab;
        public int bloodRewardOnStab;
        public float forceAppliedOnStab;
        public float damageOnStab;
        public SFXClip sfxStab;
        public SFXClip sfxHorn;
        private float timeOfLastHorn;
        public float[] hornPitchSequence;
        private int nextHornPitchIndex;

        public override void OnInit()
        {
            minSlideY = slide.localPosition.y;
        }

        public override void Activate(Vector3 atWorldPosition)
        {
            // Here diff points from the tap to the character, so the knife sits between the finger
            // and the character.
            Vector3 diff = (character.GetCenterOfMass() - atWorldPosition);
            transform.position = atWorldPosition + (diff.normalized * tapOffset);
            UpdateRotation();
            // Starting the coroutine by name is what lets Deactivate stop it with StopCoroutine
            // and the same name.
            StartCoroutine("StabCycle");
            SetSpritesEnabledTo(true);
            SetCollidersEnabledTo(true);
        }

        public override void Deactivate()
        {
            StopCoroutine("StabCycle");
            if (IsInvoking("PlayHorn"))
            {
                CancelInvoke("PlayHorn");
            }
            SetSpritesEnabledTo(false);
            SetCollidersEnabledTo(false);
        }

        public override void OnTapDown(Vector3 inputWorldPosition, Collider2D partHit)
        {
            Activate(inputWorldPosition);
        }

        public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
        {
            Deactivate();
        }

        IEnumerator StabCycle()
        {
            // One pass lasts twice cycleDuration, with the horn at 0.8 of it; for example, with
            // cycleDuration 0.5 the horn sounds at 0.4 s and the pass ends at 1.0 s. The curve is
            // read at progress 0 to 2, so its keys past 1 shape the return sweep.
            Invoke("PlayHorn", cycleDuration * 0.8f);
            float startTime = Time.time;
            while(Time.time - startTime < cycleDuration * 2)
            {
                float cycleProgress = (Time.time - startTime) / cycleDuration;
                float newPos = Mathf.Lerp(minSlideY, maxSlideY, cycleSlideCurve.Evaluate(cycleProgress));
                SetSlidePosition(newPos);
                yield return null;
            }

            // Each pass starts a fresh coroutine by name, which schedules the next horn and keeps
            // the sweep stoppable by name.
            StartCoroutine("StabCycle");
        }

        void SetSlidePosition(float newY)
        {
            Vector3 pos = slide.localPosition;
            pos.y = newY;
            slide.localPosition = pos;
        }

        void PlayHorn()
        {
            sfxPlayer.Play(sfxHorn, hornPitchSequence[nextHornPitchIndex]);
            nextHornPitchIndex++;

            if (nextHornPitchIndex >= hornPitchSequence.Length)
            {
                nextHornPitchIndex = 0;
            }
        }

        public override void OnFixedUpdate()
        {
            if (IsActive())
            {
                Vector3 characterDiff = character.GetCenterOfMass() - transform.position;
                // The knife is placed from the finger each step, using the direction from the
                // knife's current position to the character.
                transform.position = positionOfLastWorldInput + (characterDiff.normalized * tapOffset);

                UpdateRotation();

                Collider2D partHit = character.GetPartAt(knifeTip.gameObject.transform.position);
                // Entry gating as in the manual knife, but wasStabbing is set even when the
                // cooldown blocks the stab, so that contact gives nothing until the tip leaves and
                // comes back.
                if (!partHit && wasStabbing)
                {
                    wasStabbing = false;
                }
                else if (partHit && !wasStabbing)
                {
                    OnTipStruck(partHit);
                    wasStabbing = true;
                }
            }
        }

        void UpdateRotation()
        {
            Vector3 characterDiff = (character.GetCenterOfMass() - transform.position).normalized;

            // With no 180 added, the knife's up axis points at the character, which is also the
            // direction of the stab impulse.
            float angle = Vector3.Angle(characterDiff, Vector3.up);
            if (characterDiff.x > 0)
            {
                angle = angle * -1;
            }

            transform.rotation = Quaternion.identity;
            transform.Rotate(Vector3.forward, angle);
        }

        void OnTipStruck(Collider2D partStruck)
        {
            // timeOfLastStab starts at 0, so the first stab is blocked only if it comes within
            // stabCooldown of startup.
            if (Time.time - timeOfLastStab > stabCooldown)
            {
                AddBlood(bloodRewardOnStab);
                ApplyDamage(damageOnStab);
                effectsManager.PlaySmallSplat(knifeTip.position);

                Vector2 forceToApply = new Vector2(knifeTip.up.x, knifeTip.up.y) * forceAppliedOnStab;
                partStruck.rigidbody2D.AddForce(forceToApply, ForceMode2D.Impulse);

                sfxPlayer.Play(sfxStab);
                timeOfLastStab = Time.time;
            }
        }
    }
}
