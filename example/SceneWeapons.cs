/*
 * Builds the eleven weapon prefabs under the prefabs root and lists them in WeaponData. Each
 * builder starts from Weapon<T>, a root with a gravity-free body, then hangs sprites, contact
 * points, sounds and effects on it and, for throwing weapons, a separate thrown template. Swinging
 * weapons get their moving part from Dragged, which pins a second body to the root; hook weapons
 * pin their own. Blood levels come from Bloodied, with BloodPerLevel for held weapons and
 * ThrownBloodPerLevel for thrown copies.
 */
using UnityEngine;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

namespace ZalbeTix.Example
{
    public partial class Scene
    {
        public const int BloodPerLevel = 30;
        // A thrown copy's own hit is enough to raise its level by one.
        public const int ThrownBloodPerLevel = 10;

        void CreateWeapons(WeaponData data)
        {
            // This order is the weapon index: labels must match it place for place, and Player
            // prints owned flags in it.
            WeaponBehaviour[] prefabsInOrder =
            {
                Axe(), Machete(), Chainsaw(), Bat(), Sphere(), Chain(), Hand(), Mower(), Knife(), AutoKnife(), Stake()
            };
            string[] labels = { "Axe", "Machete", "Chainsaw", "Cricket Bat", "Death Sphere", "Hook And Chain", "Hook Hand", "Lawn Mower", "Trombone Knife", "Auto Trombone Knife", "Wooden Stake" };
            data.weapons = new Weapon[prefabsInOrder.Length];
            for (int i = 0; i < prefabsInOrder.Length; i++)
            {
                // The name is the class name, such as AxeController; Store's second argument grows
                // by 50 per place, 0 for the axe and 500 for the wooden stake.
                data.weapons[i] = new Weapon { name = prefabsInOrder[i].GetType().Name, interactionPrefab = prefabsInOrder[i].gameObject, storeData = Store(labels[i], 50 * i) };
            }
        }

        /// <summary>A weapon prefab whose root body follows the finger without gravity.</summary>
        T Weapon<T>(out GameObject prefab) where T : WeaponBehaviour
        {
            // The root is named after the class and sits at the prefabs root's origin.
            prefab = Obj(typeof(T).Name, prefabs.transform);
            Body(prefab, 0f);
            return Add<T>(prefab);
        }

        /// <summary>The part a held weapon swings: turned by the origin offset and pinned to the root's body.</summary>
        Rigidbody2D Dragged(GameObject prefab, out Transform originOffset)
        {
            // The offset is a plain child of the root and the dragged body hangs under it, so
            // turning the offset turns the weapon.
            originOffset = Obj("Origin Offset", prefab.transform).transform;
            Rigidbody2D dragged = Body(Obj("Dragged Weapon", originOffset), 0f);
            // Zero anchors on both sides hold the dragged body's origin on the root's origin.
            Pin(dragged, prefab.GetComponent<Rigidbody2D>(), Vector2.zero, Vector2.zero);
            return dragged;
        }

