/*
 * Scene tests of the figure's damage, impact, death and reset rules, driven by the command strings
 * passed to Do and checked through Health, Blood, the scene's expression sets and the player's
 * injury and patch readouts. The private helpers Drop and Kill grab the left leg at an offset of
 * 50 in y from its position, and Pose snapshots six part positions so a reset can be compared with
 * the start. Timings are given as wait commands, so each assert depends on the cooldowns, rewards
 * and curves set in scene.damage.
 */
using System.Globalization;
using UnityEngine;
using Xunit;
using ZalbeTix.Character;
using ZalbeTix.Weapons;

namespace ZalbeTix.Tests
{
    public class FigureTests : GameTest
    {
        [Fact]
        public void HitsShowInjuriesAndPatchesForTheHealthLostAShockedFaceAndTheEyesBlink()
        {
            CloseTitle();
            // Dragging from x 500 to x 150 is expected to cut the figure, so some health is gone
            // and the shocked face shows within 0.1 s, before the finger lifts.
            Do("down 500 250", "move 150 250", "wait 0.1");
            float afterSlash = Health;
            Assert.True(afterSlash < scene.damage.healthMax);
            Assert.True(scene.expressions.shockedSet[0].activeSelf);
            Do("up", "wait 0.5");
            // Health must keep falling after the drag ends, so the loss is not all taken at the
            // moment of the cut.
            Assert.True(Health < afterSlash);
            // Both readouts come from the fraction of health left: with healthLeft 0.62 the patch
            // count is 20 − floor(12.4) = 8, and with a soft maximum of 10 the injuries text
            // starts with floor(0.38 × 10) = 3 and a slash.
            float healthLeft = Health / scene.damage.healthMax;
            Assert.StartsWith(Mathf.FloorToInt((1f - healthLeft) * scene.damage.shownInjuriesSoftMax) + "/", player.Injuries());
            Assert.Equal(20 - Mathf.FloorToInt(20f * healthLeft), player.Patches());
            Do("wait 1");
            Assert.True(scene.expressions.normalSet[0].activeSelf);
            Assert.False(scene.expressions.shockedSet[0].activeSelf);
            bool blinked = false;
            // Polls at most 300 steps of 0.016 s, about 4.8 s, so a blink that never comes fails
            // the assert instead of looping forever; 0.3 s after it the eyes must be open again.
            for (int frame = 0; frame < 300 && !blinked; frame++)
            {
                Do("wait 0.016");
                blinked = scene.expressions.eyesClosed.activeSelf;
            }
            Assert.True(blinked);
            Do("wait 0.3");
            Assert.False(scene.expressions.eyesClosed.activeSelf);

            // Moving the camera to y 2 and calling Init again checks that patches are placed from
            // the camera's current position and size.
            scene.mainCamera.transform.position = new Vector3(0f, 2f, -10f);
            game.effectsManager.damageOverlay.Init(game);
            SpriteRenderer[] patches = game.effectsManager.damageOverlay.GetComponentsInChildren<SpriteRenderer>(true);
            // The last 20 sprite renderers are taken as the patches, the same 20 as in the patch
            // count; each must sit orthographicSize + patchOffset above or below y 2, for example
            // 5 + 0.5 = 5.5 away, at y 7.5 or −3.5, to three decimals.
            for (int i = patches.Length - 20; i < patches.Length; i++)
            {
                Assert.Equal(scene.mainCamera.orthographicSize + game.effectsManager.damageOverlay.patchOffset, Mathf.Abs(patches[i].transform.position.y - 2f), 3);
            }
        }

