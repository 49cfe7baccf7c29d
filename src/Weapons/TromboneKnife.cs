/*
 * Runs a hand-held knife that appears at a tap, set tapOffset beyond the finger on the side away
 * from the character, and turns to point back toward the finger. While the finger drags, a slide
 * rises with the finger's distance from the tap point. Each physics step, the tip's speed is
 * measured: a fast tip entering a body part stabs once per entry, giving blood, damage, a splat,
 * an impulse and a sound. Driving the slide quickly to its top plays a horn, stepping through a
 * pitch sequence under a cooldown.
 */
using ZalbeTix.Weapons;
using UnityEngine;

namespace ZalbeTix.Weapons
{
    public class TromboneKnife : WeaponBehaviour
    {
        public float tapOffset = 1;
        private float slideDistanceTravelled = 100;
        public Transform slide;
        public Transform knifeTip;
        private Vector3 activatePoint;
        public float movementNeededPerSecondForHorn = 2;
        public float hornCooldown = 0.05f;
        private bool wasStabbing;
        private float minSlideY;
        public float maxSlideY;
        public float slideAmountSubtractor;
        public float fingerToSlideDistanceMultiplier;
        private Vector3 lastKnifeTipPosition = Vector3.zero;
        public float knifeTipSpeedNeededToStab;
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
            // The slide's resting height is read from the scene. ResetSlide returns to it on each
            // Activate, and UpdateSlide clamps between it and maxSlideY.
            minSlideY = slide.localPosition.y;
        }

        public override void Activate(Vector3 atWorldPosition)
        {
            Vector3 diff = atWorldPosition - character.GetCenterOfMass();
            // diff points from the center of mass to the tap, so the knife sits tapOffset units
            // further from the character than the finger.
            transform.position = atWorldPosition + (diff.normalized * tapOffset);
            activatePoint = atWorldPosition;
            UpdateRotation(atWorldPosition);
            ResetSlide();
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

        public override void OnRelease(Vector3 inputWorldPosition, Collider2D overPart)
        {
            Deactivate();
        }

        public override void OnFixedUpdate()
        {
            if (IsActive())
            {
                UpdateRotation(positionOfLastWorldInput);
                UpdateSlide();

                // Speed is the tip's movement since the previous step divided by the fixed step;
                // for example, 0.1 units in a 0.02 s step gives 5 units/s. The previous position
                // is stored on every step, including inactive ones, so the first step after
                // Activate measures the jump from where the hidden knife was.
                float tipMovement = (knifeTip.position - lastKnifeTipPosition).magnitude;
                float tipSpeed = tipMovement / Time.fixedDeltaTime;

                if (tipSpeed > knifeTipSpeedNeededToStab)
                {
                    Collider2D partHit = character.GetPartAt(knifeTip.gameObject.transform.position);
                    // wasStabbing limits stabs to one per entry into a part. It is cleared only on
                    // a fast step with the tip outside every part, so a slow exit leaves it set.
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

            lastKnifeTipPosition = knifeTip.position;
        }

        void UpdateRotation(Vector3 worldInput)
        {
            Vector3 inputToKnife = transform.position - worldInput;
            inputToKnife = inputToKnife.normalized;

            // Vector3.Angle gives an unsigned 0–180; negating it when x > 0 makes a signed
            // rotation about z. Adding 180 flips the knife so its up axis points from the knife
            // back toward the finger. For example, with the knife right of the finger, (1,0,0)
            // gives 90, then -90, then 90, and up turns to point left.
            float angle = Vector3.Angle(inputToKnife, Vector3.up);
            if (inputToKnife.x > 0)
            {
                angle = angle * -1;
            }

            transform.rotation = Quaternion.identity;
            transform.Rotate(Vector3.forward, angle + 180);
        }

        void ResetSlide()
        {
            Vector3 pos = slide.localPosition;
            pos.y = minSlideY;
            slide.localPosition = pos;
        }

        void UpdateSlide()
        {
            Vector3 slidePos = slide.localPosition;
            float prevSlideY = slide.localPosition.y;

            float fingerToCenterDistance = Vector3.Distance(activatePoint, positionOfLastWorldInput);
            // Example: finger 2 units from the tap point, multiplier 0.5, minSlideY 0 and
            // subtractor 0.3 give 0.7, which is then clamped. Distances below subtractor divided
            // by multiplier leave the slide at rest.
            float rawSlidePos = fingerToCenterDistance * fingerToSlideDistanceMultiplier + minSlideY - slideAmountSubtractor;
            float slidePosToDisplay = Mathf.Clamp(rawSlidePos, minSlideY, maxSlideY);

            slidePos.y = slidePosToDisplay;
            slide.localPosition = slidePos;

            float slideDisplacementThisFrame = slidePos.y - prevSlideY;
            // The displacement is signed: positive while the slide moves up, negative while it
            // moves down.
            slideDistanceTravelled += Mathf.Abs(slideDisplacementThisFrame);
            UpdateHornCheck(slideDisplacementThisFrame);
        }

        void UpdateHornCheck(float slideDisplacementThisFrame)
        {
            if (Time.time - timeOfLastHorn > hornCooldown)
            {
                // Exact equality works because Clamp returns maxSlideY itself for any larger
                // value. A slide already resting at the top has zero displacement and stays
                // silent, so the horn needs an upward arrival at the top, for example a 0.1 rise
                // in 0.02 s, which is 5 units/s against the default 2.
                if (slide.localPosition.y == maxSlideY)
                {
                    if (slideDisplacementThisFrame / Time.fixedDeltaTime > movementNeededPerSecondForHorn)
                    {
                        // The index wraps to 0 after the last entry, so the pitches repeat in
                        // order.
                        sfxPlayer.Play(sfxHorn, hornPitchSequence[nextHornPitchIndex]);
                        timeOfLastHorn = Time.time;
                        nextHornPitchIndex++;

                        if (nextHornPitchIndex >= hornPitchSequence.Length)
                        {
                            nextHornPitchIndex = 0;
                        }
                    }
                }
            }
        }

        void OnTipStruck(Collider2D partStruck)
        {
            AddBlood(bloodRewardOnStab);
            ApplyDamage(damageOnStab);
            effectsManager.PlaySmallSplat(knifeTip.position);

            // The impulse points along the tip's up axis, which the rotation aims back toward the
            // finger, and is scaled by forceAppliedOnStab.
            Vector2 forceToApply = new Vector2(knifeTip.up.x, knifeTip.up.y) * forceAppliedOnStab;
            partStruck.rigidbody2D.AddForce(forceToApply, ForceMode2D.Impulse);
            sfxPlayer.Play(sfxStab);

            slideDistanceTravelled = 0;
        }
    }
}