        // The held blades lie along the offset's x axis: +x when the figure is to the left (the offset turns
        // -135 degrees), -x when it is to the right (+135), so both point down toward the figure.
        AxeController Axe()
        {
            AxeController axe = Weapon<AxeController>(out GameObject prefab);
            axe.draggedWeapon = Dragged(prefab, out axe.originOffset);
            axe.bladeEndWeight = axe.draggedWeapon;
            axe.rootSpriteParent = Obj("Sprites", axe.draggedWeapon.transform);
            // The flipped transform is the sprites parent, so every sprite under it flips
            // together.
            axe.spriteToFlip = axe.rootSpriteParent.transform;
            axe.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Axe", axe.spriteToFlip));
            axe.holdUprightForceLeftFacing = new Vector2(0.5f, 0f);
            axe.holdUprightForceRightFacing = new Vector2(-0.5f, 0f);
            // A squared threshold of 16 means a speed of 4 world units per second.
            axe.slashVelocityThresholdSquared = 16f;
            // The damage points lie 0.3 either side of the dragged body along its x axis, one per
            // facing.
            axe.bladeDamagePointLeftFacing = Obj("Blade Left Facing", axe.draggedWeapon.transform, 0.3f, 0f).transform;
            axe.bladeDamagePointRightFacing = Obj("Blade Right Facing", axe.draggedWeapon.transform, -0.3f, 0f).transform;
            axe.slashCooldown = 0.1f;
            axe.bloodRewardOnSlash = 10;
            axe.forceAppliedOnSlash = 0.5f;
            axe.damageOnSlash = 10f;
            axe.sfxSlash = Sfx("Axe Slash");
            axe.sfxThrow = Sfx("Axe Throw");
            // Throws start from the left-facing blade point whichever way the axe faces.
            axe.throwOrigin = axe.bladeDamagePointLeftFacing;
            axe.throwSpeed = 6f;
            axe.throwSpin = 360f;

            // The thrown template is its own object under the prefabs root, separate from the held
            // axe.
            GameObject thrown = Obj("Thrown Axe", prefabs.transform);
            Body(thrown, 0f);
            AxeThrownInstance instance = Add<AxeThrownInstance>(thrown);
            instance.bloodiedSpriteManager = Bloodied(ThrownBloodPerLevel, SpriteObj("Thrown Axe Sprite", thrown.transform));
            // The edge runs 0.3 units across, from x -0.15 to 0.15 at height 0.2.
            instance.bladeEdgeStart = Obj("Edge Start", thrown.transform, -0.15f, 0.2f).transform;
            instance.bladeEdgeEnd = Obj("Edge End", thrown.transform, 0.15f, 0.2f).transform;
            instance.bloodRewardOnThrownHit = 15;
            instance.damageOnThrownHit = 15f;
            instance.strikeImpactForceMultiplier = 0.1f;
            instance.sfxStrikeImpact = Sfx("Axe Strike");
            instance.disableTimeout = 2f;
            axe.thrownAxeInstancePrefab = thrown;
            return axe;
        }

        MacheteController Machete()
        {
            MacheteController machete = Weapon<MacheteController>(out GameObject prefab);
            machete.draggedWeapon = Dragged(prefab, out machete.originOffset);
            machete.bladeEndWeight = machete.draggedWeapon;
            machete.rootSpriteParent = Obj("Sprites", machete.draggedWeapon.transform);
            machete.spriteToFlip = machete.rootSpriteParent.transform;
            machete.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Machete", machete.spriteToFlip));
            machete.holdUprightForceLeftFacing = new Vector2(0.5f, 0f);
            machete.holdUprightForceRightFacing = new Vector2(-0.5f, 0f);
            machete.slashVelocityThresholdSquared = 16f;
            machete.bladeDamagePointLeftFacing = Obj("Blade Left Facing", machete.draggedWeapon.transform, 0.3f, 0f).transform;
            machete.bladeDamagePointRightFacing = Obj("Blade Right Facing", machete.draggedWeapon.transform, -0.3f, 0f).transform;
            machete.slashCooldown = 0.1f;
            // A slash pays 8 blood and 8 damage against the axe's 10 and 10; the rest of the swing
            // matches the axe.
            machete.bloodRewardOnSlash = 8;
            machete.forceAppliedOnSlash = 0.5f;
            machete.damageOnSlash = 8f;
            machete.sfxSlash = Sfx("Machete Slash");
            machete.sfxThrow = Sfx("Machete Throw");
            machete.throwOrigin = machete.bladeDamagePointLeftFacing;
            machete.throwSpeed = 6f;
            machete.throwSpin = 360f;

            GameObject thrown = Obj("Thrown Machete", prefabs.transform);
            Body(thrown, 0f);
            MacheteThrownInstance instance = Add<MacheteThrownInstance>(thrown);
            instance.bloodiedSpriteManager = Bloodied(ThrownBloodPerLevel, SpriteObj("Thrown Machete Sprite", thrown.transform));
            // A thrown machete sticks at one point 0.1 above its centre, where the thrown axe has
            // an edge.
            instance.bladeStickPoint = Obj("Stick Point", thrown.transform, 0f, 0.1f).transform;
            instance.bloodRewardOnThrownHit = 12;
            instance.damageOnThrownHit = 12f;
            instance.strikeImpactForceMultiplier = 0.1f;
            instance.sfxStrikeImpact = Sfx("Machete Strike");
            instance.disableTimeout = 2f;
            machete.thrownMacheteInstancePrefab = thrown;
            return machete;
        }

