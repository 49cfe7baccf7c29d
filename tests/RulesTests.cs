using System.IO;
using UnityEngine;
using Xunit;
using ZalbeTix.Character;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalbeTix.Tests
{
    /// <summary>The rules the jobs rest on that need no scene.</summary>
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
            blood.AddBlood(120);
            blood.SpendBlood(500);
            Assert.Equal(0, blood.GetCurrent());
            blood.SetBloodTo(150000);
            Assert.Equal(99999, blood.GetCurrent());
            blood.AddBlood(1);
            Assert.Equal(99999, blood.GetCurrent());
        }

        [Fact]
        public void SaveDataWritesAndReadsBloodAndOwnedFlags()
        {
            SaveData.savePath = Path.GetTempFileName();
            File.Delete(SaveData.savePath);
            var fresh = new SaveData();
            Assert.False(fresh.containsLoadedData);

            fresh.blood = 250;
            fresh.ownedWeapons.AddRange(new[] { true, false, true });
            fresh.ownedBackgrounds.Add(true);
            fresh.Save();
            Assert.Equal("250#101#1#", File.ReadAllText(SaveData.savePath));

            var loaded = new SaveData();
            Assert.True(loaded.containsLoadedData);
            Assert.Equal(250, loaded.blood);
            Assert.Equal(new[] { true, false, true }, loaded.ownedWeapons);
            Assert.Equal(new[] { true }, loaded.ownedBackgrounds);

            // Fewer than three fields do not count as loaded data.
            File.WriteAllText(SaveData.savePath, "40#11");
            Assert.False(new SaveData().containsLoadedData);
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
            Vector2 onEdge = character.GetBestIntersectionPointForEdge(new Vector3(1f, 2f, 0f), new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), true);
            Assert.Equal(new Vector2(1f, 0f), onEdge);

            Vector2 capped = character.GetBestIntersectionPointForEdge(new Vector3(6f, 1f, 0f), new Vector3(0f, 0f, 0f), new Vector3(4f, 0f, 0f), true);
            Assert.Equal(new Vector2(4f, 0f), capped);

            Vector2 vertical = character.GetBestIntersectionPointForEdge(new Vector3(3f, 1f, 0f), new Vector3(0f, -2f, 0f), new Vector3(0f, 2f, 0f), false);
            Assert.True(Vector2.Distance(new Vector2(0f, 1f), vertical) < 0.001f);
        }
    }
}
