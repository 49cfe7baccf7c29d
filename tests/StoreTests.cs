/*
 * Scene tests of the title fade, the inventory drawer and its tabs, buying and equipping weapons,
 * background changes and the blood counter, driven by command strings passed to Do. Overlay and
 * Music are shorthand for the colour overlay's sprite colour and the music manager's current
 * source. Most tests call CloseTitle first; key 1 and key 2 supply blood and ownership where a
 * purchase or equip needs them, and BloodHeldStoreTests seeds a save holding exactly 100 blood.
 */
using UnityEngine;
using Xunit;
using ZalbeTix.UI;
using ZalbeTix.Weapons;

namespace ZalbeTix.Tests
{
    public class StoreTests : GameTest
    {
        Color Overlay
        {
            get { return game.colorOverlay.GetComponent<SpriteRenderer>().color; }
        }

        AudioSource Music
        {
            get { return game.musicManager.currentSource; }
        }

        [Fact]
        public void TapOnTheTitleFadesItOutAndCrossfadesTheMusic()
        {
            // After a 1 s wait a tap fades the title; 0.25 s later its panel alpha is partway, and
            // 0.5 s more the title is gone, Alley Music is current and Title Music fades as the
            // old source.
            Do("wait 1", "tap 320 600", "wait 0.25");
            Assert.InRange(game.titleScreen.titlePanel.alpha, 0.1f, 0.9f);
            Do("wait 0.5");
            Assert.False(game.titleScreen.gameObject.activeSelf);
            Assert.Equal("Alley Music", Music.clip.name);
            Assert.Equal("Title Music", game.musicManager.fadingFromSource.clip.name);
            Assert.InRange(game.musicManager.fadingFromSource.volume, 0.1f, 0.9f);
            // One more second ends the crossfade: Title Music no longer plays and Alley Music is
            // at full volume.
            Do("wait 1");
            Assert.False(Playing("Title Music"));
            Assert.Equal(1f, Music.volume);
        }

        [Fact]
        public void ATouchOnTheInterfaceMissesTheWeaponAndAWorldTouchClosesTheInventory()
        {
            CloseTitle();
            WeaponBehaviour axe = game.weaponManager.GetEquipped();
            // A finger down on the inventory button.
            Do("down 570 910");
            // The weapon stays inactive; lifting the finger opens the inventory.
            Assert.False(axe.IsActive());
            Do("up", "wait 0.5");
            Assert.True(game.inventory.IsOpen);
            // A touch in the world activates the weapon even with the inventory open, and its
            // release closes the inventory.
            Do("down 320 600");
            Assert.True(axe.IsActive());
            Do("wait 0.5", "up");
            Assert.False(game.inventory.IsOpen);
        }

        [Fact]
        public void InventorySlidesOpenAndShutClosesTheMenuAndShowsArrowsWhileTheRowCanScroll()
        {
            CloseTitle();
            Inventory inventory = game.inventory;
            Do("key 1", "press System_Menu_Button", "press Inventory_Button", "wait 0.5");
            // Opening the inventory closes the system menu opened just before.
            Assert.False(game.systemMenu.IsOpen());
            Assert.True(inventory.IsOpen);
            // Open, the drawer sits at y 320 and the tabs at 430; closed, at 620 and 530, so the
            // drawer travels 300 and the tabs 100.
            Assert.Equal(320f, inventory.movingInventoryParent.localPosition.y);
            Assert.Equal(430f, inventory.tabParent.localPosition.y);
            // At the start of the row only the right arrow shows.
            Assert.False(inventory.pointLeftSprite.activeSelf);
            Assert.True(inventory.pointRightSprite.activeSelf);

            // Each drag on a stock button scrolls the row 560 px left; a drag is no tap, so nothing is bought.
            Do("down 600 800", "move 40 800", "up");
            // After one drag both arrows show; after two the row has reached its end and only the
            // left arrow remains.
            Assert.True(inventory.pointLeftSprite.activeSelf && inventory.pointRightSprite.activeSelf);
            Do("down 600 800", "move 40 800", "up");
            Assert.True(inventory.pointLeftSprite.activeSelf);
            Assert.False(inventory.pointRightSprite.activeSelf);
            Assert.Equal(1000, Blood);

            Do("press Inventory_Button", "wait 0.5");
            Assert.False(inventory.IsOpen);
            Assert.Equal(620f, inventory.movingInventoryParent.localPosition.y);
            Assert.Equal(530f, inventory.tabParent.localPosition.y);
        }