        Chainsaw Chainsaw()
        {
            Chainsaw saw = Weapon<Chainsaw>(out GameObject prefab);
            saw.draggedWeapon = Dragged(prefab, out saw.originOffset);
            saw.centreOfWeight = saw.draggedWeapon;
            saw.chainsawSprite = SpriteObj("Chainsaw", saw.draggedWeapon.transform);
            saw.bloodiedSpriteManager = Bloodied(BloodPerLevel, saw.chainsawSprite);
            // Three running frames, cycled at an animationSpeed of 10.
            saw.animateSprites = Arts("Chainsaw Running", 3);
            saw.animationSpeed = 10f;
            saw.holdUprightForceLeftFacing = new Vector2(0.5f, 0f);
            saw.holdUprightForceRightFacing = new Vector2(-0.5f, 0f);
            saw.vibrationIntensity = 0.2f;
            Transform blade = saw.draggedWeapon.transform;
            // Each contact runs from a base 0.1 out to a tip 0.6 out, 0.5 units long, on the side
            // of its facing.
            saw.impactPointLeftFacingBase = Obj("Left Facing Base", blade, 0.1f, 0f).transform;
            saw.impactPointLeftFacingTip = Obj("Left Facing Tip", blade, 0.6f, 0f).transform;
            saw.impactPointRightFacingBase = Obj("Right Facing Base", blade, -0.1f, 0f).transform;
            saw.impactPointRightFacingTip = Obj("Right Facing Tip", blade, -0.6f, 0f).transform;
            saw.tickCooldown = 0.1f;
            saw.bloodPerSecond = 30f;
            saw.damagePerSecond = 20f;
            saw.forceAppliedToTalPerTick = 0.05f;
            saw.forceAppliedToSawPerTick = 0.05f;
            // The start sound plays once; the running and chewing loops repeat, each on its own
            // child of the prefab.
            saw.sfxOnActivate = Source(Obj("Start Sound", prefab.transform), "Chainsaw Start", 0.4f, false);
            saw.chainsawRunningLoop = Source(Obj("Running Loop", prefab.transform), "Chainsaw Running", 1f, true);
            saw.chainsawRunningFadeOutTime = 0.5f;
            saw.chainsawChewingFleshLoop = Source(Obj("Chewing Loop", prefab.transform), "Chainsaw Chewing", 1f, true);
            // The blood fountain is its own looping template under the prefabs root.
            saw.bloodFountainPrefab = Particles("Blood Fountain", prefabs.transform, 1f, true).gameObject;
            return saw;
        }

        CricketBat Bat()
        {
            CricketBat bat = Weapon<CricketBat>(out GameObject prefab);
            bat.draggedWeapon = Dragged(prefab, out bat.originOffset);
            bat.batEndWeight = bat.draggedWeapon;
            bat.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Cricket Bat", bat.draggedWeapon.transform));
            bat.holdUprightForceLeftFacing = new Vector2(0.5f, 0f);
            bat.holdUprightForceRightFacing = new Vector2(-0.5f, 0f);
            // As with the blades, 16 means a bash speed of 4 units per second; the 0.5 second
            // cooldown is five times the blades' 0.1.
            bat.bashVelocityThresholdSquared = 16f;
            Transform batBody = bat.draggedWeapon.transform;
            // Bat contacts run from 0.1 to 0.5 along the dragged body, 0.1 shorter than the saw's.
            bat.impactPointLeftFacingBase = Obj("Left Facing Base", batBody, 0.1f, 0f).transform;
            bat.impactPointLeftFacingTip = Obj("Left Facing Tip", batBody, 0.5f, 0f).transform;
            bat.impactPointRightFacingBase = Obj("Right Facing Base", batBody, -0.1f, 0f).transform;
            bat.impactPointRightFacingTip = Obj("Right Facing Tip", batBody, -0.5f, 0f).transform;
            bat.bashCooldown = 0.5f;
            bat.bloodRewardOnBash = 6;
            bat.forceAppliedOnBash = 0.5f;
            bat.damangeOnBash = 6f;
            bat.sfxBash = Sfx("Bat Bash");
            return bat;
        }

