/*
 * Scene tests of the system menu, saved progress, the tutorial pointers, the debug keys and menu,
 * screen bounds and touch forwarding, each driven by command strings passed to Do. The save file
 * is checked as a string: the first field is the blood held, the second has one flag per weapon
 * (11, the owned count after key 2), the third one per background (3), each field ending in '#'.
 * ShortSaveTests seeds a malformed save through the base constructor, and the save test builds a
 * second Player to read what the first wrote.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZalbeTix.Example;

namespace ZalbeTix.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void SystemMenuClosesTheInventoryTogglesAudioAndCloses()
        {
            CloseTitle();
            // Opening the system menu while the inventory is open must close the inventory.
            Do("press Inventory_Button", "wait 0.5", "press System_Menu_Button", "wait 0.5");
            Assert.True(game.systemMenu.IsOpen());
            Assert.False(game.inventory.IsOpen);

            // Audio_Toggle flips AudioListener.volume between 0 and 1 and swaps which sprite
            // shows.
            Do("press Audio_Toggle");
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(game.systemMenu.audioOffSprite.gameObject.activeSelf);
            Assert.False(game.systemMenu.audioOnSprite.gameObject.activeSelf);
            Do("press Audio_Toggle");
            Assert.Equal(1f, AudioListener.volume);
            Assert.True(game.systemMenu.audioOnSprite.gameObject.activeSelf);

            Do("press Close_System_Menu");
            Assert.False(game.systemMenu.IsOpen());
            // Two presses in a row open and close the menu again, so the button toggles.
            Do("press System_Menu_Button", "press System_Menu_Button");
            Assert.False(game.systemMenu.IsOpen());
        }

        [Fact]
        public void ResetGameDataAsksFirstThenClearsProgress()
        {
            CloseTitle();
            // Key 1 adds 1000 blood and key 2 owns everything, so pressing Machete equips it as
            // index 1 and Forest starts a background change; 1.2 s lets that change finish.
            Do("key 1", "key 2", "press Inventory_Button", "wait 0.5", "press Machete", "press Backgrounds_Tab", "press Forest", "wait 1.2");
            Do("press System_Menu_Button", "press Reset_Game_Data");
            Assert.True(game.systemMenu.confirmDataResetWindow.activeSelf);
            // Cancelling closes the confirm window with progress untouched, which the
            // still-equipped index 1 shows.
            Do("press Cancel_Reset");
            Assert.False(game.systemMenu.confirmDataResetWindow.activeSelf);
            Assert.Equal(1, game.weaponManager.GetEquippedIndex());

            // A confirmed reset returns to the fresh-start state: no blood, only the first weapon
            // and background owned and equipped, both highlights on the first button, menus
            // closed, the purchase pointer back under the Machete button and the inventory pointer
            // shown again once blood arrives.
            Do("press Reset_Game_Data", "press Confirm_Reset", "wait 1.2");
            Assert.Equal(0, Blood);
            Assert.Equal(1, game.weaponManager.GetOwnedItemCount());
            Assert.Equal(new[] { true, false, false }, game.backgroundManager.GetOwnedStatus());
            Assert.Equal(0, game.weaponManager.GetEquippedIndex());
            Assert.Equal(0, game.backgroundManager.GetCurrentIndex());
            Assert.True(game.inventory.inventoryPages[0].GetStockButton(0).equipSprite.gameObject.activeSelf);
            Assert.False(game.inventory.inventoryPages[0].GetStockButton(1).equipSprite.gameObject.activeSelf);
            Assert.True(game.inventory.inventoryPages[1].GetStockButton(0).equipSprite.gameObject.activeSelf);
            Assert.False(game.systemMenu.IsOpen());
            Assert.False(game.inventory.IsOpen);
            Assert.Equal("Machete", game.tutorialManager.pointToFirstPurchase.transform.parent.name);
            Do("key 1", "wait 0.1");
            Assert.True(game.tutorialManager.pointToInventoryOpenButton.activeSelf);
        }

        [Fact]
        public void PurchasePausesAndQuitAreSavedAndLoadedOnTheNextStart()
        {
            CloseTitle();
            Do("key 1", "press Inventory_Button", "wait 0.5", "press Machete");
            // The save is written on the purchase itself: 1000 from key 1 minus the Machete's 50
            // gives 950, and the second flag marks it owned. Pause, resume and quit each write
            // again, so after each further key 1 the save reads 1950, 2950 and 3950.
            Assert.Equal("950#11000000000#100#", SaveFile);
            Do("key 1", "pause");
            Assert.Equal("1950#11000000000#100#", SaveFile);
            Do("key 1", "resume");
            Assert.Equal("2950#11000000000#100#", SaveFile);
            Do("key 1", "quit");
            Assert.Equal("3950#11000000000#100#", SaveFile);

            // A new Player starts from the save left by quit and must show 3950 blood and the
            // Machete as owned.
            var next = new Player();
            Assert.Equal(3950, next.scene.game.bloodSupply.GetCurrent());
            Assert.Equal("Owned", next.scene.game.inventory.inventoryPages[0].GetStockButton(1).statusLabel.text);
        }

        [Fact]
        public void TutorialPointsToTheInventoryThenTheFirstPurchaseAndEndsWithASecondWeapon()
        {
            CloseTitle();
            // The inventory pointer stays hidden until there is blood; opening the inventory swaps
            // it for the first-purchase pointer, and after a purchase and a close, open, close
            // cycle neither shows.
            Assert.False(game.tutorialManager.pointToInventoryOpenButton.activeSelf);
            Do("key 1", "wait 0.1");
            Assert.True(game.tutorialManager.pointToInventoryOpenButton.activeSelf);
            Do("press Inventory_Button", "wait 0.5");
            Assert.False(game.tutorialManager.pointToInventoryOpenButton.activeSelf);
            Assert.True(game.tutorialManager.pointToFirstPurchase.activeSelf);
            Do("press Machete", "press Inventory_Button", "wait 0.5", "press Inventory_Button", "wait 0.5");
            Assert.False(game.tutorialManager.pointToInventoryOpenButton.activeSelf);
            Assert.False(game.tutorialManager.pointToFirstPurchase.activeSelf);
        }

        [Fact]
        public void DebugKeysAddBloodAndOwnEverything()
        {
            CloseTitle();
            Do("key 1");
            // Key 1 adds 1000 blood, and key 2 owns all 11 weapons and all 3 backgrounds, which
            // the third button of the backgrounds page reports.
            Assert.Equal(1000, Blood);
            Do("key 2");
            Assert.Equal(11, game.weaponManager.GetOwnedItemCount());
            Assert.Equal(new[] { true, true, true }, game.backgroundManager.GetOwnedStatus());
            Assert.Equal("Owned", game.inventory.inventoryPages[1].GetStockButton(2).statusLabel.text);
        }

        [Fact]
        public void DebugMenuOpensOnALongPressOnlyAndRunsItsButtons()
        {
            CloseTitle();
            // A 1 s press on the enabler is too short; 2.5 s opens the debug menu.
            Do("press Debug_Cheat_Enabler 1");
            Assert.False(scene.cheats.MobileCheatsOn);
            Do("press Debug_Cheat_Enabler 2.5");
            Assert.True(scene.cheats.MobileCheatsOn);

            // Debug_Cheat_0 and Debug_Cheat_1 do what keys 1 and 2 do.
            Do("press Debug_Cheat_0", "press Debug_Cheat_1");
            Assert.Equal(1000, Blood);
            Assert.Equal(11, game.weaponManager.GetOwnedItemCount());
            // Console output goes to a StringWriter only around the print and is restored before
            // the assert. The printed save data still shows 0 blood although 1000 is now held.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            Do("press Print_Save_Data");
            Console.SetOut(console);
            Assert.Contains("Blood: 0", printed.ToString());

            // Closing turns the menu off; with enableDebugMenu false even a long press no longer
            // opens it.
            Do("press Close_Debug_Menu");
            Assert.False(scene.cheats.MobileCheatsOn);
            scene.cheats.enableDebugMenu = false;
            Do("press Debug_Cheat_Enabler 2.5");
            Assert.False(scene.cheats.MobileCheatsOn);
        }

        [Fact]
        public void ScreenBoundsAndViewportFollowTheResolutionAndCameraSize()
        {
            ScreenBounds bounds = game.screenBounds;
            // -1.8432 is the expected x of the playable area's top-left marker at the starting
            // resolution; after 0.1 s the viewport camera must cover the top quarter of the
            // screen.
            Assert.Equal(-1.8432f, bounds.playableAreaTopLeftMarker.position.x, 3);
            Do("wait 0.1");
            Assert.Equal(0.75f, scene.viewportCamera.rect.y, 3);
            Assert.Equal(0.25f, scene.viewportCamera.rect.height, 3);
            Assert.Equal(0.25f, scene.viewportCamera.orthographicSize, 3);

            // At 480 by 960 the marker moves in to -1.3824 and the left wall sits 10 further out,
            // at -11.3824.
            Do("screen 480 960");
            Assert.Equal(-1.3824f, bounds.playableAreaTopLeftMarker.position.x, 3);
            Assert.Equal(-11.3824f, bounds.left.transform.position.x, 3);
            Assert.Equal(-80f / 480f, scene.viewportCamera.rect.x, 3);

            scene.mainCamera.orthographicSize = 3f;
            Do("wait 0.1");
            // The walls sit 10 beyond the view edges: with the camera at y 0 and size 3, top is 0
            // + 3 + 10 = 13 and the marker is at y 3.
            Assert.Equal(13f, bounds.top.transform.position.y, 3);
            Assert.Equal(3f, bounds.playableAreaTopLeftMarker.position.y, 3);

            // With the camera at (1, 2) and size 2.5 on 480 by 960: top 2 + 2.5 + 10 = 14.5,
            // bottom 2 − 2.5 − 10 = −10.5; half width 2.5 × 480 / 960 = 1.25, so left 1 − 1.25 −
            // 10 = −10.25 and right 12.25. At 960 by 640 the half width is 1.8432.
            scene.mainCamera.transform.position = new Vector3(1f, 2f, -10f);
            scene.mainCamera.orthographicSize = 2.5f;
            Do("wait 0.1");
            Assert.Equal(14.5f, bounds.top.transform.position.y, 3);
            Assert.Equal(-10.5f, bounds.bottom.transform.position.y, 3);
            Assert.Equal(-10.25f, bounds.left.transform.position.x, 3);
            Assert.Equal(12.25f, bounds.right.transform.position.x, 3);
            Do("screen 960 640");
            Assert.Equal(-10.8432f, bounds.left.transform.position.x, 3);
            Assert.Equal(12.8432f, bounds.right.transform.position.x, 3);
        }

        /// <summary>
        /// Records, in order and as one string, the touch messages its GameObject receives: start,
        /// each move with the x of its position, then end.
        /// </summary>
        class TouchLog : MonoBehaviour
        {
            public string log = "";
            void OnTouchStart()
            {
                log += "start ";
            }

            void OnTouchMove(Vector2 position)
            {
                log += "move " + position.x + " ";
            }

            void OnTouchEnd()
            {
                log += "end";
            }
        }

        [Fact]
        public void TouchEventReceiverForwardsTheFirstTouchToItsObject()
        {
            // The receiver object gets a BoxCollider2D, the logger and then TouchEventReceiver;
            // one down, one move and one up must give exactly start, a move with the raw screen x
            // 120, and end.
            GameObject receiver = Scene.Obj("Receiver", scene.root.transform);
            receiver.AddComponent<BoxCollider2D>();
            TouchLog log = receiver.AddComponent<TouchLog>();
            receiver.AddComponent<TouchEventReceiver>();
            Do("down 100 100", "move 120 100", "up");
            Assert.Equal("start move 120 end", log.log);
        }
    }

    public class ShortSaveTests : GameTest
    {
        /// <summary>
        /// Seeds a save with only two fields.
        /// </summary>
        public ShortSaveTests() : base("49#11")
        {
        }

        [Fact]
        public void ASaveWithFewerThanThreeFieldsIsNotLoaded()
        {
            // The short save is not loaded: blood starts at 0 and the file is rewritten with the
            // fresh default.
            Assert.Equal(0, Blood);
            Assert.Equal("0#10000000000#100#", SaveFile);
        }
    }
}
