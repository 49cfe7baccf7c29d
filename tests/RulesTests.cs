/*
 * Tests of rules that run on bare GameObjects without a scene: BloodSupply clamping,
 * BloodiedSpriteManager levels and CharacterManager's edge projection. The assembly-wide attribute
 * turns off parallel runs for every test class, as tests share process-wide state such as Time,
 * AudioListener and Console output. xUnit makes a new instance for each test, so the constructor's
 * StandIn.Reset call runs before every test here.
 */
using UnityEngine;
using Xunit;
using ZalbeTix.Character;
using ZalbeTix.Weapons;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalbeTix.Tests
{
    /// <summary>The game's rules that need no scene.</summary>
    public class RulesTests
    {
        public RulesTests()
        {
            StandIn.Reset();
        }

        [Fact]
        public void BloodSupplyClampsEveryChangeToItsRange()
        {
            BloodSupply blood = new GameObject("Blood").AddComponent<BloodSupply>();
            blood.Init();
            // 120 − 500 stops at 0 rather than going negative, and 150000 clamps to the maximum
            // 99999, which an added 1 cannot pass.
            blood.AddBlood(120);
            blood.SpendBlood(500);
            Assert.Equal(0, blood.GetCurrent());
            blood.SetBloodTo(150000);
            Assert.Equal(99999, blood.GetCurrent());
            blood.AddBlood(1);
            Assert.Equal(99999, blood.GetCurrent());
        }

        [Fact]
        public void BloodiedSpritesRiseOneLevelPerBloodNeededAndStopAtTheShortestSet()
        {
            SpriteRenderer a = new GameObject("A").AddComponent<SpriteRenderer>();
            SpriteRenderer b = new GameObject("B").AddComponent<SpriteRenderer>();
            Sprite[] three = { new Sprite(), new Sprite(), new Sprite() };
            var manager = new BloodiedSpriteManager
            {
                bloodNeededPerLevel = 25,
                spriteRenderersToUpdate = new[]
                {
                    new BloodiedSpriteManager.SpriteSet { spriteToBloody = a, spriteSet = three },
                    new BloodiedSpriteManager.SpriteSet { spriteToBloody = b, spriteSet = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() } }
                }
            };
            manager.Init();
            Assert.Equal(0, manager.GetCurrentIndex());

            // 60 blood at 25 per level gives floor(2.4) = 2; 100 would give 4, but the shorter
            // set's 3 sprites cap the index at 2. Reset puts the first sprite back.
            manager.Update(60);
            Assert.Equal(2, manager.GetCurrentIndex());
            Assert.Same(three[2], a.sprite);

            manager.Update(100);
            Assert.Equal(2, manager.GetCurrentIndex());

            manager.Reset();
            Assert.Same(three[0], a.sprite);
        }

        [Fact]
        public void EdgeIntersectionProjectsThePartCentreAndCapsToTheEdge()
        {
            CharacterManager character = new GameObject("Figure").AddComponent<CharacterManager>();
            // (1, 2) projects onto the edge from (0, 0) to (4, 0) at (1, 0); (6, 1) projects past
            // the end and is capped to (4, 0); with the last argument false, a vertical edge from
            // (0, −2) to (0, 2) gives (0, 1) for (3, 1).
            Vector2 onEdge = character.GetBestIntersectionPointForEdge(new Vector3(1f, 2f, 0f), new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), true);
            Assert.Equal(new Vector2(1f, 0f), onEdge);

            Vector2 capped = character.GetBestIntersectionPointForEdge(new Vector3(6f, 1f, 0f), new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), true);
            Assert.Equal(new Vector2(4f, 0f), capped);

            Vector2 vertical = character.GetBestIntersectionPointForEdge(new Vector3(3f, 1f, 0f), new Vector3(0f, -2f, 0f), new Vector3(0f, 2f, 0f), false);
            Assert.Equal(0f, vertical.x, 3);
            Assert.Equal(1f, vertical.y, 3);
        }
    }
}