        [Fact]
        public void TabsSwapThePageAndMarkTheChosenOneRed()
        {
            CloseTitle();
            InventoryPage[] pages = game.inventory.inventoryPages;
            Do("press Inventory_Button", "wait 0.5", "press Backgrounds_Tab");
            // The chosen tab's page shows, with its marker and a red label gradient of (0.809, 0,
            // 0); the other page hides with a black label. Switching back reverses this.
            Assert.True(pages[1].gameObject.activeSelf);
            Assert.False(pages[0].gameObject.activeSelf);
            Assert.True(pages[1].tabButton.selectedMarker.activeSelf);
            Assert.False(pages[0].tabButton.selectedMarker.activeSelf);
            Assert.Equal(new Color(0.809f, 0f, 0f, 1f), pages[1].tabButton.label.gradientTop);
            Assert.Equal(Color.black, pages[0].tabButton.label.gradientTop);

            Do("press Weapons_Tab");
            Assert.True(pages[0].gameObject.activeSelf && pages[0].tabButton.selectedMarker.activeSelf);
            Assert.False(pages[1].gameObject.activeSelf);
            Assert.Equal(Color.black, pages[1].tabButton.label.gradientTop);
        }

        [Fact]
        public void APurchaseBloodCoversIsMadeAndOneItDoesNotCoverBlinksTheCounter()
        {
            CloseTitle();
            InventoryPage weapons = game.inventory.inventoryPages[0];
            InventoryObjectButton machete = weapons.GetStockButton(1);
            Do("press Inventory_Button", "wait 0.5");
            // With no blood the Machete's status label has a red effect colour; the already-owned
            // first weapon's does not.
            Assert.Equal(Color.red, machete.statusLabel.effectColor);
            Assert.NotEqual(Color.red, weapons.GetStockButton(0).statusLabel.effectColor);

            // A press without enough blood buys nothing, blinks the counter away from white and
            // plays Purchase Fail.
            Do("press Machete", "wait 0.1");
            Assert.False(machete.IsOwned());
            Assert.NotEqual(Color.white, game.inventory.bloodCounter.label.gradientTop);
            Assert.True(Playing("Purchase Fail"));

            Do("wait 0.5", "key 1", "press Machete");
            // With 1000 blood the buy leaves 950, marks the Machete owned, turns its sprites
            // white, equips it as index 1 and writes the save at once.
            Assert.Equal(950, Blood);
            Assert.Equal("Owned", machete.statusLabel.text);
            Assert.All(machete.objectSprites, sprite => Assert.Equal(Color.white, sprite.color));
            Assert.True(Playing("Purchase Success"));
            Assert.Equal(1, game.weaponManager.GetEquippedIndex());
            Assert.Equal("950#11000000000#100#", SaveFile);
            // The Chainsaw costs 100, as BloodHeldStoreTests shows, so with 950 left its label is
            // no longer red.
            Assert.NotEqual(Color.red, weapons.GetStockButton(2).statusLabel.effectColor);
        }

        [Fact]
        public void EquippingAnOwnedWeaponHidesTheOldOneMovesTheHighlightAndPlaysItsSound()
        {
            CloseTitle();
            WeaponBehaviour axe = game.weaponManager.GetEquipped();
            InventoryPage weapons = game.inventory.inventoryPages[0];
            Do("key 2", "press Inventory_Button", "wait 0.5", "press Machete");
            // Because key 2 already owns the Machete, pressing it equips rather than buys: the axe
            // hides, MacheteController shows, the highlight moves to the second button, and only
            // the equip sound plays.
            Assert.False(axe.gameObject.activeSelf);
            Assert.Equal("MacheteController", game.weaponManager.GetEquipped().name);
            Assert.True(game.weaponManager.GetEquipped().gameObject.activeSelf);
            Assert.False(weapons.GetStockButton(0).equipSprite.gameObject.activeSelf);
            Assert.True(weapons.GetStockButton(1).equipSprite.gameObject.activeSelf);
            Assert.True(Playing("Machete Equip"));
            Assert.False(Playing("Purchase Success"));
        }