        DeathSphere Sphere()
        {
            DeathSphere sphere = Weapon<DeathSphere>(out GameObject prefab);
            sphere.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Death Sphere", prefab.transform));
            // The sphere has no dragged body: its drill tip at 0.25 and blade tip at 0.3 sit above
            // the centre of the root itself.
            sphere.drillTip = Obj("Drill Tip", prefab.transform, 0f, 0.25f).transform;
            sphere.bladeTip = Obj("Blade Tip", prefab.transform, 0f, 0.3f).transform;
            sphere.bloodOnBladeStab = 5;
            sphere.damageOnBladeStab = 5f;
            sphere.speedNeededToStab = 3f;
            sphere.forceAppliedOnBladeStab = 0.2f;
            sphere.sfxOnBladeStab = Sfx("Sphere Stab");
            sphere.flySpeed = 4f;
            sphere.forceAppliedOnImpact = 0.2f;
            sphere.sfxOnActivate = Sfx("Sphere Activate");
            sphere.sfxOnThrow = Sfx("Sphere Throw");
            // The impact sound lasts 5 seconds, the same span the drill curves hold at 1.
            sphere.sfxOnImpact = Source(Obj("Impact Sound", prefab.transform), "Sphere Drill", 5f, false);
            sphere.bloodSpray = Particles("Blood Spray", prefab.transform, 1f, true);
            // Holds 1 from time 0 to 5, then drops to 0 by 5.1; the blood curve below has the same
            // shape.
            sphere.drillVibrationCurve = Curve(0f, 1f, 5f, 1f, 5.1f, 0f);
            sphere.drillVibrationIntensity = 0.01f;
            sphere.drillMoveCurve = Curve(0f, 1f, 1f, 0f);
            sphere.drillMoveSpeed = 0.002f;
            sphere.bloodOnImpact = 10;
            sphere.giveBloodCurve = Curve(0f, 1f, 5f, 1f, 5.1f, 0f);
            sphere.bloodPerSecondWhileDrilling = 20f;
            sphere.bloodRewardTickCooldown = 0.25f;
            // A release from the far corners is still flying when this runs out: a miss.
            sphere.deactivateTimeout = 0.5f;
            return sphere;
        }

        HookAndChain Chain()
        {
            HookAndChain chain = Weapon<HookAndChain>(out GameObject prefab);
            // The chain's root is the prefab's own body, and the hook is pinned straight to it
            // with no origin offset.
            chain.chainRoot = prefab.GetComponent<Rigidbody2D>();
            chain.draggedWeapon = Body(Obj("Hook", prefab.transform), 0f);
            Pin(chain.draggedWeapon, chain.chainRoot, Vector2.zero, Vector2.zero);
            chain.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Hook And Chain", chain.draggedWeapon.transform));
            chain.hookTip = Obj("Hook Tip", chain.draggedWeapon.transform).transform;
            // Hooks makes the three effects and hands them back through out parameters into the
            // weapon's own fields.
            Hooks(chain, out chain.hookBloodEffect, out chain.bleedingDripEffect_Time, out chain.bleedingDripEffect_Distance);
            chain.sfxHook = Sfx("Hook");
            chain.sfxUnhook = Sfx("Unhook");
            chain.bloodOnHook = 10;
            chain.bloodPerMeterOnDrag = 20f;
            chain.distanceToTickBloodAndDamageThreshold = 0.5f;
            chain.bloodOnUnhook = 10;
            chain.damageOnHook = 5f;
            chain.damagePerMeterOnDrag = 4f;
            chain.damageOnUnhook = 5f;
            return chain;
        }

        HookHand Hand()
        {
            HookHand hand = Weapon<HookHand>(out GameObject prefab);
            // Like the chain, the hand is pinned to the root body directly.
            hand.draggedWeapon = Body(Obj("Hand", prefab.transform), 0f);
            Pin(hand.draggedWeapon, prefab.GetComponent<Rigidbody2D>(), Vector2.zero, Vector2.zero);
            hand.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Hook Hand", hand.draggedWeapon.transform));
            hand.hookTip = Obj("Hook Tip", hand.draggedWeapon.transform).transform;
            Hooks(hand, out hand.hookEffect, out hand.bleedingDripEffect_Time, out hand.bleedingDripEffect_Distance);
            // Only the hook hand has an unhook effect, half a second long and not looping.
            hand.unhookEffect = Particles("Unhook Effect", prefab.transform, 0.5f, false);
            hand.sfxHook = Sfx("Hand Hook");
            hand.sfxUnhook = Sfx("Hand Unhook");
            hand.bloodOnHook = 10;
            hand.bloodPerMeterOnDrag = 20f;
            hand.distanceToTickBloodAndDamageThreshold = 0.5f;
            hand.bloodOnUnhook = 10;
            hand.damageOnHook = 5f;
            hand.damagePerMeterOnDrag = 4f;
            hand.damageOnUnhook = 5f;
            return hand;
        }

