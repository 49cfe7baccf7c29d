/*
 * Drives each weapon through scripted press, move, release, tap and wait steps and checks the
 * exact Blood and Health counters, named effects, clips left on SFXPlayer's audio sources, and
 * which thrown or pooled copies are active or stuck in a body part. Equipped, Sfx, InPart, Active
 * and Sweep are read-only probes or input generators over the shared game object, so each test
 * sees state left by its own earlier steps. Many expectations are exact damage numbers, so
 * changing a weapon's tuning means updating the matching assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeTix.Weapons;

namespace ZalbeTix.Tests
{
    public class WeaponTests : GameTest
    {
        /// <summary>
        /// A direct cast, so equipping the wrong weapon throws InvalidCastException here rather
        /// than failing later on a member access.
        /// </summary>
        T Equipped<T>() where T : WeaponBehaviour
        {
            return (T)game.weaponManager.GetEquipped();
        }

        /// <summary>A sound that one of SFXPlayer's ten pooled sources played (a source keeps its last clip and pitch).</summary>
        bool Sfx(string clip, float pitch = 0f)
        {
            // Pitch 0 acts as a wildcard, and any other pitch must match exactly, so the 1.25f
            // used by the trombone tests must equal the value the player sets. Because sources
            // keep their last clip, a match means the sound played recently, not that it is
            // playing now.
            return game.sfxPlayer.GetComponents<AudioSource>().Any(s => s.clip && s.clip.name == clip && (pitch == 0f || s.pitch == pitch));
        }

        static bool InPart(Component thrown)
        {
            // True only when the direct parent carries a BodyPart, i.e. the object was reparented
            // onto a part; a BodyPart further up the hierarchy does not count.
            return thrown.transform.parent && thrown.transform.parent.GetComponent<BodyPart>();
        }

        static T[] Active<T>() where T : Component
        {
            // FindObjectsOfType skips inactive objects, so pooled copies that are switched off
            // never show up, which is what lets Single() find the one thrown copy.
            return Object.FindObjectsOfType<T>();
        }

        /// <summary>The finger moves along y = 250 in steps of the given pixels, one frame each.</summary>
        void Sweep(int fromX, int toX, int step)
        {
            // The distance between fromX and toX must be a multiple of step for x to land on toX
            // and stop the loop; for 150 to 500 by 50 it visits 150, 200 … 450.
            for (int x = fromX; x != toX; x += fromX < toX ? step : -step)
            {
                Do("move " + x + " 250");
            }
            // The loop stops before toX, so this last step is what reaches it; 500 to 150 by 5 is
            // 71 moves in all.
            Do("move " + toX + " 250");
        }

        [Fact]
        public void AxeSlashesAFastPassAndThrowsACopyThatSticks()
        {
            Equip("Axe");
            // A 350-pixel move in one frame is a fast pass, and the slash alone costs 10 blood and
            // 10 health.
            Do("down 500 250", "move 150 250", "wait 0.3");
            Assert.Equal(10, Blood);
            Assert.Equal(90f, Health);
            Assert.True(Effect("Large Splat") && Sfx("Axe Slash"));

            // Release throws a copy; totals of 25 and 75 mean the stuck throw added 15 blood and
            // 15 damage and raised the copy to bloodied level 1.
            Do("up", "wait 0.5");
            Assert.Equal(25, Blood);
            Assert.Equal(75f, Health);
            AxeThrownInstance thrown = Active<AxeThrownInstance>().Single();
            Assert.True(InPart(thrown) && Sfx("Axe Strike"));
            Assert.Equal(1, thrown.bloodiedSpriteManager.GetCurrentIndex());
            Assert.False(Equipped<AxeController>().IsActive());

            // Reset must deactivate every thrown copy, or the Single() after the next throw would
            // see two.
            Do("press Reset_Scene_Button", "wait 0.1");
            Assert.Empty(Active<AxeThrownInstance>());

            // A hold and release with no move still throws, and the copy still sticks and does
            // damage.
            Do("down 100 250", "wait 0.2", "up", "wait 0.6");
            Assert.True(InPart(Active<AxeThrownInstance>().Single()));
            Assert.True(Blood > 25 && Health < 100f);
        }

        [Fact]
        public void MacheteSlashesAndItsThrownCopySticksAndTurnsBloodier()
        {
            Equip("Machete");
            Do("down 500 250", "move 150 250", "wait 0.3");
            Assert.Equal(8, Blood);
            Assert.True(Effect("Small Splat") && Sfx("Machete Slash"));

            // Throw totals of 20 blood and 80 health follow the slash's 8 blood.
            Do("up", "wait 0.5");
            Assert.Equal(20, Blood);
            Assert.Equal(80f, Health);
            MacheteThrownInstance thrown = Active<MacheteThrownInstance>().Single();
            Assert.True(InPart(thrown) && Sfx("Machete Strike"));
            Assert.Equal(1, thrown.bloodiedSpriteManager.GetCurrentIndex());
        }

        [Fact]
        public void ChainsawStartsRunsChewsAPartAndFadesOut()
        {
            Equip("Chainsaw");
            // The start clip plays on press, and half a second later the running loop has taken
            // over.
            Do("down 500 250");
            Assert.True(Playing("Chainsaw Start"));
            Do("wait 0.5");
            Assert.True(Playing("Chainsaw Running"));

            // Moving onto the figure chews; the range allows for frame timing over the half
            // second.
            Do("move 400 250", "wait 0.5");
            Assert.InRange(Blood, 9, 18);
            Assert.True(Health < 100f);
            Assert.True(Playing("Chainsaw Chewing") && Effect("Blood Fountain"));

            // Moving off the figure stops chewing and the fountain, and blood then stays fixed for
            // the next 0.3 seconds.
            Do("move 550 250", "wait 0.3");
            int blood = Blood;
            Assert.False(Playing("Chainsaw Chewing") || Effect("Blood Fountain"));
            Do("wait 0.3");
            Assert.Equal(blood, Blood);

            // After release the running loop fades: partway at 0.25 seconds, stopped by 0.75.
            Do("up", "wait 0.25");
            Chainsaw saw = Equipped<Chainsaw>();
            Assert.InRange(saw.chainsawRunningLoop.volume, 0.1f, 0.9f);
            Do("wait 0.5");
            Assert.False(saw.chainsawRunningLoop.isPlaying);

            // Pressing again, even straight after a release, must restart the saw and chew again.
            Do("down 400 250", "wait 0.5", "up", "down 400 250", "wait 0.3");
            Assert.True(Playing("Chainsaw Chewing") && Effect("Blood Fountain"));
        }

        [Fact]
        public void CricketBatBashesAFastPassOnce()
        {
            Equip("Cricket Bat");
            // The 0.3-second pause before the pass is part of the script; the single fast pass
            // then costs 6 blood and 6 health.
            Do("down 500 250", "wait 0.3", "move 150 250", "wait 0.1");
            Assert.Equal(6, Blood);
            Assert.Equal(94f, Health);
            Assert.True(Effect("Tiny Splat") && Sfx("Bat Bash"));
        }

        [Fact]
        public void DeathSphereStabsFliesSticksDrillsAndKills()
        {
            Equip("Death Sphere");
            Do("down 500 250", "wait 0.3", "move 320 250", "wait 0.3");
            Assert.Equal(5, Blood);
            Assert.Equal(95f, Health);
            Assert.True(Sfx("Sphere Stab") && Effect("Small Splat"));

            // Returning to 500 and releasing launches the sphere, which sticks in a part and
            // drills.
            Do("move 500 250", "wait 0.3", "up", "wait 0.5");
            DeathSphere sphere = Equipped<DeathSphere>();
            Assert.True(InPart(sphere) && Playing("Sphere Drill") && Effect("Blood Spray"));
            int blood = Blood;
            Assert.True(blood >= 15);
            // Drilling pays at least 15 blood per second.
            Do("wait 1");
            Assert.True(Blood >= blood + 15);
            // The figure is alive 4.8 seconds after release and dead by 5.3.
            Do("wait 3.3");
            Assert.False(game.character.IsDead());
            Do("wait 0.5");
            Assert.True(game.character.IsDead());
        }

        [Fact]
        public void HookAndChainHooksPaysPerDistanceAndUnhooks()
        {
            Equip("Hook And Chain");
            // The point (330, 210) hooks the figure; the joint found on armRight is the one tied
            // to the dragged weapon.
            Do("down 500 250", "wait 0.3", "move 330 210", "wait 0.3");
            HookAndChain chain = Equipped<HookAndChain>();
            DistanceJoint2D joint = game.character.armRight.GetComponents<DistanceJoint2D>().Single(j => j.connectedBody == chain.draggedWeapon);
            Assert.Equal(10, Blood);
            Assert.Equal(95f, Health);
            Assert.True(game.character.IsGrabbed() && Sfx("Hook") && Effect("Hook Blood"));

            // Dragging the hooked figure adds 20 blood and 4 damage and raises the chain to
            // bloodied level 1.
            Do("move 450 400", "wait 0.5");
            Assert.Equal(30, Blood);
            Assert.Equal(91f, Health);
            Assert.Equal(1, chain.bloodiedSpriteManager.GetCurrentIndex());

            // Unity's overloaded == reports a destroyed component as null, which is why this is
            // not Assert.Null. Unhooking adds 10 more blood.
            Do("up", "wait 0.1");
            Assert.True(joint == null);
            Assert.False(game.character.IsGrabbed());
            Assert.Equal(40, Blood);
            Assert.True(Sfx("Unhook"));
        }

        [Fact]
        public void HookHandHooksPaysPerDistanceAndUnhooks()
        {
            Equip("Hook Hand");
            Do("down 500 250", "wait 0.3", "move 330 210", "wait 0.3");
            HookHand hand = Equipped<HookHand>();
            DistanceJoint2D joint = game.character.armRight.GetComponents<DistanceJoint2D>().Single(j => j.connectedBody == hand.draggedWeapon);
            Assert.Equal(10, Blood);
            Assert.Equal(95f, Health);
            Assert.True(game.character.IsGrabbed() && Sfx("Hand Hook") && Effect("Hook Blood"));

            Do("move 450 400", "wait 0.5");
            Assert.Equal(30, Blood);

            Do("up", "wait 0.1");
            Assert.True(joint == null);
            Assert.False(game.character.IsGrabbed());
            Assert.Equal(40, Blood);
            Assert.True(Sfx("Hand Unhook") && Effect("Unhook Effect"));
        }

        [Fact]
        public void HooksAnchorAtTheTipOnARotatedPart()
        {
            Equip("Hook And Chain");
            Do("down 500 250", "wait 0.1");
            Collider2D arm = game.character.armRight;
            // The arm is turned 60 degrees before the grab, so an anchor worked out without the
            // part's rotation would map back away from the tip.
            arm.transform.rotation = Quaternion.AngleAxis(60f, Vector3.forward);
            HookAndChain chain = Equipped<HookAndChain>();
            chain.OnTipGrabbedBodyPart(arm);
            DistanceJoint2D joint = arm.GetComponents<DistanceJoint2D>().Single(j => j.connectedBody == chain.draggedWeapon);
            // The anchor is in the arm's local space; mapped back to world it must match the hook
            // tip to three decimal places.
            Assert.Equal(chain.hookTip.position.x, arm.transform.TransformPoint(joint.anchor).x, 3);
            Assert.Equal(chain.hookTip.position.y, arm.transform.TransformPoint(joint.anchor).y, 3);

            // Releasing first frees the chain before the hand is equipped and checked the same
            // way.
            Do("up", "wait 0.1");
            EquipAgain("Hook Hand");
            Do("down 500 250", "wait 0.1");
            arm.transform.rotation = Quaternion.AngleAxis(60f, Vector3.forward);
            HookHand hand = Equipped<HookHand>();
            hand.OnTipGrabbedBodyPart(arm);
            joint = arm.GetComponents<DistanceJoint2D>().Single(j => j.connectedBody == hand.draggedWeapon);
            Assert.Equal(hand.hookTip.position.x, arm.transform.TransformPoint(joint.anchor).x, 3);
            Assert.Equal(hand.hookTip.position.y, arm.transform.TransformPoint(joint.anchor).y, 3);
        }

        [Fact]
        public void LawnMowerChewsWhileHeldThenDropsAndDrivesTowardTheFigure()
        {
            Equip("Lawn Mower");
            Do("down 500 250", "move 400 250", "wait 0.5");
            Assert.True(Blood >= 6);
            Assert.True(Health < 100f);
            Assert.True(Playing("Mower Chewing") && Effect("Blood Fountain"));

            LawnMower mower = Equipped<LawnMower>();
            // On release the mower takes its released gravity scale and both wheel motors switch
            // to driveLeftSpeed.
            Do("up", "wait 0.1");
            Assert.Equal(mower.releasedGravityScale, mower.rigidbody2D.gravityScale);
            LawnMowerWheel left = mower.wheelLeft.GetComponent<LawnMowerWheel>(), right = mower.wheelRight.GetComponent<LawnMowerWheel>();
            Assert.Equal(left.driveLeftSpeed, left.wheel.motor.motorSpeed);
            Assert.Equal(right.driveLeftSpeed, right.wheel.motor.motorSpeed);
            // With both wheels driving left, the right wheel takes the rear gravity and the left
            // wheel the fore gravity.
            Assert.Equal(right.rearWheelGravity, right.rigidbody2D.gravityScale);
            Assert.Equal(left.foreWheelGravity, left.rigidbody2D.gravityScale);
        }

        [Fact]
        public void TromboneKnifeSlidesOutHonksInSequenceAndStabsOnce()
        {
            Equip("Trombone Knife");
            TromboneKnife knife = Equipped<TromboneKnife>();
            // Pulling 100 pixels to the right in one frame extends the slide fully and honks at
            // pitch 1.
            Do("down 420 250", "move 520 250", "wait 0.05");
            Assert.Equal(knife.maxSlideY, knife.slide.localPosition.y);
            Assert.True(Sfx("Horn", 1f));
            // Pushing back and pulling out again honks the next note, at pitch 1.25.
            Do("wait 0.4", "move 420 250", "wait 0.1", "move 520 250", "wait 0.05");
            Assert.True(Sfx("Horn", 1.25f));

            // Moving down and left onto the figure stabs for 8 blood and 8 damage.
            Do("wait 0.4", "move 420 250", "wait 0.1", "move 380 230", "wait 0.3");
            Assert.Equal(8, Blood);
            Assert.Equal(92f, Health);
            Assert.True(Sfx("Knife Stab") && Effect("Small Splat"));
            // A further move onto the figure adds nothing, so one push yields one stab.
            Do("move 340 220", "wait 0.3");
            Assert.Equal(8, Blood);
        }

        [Fact]
        public void AutomaticTromboneKnifeCyclesHonksAndStabs()
        {
            Equip("Auto Trombone Knife");
            // Holding alone cycles the knife: within 0.45 seconds it has honked at pitch 1 and
            // stabbed for 6.
            Do("down 500 250", "wait 0.45");
            Assert.True(Sfx("Auto Horn", 1f) && Sfx("Auto Knife Stab"));
            Assert.Equal(6, Blood);
            Assert.Equal(94f, Health);
            // A second later it has honked at 1.25 and reached 18 blood, three times the first 6.
            Do("wait 1");
            Assert.True(Sfx("Auto Horn", 1.25f));
            Assert.Equal(18, Blood);
        }

        [Fact]
        public void WoodenStakePokesThenLaunchesAndSticks()
        {
            Equip("Wooden Stake");
            // Pressing makes one stake instance active before any move.
            Do("down 500 250");
            WoodenStakeInstance stake = Active<WoodenStakeInstance>().Single();
            // The poke on the figure costs 3 blood; the launch on release brings totals to 15 and
            // 85.
            Do("move 420 230", "wait 0.3");
            Assert.Equal(3, Blood);
            Assert.True(Sfx("Stake Impact"));

            Do("up", "wait 0.5");
            Assert.Equal(15, Blood);
            Assert.Equal(85f, Health);
            Assert.True(InPart(stake) && Sfx("Stake Launch"));
            Assert.Equal(1, stake.bloodiedSpriteManager.GetCurrentIndex());
        }

        [Fact]
        public void AxeSlashesOncePerPassAndNotOnASlowMove()
        {
            Equip("Axe");
            Do("down 500 250");
            // Moving 5 pixels per frame is too slow to count as a pass, so nothing is slashed.
            Sweep(500, 150, 5);
            Do("wait 0.3");
            Assert.Equal(0, Blood);

            // The one-frame jump back to 500 slashes; the jump to 150 that follows adds nothing,
            // and the next jump back adds 10 more.
            Do("move 500 250", "wait 0.3");
            Assert.Equal(10, Blood);
            Do("move 150 250", "wait 0.3");
            Assert.Equal(10, Blood);
            Do("move 500 250", "wait 0.3");
            Assert.Equal(20, Blood);
        }

        [Fact]
        public void BatBashesOncePerBashCooldown()
        {
            Equip("Cricket Bat");
            Do("down 500 250");
            Sweep(500, 150, 5);
            Assert.Equal(0, Blood);

            // 50-pixel steps are fast enough to bash once for 6.
            Sweep(150, 500, 50);
            Assert.Equal(6, Blood);
            // A fast sweep 0.1 seconds after a bash lands inside the cooldown and adds nothing;
            // after 0.5 seconds more it bashes again.
            Do("wait 0.1");
            Sweep(500, 150, 50);
            Assert.Equal(6, Blood);
            Do("wait 0.5");
            Sweep(150, 500, 50);
            Assert.Equal(12, Blood);

            // A slow approach followed by one fast jump still bashes.
            Do("wait 0.6");
            Sweep(500, 420, 5);
            Do("move 150 250", "wait 0.3");
            Assert.Equal(18, Blood);
        }

        [Fact]
        public void TapOnTheFigureTakesNoStake()
        {
            Equip("Wooden Stake");
            Do("tap " + At(game.character.body.transform.position), "wait 0.5");
            Assert.Empty(Active<WoodenStakeInstance>());
            Assert.Equal(0, Blood);
        }

        [Fact]
        public void ThrownPoolsReuseTheirFirstCopy()
        {
            Equip("Axe");
            // Six taps leave six axes stuck, each in a body part.
            Do("tap 500 250", "wait 0.5");
            AxeThrownInstance axe = Active<AxeThrownInstance>().Single();
            for (int i = 0; i < 5; i++)
            {
                Do("tap 500 250", "wait 0.5");
            }
            Assert.Equal(6, Active<AxeThrownInstance>().Count(InPart));
            // The seventh tap reuses the first copy, so it is no longer kinematic while the five
            // others stay kinematic.
            Do("tap 500 250");
            Assert.False(axe.rigidbody2D.isKinematic);
            Assert.Equal(5, Active<AxeThrownInstance>().Count(a => a.rigidbody2D.isKinematic));

            EquipAgain("Wooden Stake");
            // The stake pool holds ten; pressing again pulls the first stake out of its part,
            // leaving nine stuck.
            Do("tap 500 250", "wait 0.5");
            WoodenStakeInstance stake = Active<WoodenStakeInstance>().Single();
            for (int i = 0; i < 9; i++)
            {
                Do("tap 500 250", "wait 0.5");
            }
            Assert.Equal(10, Active<WoodenStakeInstance>().Count(InPart));
            Do("down 500 250");
            Assert.False(InPart(stake));
            Assert.Equal(9, Active<WoodenStakeInstance>().Count(InPart));

            // After the reset, ten taps far from the figure use up launches; holding then yields
            // the stake parented to the weapon, and its poke costs exactly 3 blood without
            // sticking it.
            Do("up", "wait 0.5", "press Reset_Scene_Button", "wait 0.5");
            for (int i = 0; i < 10; i++)
            {
                Do("tap 20 700");
            }
            Do("down 20 700", "wait 0.6");
            WoodenStakeInstance held = Active<WoodenStakeInstance>().Single(s => s.transform.parent == Equipped<WoodenStake>().transform);
            int blood = Blood;
            Do("move 200 250", "wait 0.1");
            Assert.False(InPart(held));
            Assert.Equal(blood + 3, Blood);
        }

        [Fact]
        public void MissesAndReleasedWeaponsTimeOut()
        {
            Equip("Axe");
            // The true argument includes inactive pooled copies, so every axe copy gets the short
            // timeout before any is thrown.
            foreach (AxeThrownInstance copy in Equipped<AxeController>().GetComponentsInChildren<AxeThrownInstance>(true))
            {
                copy.disableTimeout = 0.1f;
            }
            // A release far from the figure misses: the axe is free at 0.05 seconds and switched
            // off once its 0.1-second timeout passes.
            Do("down 20 250", "wait 0.2", "up", "wait 0.05");
            AxeThrownInstance axe = Active<AxeThrownInstance>().Single();
            Assert.False(InPart(axe));
            Do("wait 0.1");
            Assert.False(axe.gameObject.activeSelf);
            Assert.Equal(0, Blood);

            EquipAgain("Death Sphere");
            DeathSphere sphere = Equipped<DeathSphere>();
            // A sphere thrown away from the figure stays active at 0.4 seconds and is off by 0.6.
            Do("tap 100 900", "wait 0.4");
            Assert.True(sphere.IsActive());
            Do("wait 0.2");
            Assert.False(sphere.IsActive());

            EquipAgain("Lawn Mower");
            LawnMower mower = Equipped<LawnMower>();
            // A dropped mower that reaches nothing stays active at 2.9 seconds and is off by 3.1,
            // having drawn no blood.
            Do("tap 600 700", "wait 2.9");
            Assert.True(mower.IsActive());
            Do("wait 0.2");
            Assert.False(mower.IsActive());
            Assert.Equal(0, Blood);
        }

        [Fact]
        public void DeathSphereIgnoresTapsWhileOut()
        {
            Equip("Death Sphere");
            DeathSphere sphere = Equipped<DeathSphere>();
            // A tap 0.1 seconds after throwing toward (100, 900) does not redirect the sphere,
            // which is still left of the world origin.
            Do("tap 100 900", "wait 0.1", "tap 500 250");
            Assert.True(sphere.transform.position.x < 0f);
            Do("wait 0.5", "tap 500 250", "wait 0.3");
            Transform part = sphere.transform.parent;
            Assert.True(part.GetComponent<BodyPart>());
            // A tap while the sphere is stuck leaves it in the same part.
            Do("tap 100 900", "wait 0.3");
            Assert.Same(part, sphere.transform.parent);
        }

        [Fact]
        public void SpritesTurnBloodierPerLevelAndCleanOnANewActivation()
        {
            Equip("Lawn Mower");
            LawnMower mower = Equipped<LawnMower>();
            SpriteRenderer sprite = mower.bloodiedSpriteManager.spriteRenderersToUpdate[0].spriteToBloody;
            // A second and a half of chewing raises the mower to blood level 1; a new press after
            // release resets it to level 0.
            Do("down 500 250", "move 400 250", "wait 1.5");
            Assert.Equal("Lawn Mower blood 1", sprite.sprite.name);
            Do("up", "down 600 700");
            Assert.Equal("Lawn Mower blood 0", sprite.sprite.name);
        }
    }
}