        [Fact]
        public void ABackgroundChangeFadesThroughBlackCrossfadesTheMusicAndTintsFigureAndWeapons()
        {
            CloseTitle();
            InventoryPage backgrounds = game.inventory.inventoryPages[1];
            Do("key 2", "press Inventory_Button", "wait 0.5", "press Backgrounds_Tab", "press Forest", "wait 0.45");
            // 0.45 s into the change the overlay is nearly black but the index is still 0, so the
            // swap waits for the dark; the music has already switched to Forest Music while Alley
            // Music still plays as it fades.
            Assert.InRange(Overlay.a, 0.8f, 1f);
            Assert.Equal(0, game.backgroundManager.GetCurrentIndex());
            Assert.Equal("Forest Music", Music.clip.name);
            Assert.True(Playing("Alley Music"));

            Do("wait 1");
            // One second later the swap is done and the overlay clear; the new background's tint,
            // not white, is on the figure's head and the equipped weapon's first sprite renderer.
            Assert.Equal(1, game.backgroundManager.GetCurrentIndex());
            Assert.Equal(0f, Overlay.a);
            Assert.False(Playing("Alley Music"));
            Color tint = game.backgroundManager.GetCurrent().objectTintColor;
            Assert.NotEqual(Color.white, tint);
            Assert.Equal(tint, scene.character.head.GetComponent<SpriteRenderer>().color);
            Assert.Equal(tint, game.weaponManager.GetEquipped().GetComponentsInChildren<SpriteRenderer>(true)[0].color);
            Assert.False(backgrounds.GetStockButton(0).equipSprite.gameObject.activeSelf);
            Assert.True(backgrounds.GetStockButton(1).equipSprite.gameObject.activeSelf);
        }

        [Fact]
        public void ABackgroundChangeAskedMidFadeOrForTheOneShownIsIgnored()
        {
            CloseTitle();
            // The shown background's button, first in the row (at screen x 80, y 800).
            Do("key 2", "press Inventory_Button", "wait 0.5", "press Backgrounds_Tab", "tap 80 800", "wait 0.2");
            // Choosing the background already shown starts no fade and leaves the music as it was.
            Assert.Equal(0f, Overlay.a);
            Assert.Equal("Alley Music", Music.clip.name);

            // Moon is pressed 0.2 s into the fade to Forest and is ignored, so after 1.5 s Forest,
            // index 1, shows with its music.
            Do("press Forest", "wait 0.2", "press Moon", "wait 1.5");
            Assert.Equal(1, game.backgroundManager.GetCurrentIndex());
            Assert.Equal("Forest Music", Music.clip.name);
        }

        [Fact]
        public void AToggleWhileTheDrawerMovesIsIgnored()
        {
            CloseTitle();
            // The second press comes while the drawer is still sliding and is ignored, so it ends
            // open at y 320; the same holds when closing, ending at 620.
            Do("press Inventory_Button", "press Inventory_Button", "wait 0.5");
            Assert.True(game.inventory.IsOpen);
            Assert.Equal(320f, game.inventory.movingInventoryParent.localPosition.y);
            Do("press Inventory_Button", "press Inventory_Button", "wait 0.5");
            Assert.False(game.inventory.IsOpen);
            Assert.Equal(620f, game.inventory.movingInventoryParent.localPosition.y);
        }

        [Fact]
        public void BloodCounterShowsTheBloodAndPulsesWhenItRises()
        {
            CloseTitle();
            Transform drop = game.inventory.bloodCounter.sprite.transform;
            // 0.1 s after key 1 the counter reads 1000 and the drop sprite is scaled above 1; 0.5
            // s later it is back at exactly 1.
            Do("key 1", "wait 0.1");
            Assert.Equal("1000", game.inventory.bloodCounter.label.text);
            Assert.True(drop.localScale.x > 1f);
            Do("wait 0.5");
            Assert.Equal(1f, drop.localScale.x);
        }
    }

    public class BloodHeldStoreTests : GameTest
    {
        /// <summary>
        /// Seeds a save holding exactly 100 blood with the Machete already owned.
        /// </summary>
        public BloodHeldStoreTests() : base("100#11000000000#100#")
        {
        }

        [Fact]
        public void ACostEqualToTheBloodHeldBuys()
        {
            CloseTitle();
            // The Chainsaw takes the whole 100, leaving 0 and equipping it as index 2, so a cost
            // equal to the blood held is enough.
            Do("press Inventory_Button", "wait 0.5", "press Chainsaw");
            Assert.Equal(0, Blood);
            Assert.True(game.inventory.inventoryPages[0].GetStockButton(2).IsOwned());
            Assert.Equal(2, game.weaponManager.GetEquippedIndex());
        }
    }
}