        /// <summary>
        /// Each effect is a child of the weapon's root: a half-second burst for the hook and two
        /// looping drips.
        /// </summary>
        static void Hooks(WeaponBehaviour weapon, out ParticleSystem hook, out ParticleSystem dripTime, out ParticleSystem dripDistance)
        {
            hook = Particles("Hook Blood", weapon.transform, 0.5f, false);
            dripTime = Particles("Drip Time", weapon.transform, 1f, true);
            dripDistance = Particles("Drip Distance", weapon.transform, 1f, true);
        }

        LawnMower Mower()
        {
            LawnMower mower = Weapon<LawnMower>(out GameObject prefab);
            // The mower's collider is on its root, 0.6 wide and 0.3 high.
            Box(prefab, 0.6f, 0.3f);
            mower.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Lawn Mower", prefab.transform));
            mower.vibrationIntensity = 0.2f;
            // The blade edge lies on the side that UpdateRotation turns toward the figure.
            mower.impactPointLeft = Obj("Blade Left", prefab.transform, -0.3f, -0.2f).transform;
            mower.impactPointRight = Obj("Blade Right", prefab.transform, 0.3f, -0.2f).transform;
            mower.tickCooldown = 0.1f;
            mower.bloodPerSecond = 30f;
            mower.damagePerSecond = 15f;
            mower.forceAppliedToTalPerTick = 0.05f;
            mower.forceAppliedToSawPerTick = 0.05f;
            mower.sfxOnActivate = Sfx("Mower Start", 0.4f);
            // The running and chewing loops sit on their own children; the start is a one-shot
            // effect clip.
            mower.mowerRunningLoop = Source(Obj("Running Loop", prefab.transform), "Mower Running", 1f, true);
            mower.mowerRunningFadeOutTime = 0.5f;
            mower.mowerChewingFleshLoop = Source(Obj("Chewing Loop", prefab.transform), "Mower Chewing", 1f, true);
            mower.bloodFountain = Particles("Blood Fountain", prefab.transform, 1f, true);
            mower.releaseDeactivateTimeout = 3f;
            // The left wheel gets isRight false and the right true; their x of -0.25 and 0.25 sets
            // both their place and their pin.
            mower.wheelLeft = Wheel(mower, "Wheel Left", -0.25f, false);
            mower.wheelRight = Wheel(mower, "Wheel Right", 0.25f, true);
            return mower;
        }

        GameObject Wheel(LawnMower mower, string name, float x, bool isRight)
        {
            GameObject go = Obj(name, mower.transform, x, 0.2f);
            SpriteObj(name + " Sprite", go.transform);
            // Wheel bodies keep gravity scale 1, unlike the weapon roots.
            Rigidbody2D body = Body(go);
            // The connected anchor is the wheel's own spot in the mower's local space, so the pin
            // holds it where it was placed: (-0.25, 0.2) for the left wheel.
            Pin(body, mower.GetComponent<Rigidbody2D>(), Vector2.zero, new Vector2(x, 0.2f));
            LawnMowerWheel wheel = Add<LawnMowerWheel>(go);
            wheel.mower = mower;
            // Besides the pin, each wheel has a WheelJoint2D to the same mower body.
            wheel.wheel = Add<WheelJoint2D>(go);
            wheel.wheel.connectedBody = mower.GetComponent<Rigidbody2D>();
            // The two drive speeds have opposite signs: -300 for right, 300 for left.
            wheel.driveRightSpeed = -300f;
            wheel.driveLeftSpeed = 300f;
            wheel.isRightWheel = isRight;
            return go;
        }

