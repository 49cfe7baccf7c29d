/*
 * Start-up tests: with no save, the title, the first weapon and background and the default save
 * written at once; with a seeded save, that it is loaded and written back unchanged.
 */
using Xunit;

namespace ZalbeTix.Tests
{
    public class FreshStartTests : GameTest
    {
        [Fact]
        public void StartShowsTheTitleOwnsTheFirstItemsAndWritesTheSave()
        {
            Assert.True(game.titleScreen.gameObject.activeSelf);
            Assert.Equal(0, game.weaponManager.GetEquippedIndex());
            Assert.Equal(0, game.backgroundManager.GetCurrentIndex());
            Assert.Equal("0#10000000000#100#", SaveFile);
            Do("wait 0.5");
            Assert.Equal("Title Music", game.musicManager.currentSource.clip.name);
            // Half a second in, the title music plays at between 0.4 and 0.6 volume.
            Assert.InRange(game.musicManager.currentSource.volume, 0.4f, 0.6f);
            Assert.Equal("0", game.inventory.bloodCounter.label.text);
        }
    }

    public class LoadedStartTests : GameTest
    {
        public LoadedStartTests() : base("320#11000000000#101#")
        {
        }

        [Fact]
        public void StartLoadsAnExistingSave()
        {
            Do("wait 0.1");
            Assert.Equal(320, Blood);
            Assert.Equal("320", game.inventory.bloodCounter.label.text);
            // In 320#11000000000#101#, the second weapon flag and the third background flag mark
            // the Machete and the third background owned.
            Assert.Equal("Owned", game.inventory.inventoryPages[0].GetStockButton(1).statusLabel.text);
            Assert.Equal("Owned", game.inventory.inventoryPages[1].GetStockButton(2).statusLabel.text);
            Assert.Equal("320#11000000000#101#", SaveFile);
        }
    }
}