        [Fact]
        public void ALegDroppedOntoTheFloorPaysOncePerCooldown()
        {
            Equip("Hook Hand");
            for (int drop = 0; drop < 2; drop++)
            {
                // Each pass waits up to 120 steps of 0.016 s for Blood to change, then checks the
                // landing paid exactly bloodEarnedOnImpact and cost exactly damageOnImpact, so it
                // counted once.
                Drop(300);
                int blood = Blood;
                float health = Health;
                for (int frame = 0; frame < 120 && Blood == blood; frame++)
                {
                    Do("wait 0.016");
                }
                Assert.True(Playing("Impact"));
                Assert.True(Effect("Small Splat"));
                Do("wait 0.5");
                Assert.Equal(blood + scene.damage.bloodEarnedOnImpact, Blood);
                Assert.Equal(health - scene.damage.damageOnImpact, Health);
                // Waiting a full impactCooldown puts the second drop outside the cooldown so it
                // pays again; the invariant culture keeps a decimal point, not a comma, in the
                // command.
                Do("wait " + scene.damage.impactCooldown.ToString(CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void ImpactsFromTheFiguresOwnPartsInsideTheCooldownOrBelowTheThresholdPayNothing()
        {
            Equip("Hook Hand");
            Vector3 arm = scene.character.armLeft.transform.position;
            // Moving the grab point from the left arm to an offset of 50 makes the figure hit
            // itself; the arm must end past the body's x minus 0.3 while Blood stays unchanged.
            Do("down " + At(arm), "wait 0.2");
            int blood = Blood;
            Do("move " + At(arm, 50f), "wait 0.3");
            Assert.True(scene.character.armLeft.transform.position.x > scene.character.body.transform.position.x - 0.3f);
            Assert.Equal(blood, Blood);
            Do("up", "wait 0.5");

            // The drop of 200 follows the drop of 300 closely enough to land inside the cooldown,
            // so its landing must pay nothing.
            Drop(300);
            Do("wait 0.7");
            Drop(200);
            blood = Blood;
            Do("wait 1");
            Assert.Equal(blood, Blood);

            // After a full cooldown, a drop of only 40 is expected to stay below the impact
            // threshold, costing neither blood nor health.
            Do("wait " + scene.damage.impactCooldown.ToString(CultureInfo.InvariantCulture));
            Drop(40);
            blood = Blood;
            float health = Health;
            Do("wait 1");
            Assert.Equal(blood, Blood);
            Assert.Equal(health, Health);
        }

        [Fact]
        public void DeathSlowsTimePaysOnceAndResetsAfterAQuietSpellOnceLetGo()
        {
            Equip("Hook Hand");
            // Kill returns only what the final swing paid, which must reach bloodRewardOnDeath;
            // death then shows the dead face, the Death sound and effect and a red overlay, and
            // lowers the music.
            int paid = Kill();
            Assert.True(paid >= scene.damage.bloodRewardOnDeath);
            Assert.True(scene.expressions.deadSet[0].activeSelf);
            Assert.True(Playing("Death"));
            Assert.True(Effect("Death Effect"));
            Assert.Equal(Color.red, game.colorOverlay.GetComponent<SpriteRenderer>().color);
            Assert.True(game.musicManager.currentSource.volume < 1f);
            // At death the time scale equals the shift curve at 0 and the physics step is the slow
            // value; 1.2 s later the scale must be partway back, between 0.3 and 0.9, and after
            // 1.6 s both are back to 1 and 0.02.
            Assert.Equal(scene.damage.timeScaleShiftCurve.Evaluate(0f), Time.timeScale);
            Assert.Equal(game.timeManager.slowFixedTimeScale, Time.fixedDeltaTime);
            Do("wait 1.2");
            Assert.InRange(Time.timeScale, 0.3f, 0.9f);
            Do("wait 0.4");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0.02f, Time.fixedDeltaTime);
            // The figure stays dead while the leg is still held, even 4 s on; after release, 0.5 s
            // is too soon, and 2.5 s in all brings it back at full health.
            Do("wait 4");
            Assert.True(game.character.IsDead());
            Do("up", "wait 0.5");
            Assert.True(game.character.IsDead());
            Do("wait 2");
            Assert.False(game.character.IsDead());
            Assert.Equal(scene.damage.healthMax, Health);
        }

        [Fact]
        public void WhileDyingHitsPayNoSecondRewardAndTheResetButtonIsIgnored()
        {
            Equip("Hook Hand");
            Kill();
            int blood = Blood;
            // Swings after death still pay something, but less than bloodRewardOnDeath, so the
            // death reward is not paid twice; the reset button must leave the figure dead at 0
            // health.
            Do("move 100 500", "move 540 500");
            Assert.InRange(Blood - blood, 1, scene.damage.bloodRewardOnDeath - 1);
            Do("press Reset_Scene_Button");
            Assert.True(game.character.IsDead());
            Assert.Equal(0f, Health);
        }

        [Fact]
        public void TheResetButtonRestoresTheFigureAndHidesThrownWeapons()
        {
            // The pose is taken before the title closes, so it is the start pose the reset must
            // restore exactly.
            Vector3[] pose = Pose();
            CloseTitle();
            Do("down 500 250", "move 150 250", "wait 0.3", "up", "wait 0.5");
            // Key 2, which the debug-key test shows owns every item, lets EquipAgain go back to
            // the Hook Hand after the cut; the drop then moves the pose away from the start.
            Do("key 2");
            EquipAgain("Hook Hand");
            Drop(300);
            Do("wait 0.2");
            Assert.NotEqual(pose, Pose());
            Assert.False(player.Injuries().StartsWith("0/"));
            // The thrown axes are collected before the reset so the same instances are checked
            // after it; at least one must be active now and none afterwards.
            AxeThrownInstance[] thrown = UnityEngine.Object.FindObjectsOfType<AxeThrownInstance>();
            Assert.Contains(thrown, axe => axe.gameObject.activeSelf);
            Do("press Reset_Scene_Button");
            // Right after the reset the colour overlay has some opacity, while pose, health,
            // injuries, patches and face are already back at their start values.
            Assert.True(game.colorOverlay.GetComponent<SpriteRenderer>().color.a > 0f);
            Assert.Equal(pose, Pose());
            Assert.Equal(scene.damage.healthMax, Health);
            Assert.StartsWith("0/", player.Injuries());
            Assert.Equal(0, player.Patches());
            Assert.True(scene.expressions.normalSet[0].activeSelf);
            Assert.DoesNotContain(thrown, axe => axe.gameObject.activeSelf);
        }

        /// <summary>Hooks the left leg, lifts it by the given pixels and lets go.</summary>
        void Drop(float height)
        {
            Vector3 leg = scene.character.legLeft.transform.position;
            Do("down " + At(leg, 0f, 50f), "wait 0.2", "move " + At(leg, 0f, 50f + height), "wait 0.3", "up");
        }

        /// <summary>Hooks the left leg and swings it until the figure dies; returns the blood paid in the last frame.</summary>
        int Kill()
        {
            // before is refreshed at the top of each iteration, so Blood minus before is what the
            // last move alone paid. Moves alternate between x 100 and x 540 at y 500 to swing the
            // held leg, for at most 300 steps.
            Do("down " + At(scene.character.legLeft.transform.position, 0f, 50f), "wait 0.2");
            int before = Blood;
            for (int frame = 0; frame < 300 && !game.character.IsDead(); frame++)
            {
                before = Blood;
                Do(frame % 2 == 0 ? "move 100 500" : "move 540 500");
            }
            Assert.True(game.character.IsDead());
            return Blood - before;
        }

        Vector3[] Pose()
        {
            CharacterManager c = scene.character;
            // Order is head, body, left arm, right arm, left leg, right leg; Assert.Equal compares
            // two such arrays element by element.
            return new[] { c.head.transform.position, c.body.transform.position, c.armLeft.transform.position, c.armRight.transform.position, c.legLeft.transform.position, c.legRight.transform.position };
        }
    }
}