        TromboneKnife Knife()
        {
            TromboneKnife knife = Weapon<TromboneKnife>(out GameObject prefab);
            knife.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Trombone Knife", prefab.transform));
            // The tip hangs 0.3 above the slide, so it moves with it.
            knife.slide = Obj("Slide", prefab.transform).transform;
            knife.knifeTip = Obj("Knife Tip", knife.slide, 0f, 0.3f).transform;
            knife.tapOffset = 0.3f;
            knife.maxSlideY = 0.8f;
            knife.slideAmountSubtractor = 0.2f;
            knife.fingerToSlideDistanceMultiplier = 2f;
            knife.knifeTipSpeedNeededToStab = 2f;
            knife.bloodRewardOnStab = 8;
            knife.forceAppliedOnStab = 0.3f;
            knife.damageOnStab = 8f;
            knife.sfxStab = Sfx("Knife Stab");
            knife.sfxHorn = Sfx("Horn");
            // Player.Show prints the two higher pitches as pitch 1.25 and pitch 1.5 while they
            // play.
            knife.hornPitchSequence = new[] { 1f, 1.25f, 1.5f };
            return knife;
        }

        TromboneKnifeAutomatic AutoKnife()
        {
            TromboneKnifeAutomatic knife = Weapon<TromboneKnifeAutomatic>(out GameObject prefab);
            knife.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Auto Trombone Knife", prefab.transform));
            knife.slide = Obj("Slide", prefab.transform).transform;
            // The automatic knife is shorter: its tip 0.2 up the slide and a slide of at most 0.6.
            knife.knifeTip = Obj("Knife Tip", knife.slide, 0f, 0.2f).transform;
            knife.tapOffset = 0.3f;
            knife.maxSlideY = 0.6f;
            knife.cycleDuration = 0.5f;
            // One stroke per run of the cycle (two cycleDurations), fully out when its horn plays at 0.8.
            knife.cycleSlideCurve = Curve(0f, 0f, 0.8f, 1f, 1.6f, 0f, 2f, 0f);
            knife.stabCooldown = 0.3f;
            knife.bloodRewardOnStab = 6;
            knife.forceAppliedOnStab = 0.3f;
            knife.damageOnStab = 6f;
            knife.sfxStab = Sfx("Auto Knife Stab");
            knife.sfxHorn = Sfx("Auto Horn");
            knife.hornPitchSequence = new[] { 1f, 1.25f, 1.5f };
            return knife;
        }

        WoodenStake Stake()
        {
            WoodenStake stake = Weapon<WoodenStake>(out GameObject prefab);
            // The held weapon is the bundle; stakes fly as separate copies.
            stake.bloodiedSpriteManager = Bloodied(BloodPerLevel, SpriteObj("Stake Bundle", prefab.transform));
            stake.inputToCharacterOffset = 0.3f;
            stake.launchSpeedTap = 6f;
            stake.sfxStakeLaunch = Sfx("Stake Launch");

            // Pooled copies start inactive; a tap takes one out.
            GameObject thrown = Obj("Stake", prefabs.transform);
            // Deactivating the template itself, not only its parent, carries activeSelf false into
            // every copy, so a copy stays inactive even once placed under an active parent.
            thrown.SetActive(false);
            Body(thrown, 0f);
            WoodenStakeInstance instance = Add<WoodenStakeInstance>(thrown);
            instance.bloodiedSpriteManager = Bloodied(ThrownBloodPerLevel, SpriteObj("Stake Sprite", thrown.transform));
            // The tip lies 0.25 above the stake's centre.
            instance.stakeTip = Obj("Stake Tip", thrown.transform, 0f, 0.25f).transform;
            instance.bloodRewardOnThrownHit = 12;
            // A stake pays on a thrown hit, 12, and on a poke, 3, with a stronger push for the
            // poke, 0.2 against 0.1.
            instance.bloodRewardOnPoke = 3;
            instance.damageOnThrownHit = 12f;
            instance.damageOnPoke = 3f;
            instance.strikeImpactForceMultiplier = 0.1f;
            instance.pokeImpactForceMultiplier = 0.2f;
            instance.sfxStakeImpact = Sfx("Stake Impact");
            instance.disableTimeout = 2f;
            // The held stake keeps the inactive template and makes its copies from it.
            stake.stakeInstancePrefab = thrown;
            return stake;
        }
    }
}
