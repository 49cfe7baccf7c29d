/*
 * Builds the interface under interfaceRoot and stores each piece in the game's fields: title
 * screen, blood counter, inventory with its two pages and shared stock button template, system
 * menu, scene reset button, tutorial pointers and debug cheat menu. Buttons are named for
 * Player.Press and, where a handler is given, call it through a UIButton. The counter comes before
 * the inventory because the inventory keeps a reference to it, and the debug menu is filled while
 * its root is still active, then turned off.
 */
using UnityEngine;
using ZalbeTix.UI;

namespace ZalbeTix.Example
{
    public partial class Scene
    {
        // Interface positions are in pixels from the screen's centre (640 x 960).
        void CreateInterface()
        {
            Transform ui = interfaceRoot;

            GameObject title = UIObj("Title Screen", ui, 0f, 0f, -5f);
            // A 2000 by 2000 box covers the whole 640 by 960 screen, so any tap hits the title
            // while it shows; z -5 puts it in front of the menu at -2 and the debug menu at -3.
            Box(title, 2000f, 2000f);
            TitleScreen titleScreen = Add<TitleScreen>(title);
            titleScreen.titlePanel = Add<UIPanel>(title);
            titleScreen.musicManager = game.musicManager;
            titleScreen.fadeOutDuration = 0.5f;
            game.titleScreen = titleScreen;
            // The title gets the music manager and the music manager gets the title's object, so
            // each can reach the other.
            game.musicManager.titleScreen = title;

            // At (-200, 430) the counter sits near the top left, 50 pixels below the top edge at
            // 480.
            BloodCounter counter = Add<BloodCounter>(UIObj("Blood Counter", ui, -200f, 430f));
            counter.label = Label("Blood Label", counter.transform, "0", 40f, 0f);
            // White is the counter's resting top colour; Player.Show reports any other as
            // blinking, and red is the blink colour.
            counter.label.gradientTop = Color.white;
            counter.label.gradientBottom = new Color(0.8f, 0.8f, 0.8f);
            // The label and the drop each shrink from a larger size, 1.3 and 1.5 times, back to 1
            // over 0.3 seconds.
            Tween(counter.label.gameObject, 1.3f, 0.3f);
            counter.sprite = UISpriteObj("Blood Drop", counter.transform);
            Tween(counter.sprite.gameObject, 1.5f, 0.3f);
            // The blink curve rises from 0 to 1 at its middle and back to 0 at its end.
            counter.blinkCurve = Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            counter.blinkColor = Color.red;
            counter.blinkDuration = 0.5f;

            CreateInventory(counter);

            SystemMenu menu = Add<SystemMenu>(UIObj("System Menu", ui, 0f, 0f, -2f));
            // The open button sits at the bottom right outside the menu, so it works while the
            // menu is closed; the other menu buttons are children of the menu.
            Button("System Menu Button", ui, 250f, -430f, 100f, 80f, menu, "OnTapSystemMenuButton");
            Button("Close System Menu", menu.transform, 200f, 250f, 80f, 80f, menu, "OnTapCloseSystemMenuButton");
            GameObject audio = Button("Audio Toggle", menu.transform, 0f, 100f, 200f, 80f, menu, "OnTapToggleAudio");
            menu.audioOnSprite = UISpriteObj("Audio On Icon", audio.transform);
            menu.audioOffSprite = UISpriteObj("Audio Off Icon", audio.transform);
            Button("Reset Game Data", menu.transform, 0f, -50f, 200f, 80f, menu, "OnTapResetGameData");
            // The confirm window is a plain child holding the confirm and cancel buttons, both
            // calling back into the menu.
            menu.confirmDataResetWindow = UIObj("Confirm Window", menu.transform, 0f, -200f, -1f);
            Button("Confirm Reset", menu.confirmDataResetWindow.transform, -100f, 0f, 150f, 80f, menu, "OnTapConfirmResetGameData");
            Button("Cancel Reset", menu.confirmDataResetWindow.transform, 100f, 0f, 150f, 80f, menu, "OnTapCancelResetGameData");
            game.systemMenu = menu;

            // The scene reset button calls the GameManager itself, at the bottom left opposite the
            // menu button.
            Button("Reset Scene Button", ui, -250f, -430f, 100f, 80f, game, "OnResetSceneButtonPress");

            TutorialManager tutorial = Add<TutorialManager>(Obj("TutorialManager", root.transform));
            // This pointer sits 70 pixels below the inventory button at (250, 430).
            tutorial.pointToInventoryOpenButton = UISpriteObj("Pointer To Inventory Button", ui, 250f, 360f).gameObject;
            tutorial.pointToFirstPurchase = UISpriteObj("Pointer To First Purchase", ui, 0f, 0f).gameObject;
            game.tutorialManager = tutorial;

            cheats = Add<DebugCheats>(Obj("DebugCheats", root.transform));
            cheats.gameManager = game;
            cheats.weaponManager = game.weaponManager;
            cheats.backgroundManager = game.backgroundManager;
            cheats.inventory = game.inventory;
            cheats.bloodSupply = game.bloodSupply;
            cheats.saveGameManager = game.saveGameManager;
            // The menu root is built active, filled, then deactivated below, so it starts closed.
            cheats.enableDebugMenu = true;
            cheats.debugCheatMenuRoot = UIObj("Debug Menu", ui, 0f, 0f, -3f);
            for (int i = 0; i < 2; i++)
            {
                // Cheat buttons get no UIButton; each holds its manager and its index, 0 at x -100
                // and 1 at x 100.
                DebugCheatButton cheat = Add<DebugCheatButton>(Button("Debug Cheat " + i, cheats.debugCheatMenuRoot.transform, -100f + 200f * i, 100f, 150f, 80f));
                cheat.cheatManager = cheats;
                cheat.cheatIndex = i;
            }
            // Print Save Data calls the save manager directly, not through the cheats.
            Button("Print Save Data", cheats.debugCheatMenuRoot.transform, 0f, 0f, 200f, 80f, game.saveGameManager, "PrintCurrentData");
            Button("Close Debug Menu", cheats.debugCheatMenuRoot.transform, 0f, -100f, 200f, 80f, cheats, "OnDebugMenuCloseInputEntered");
            cheats.debugCheatMenuRoot.SetActive(false);
            // The enabler sits in the top left corner with a 60 pixel box and no UIButton, and is
            // given two seconds as its press time.
            DebugCheatEnabler enabler = Add<DebugCheatEnabler>(Button("Debug Cheat Enabler", ui, -290f, 450f, 60f, 60f));
            enabler.pressTimeToOpenDebugMenu = 2f;
            enabler.debugCheatController = cheats;
        }

        /// <summary>
        /// Builds the inventory's drawer, tabs, scroll view and pages, and a stock button template
        /// kept under the inactive prefabs root. Tabs and pages are paired by index, which is also
        /// their InventoryTabState value.
        /// </summary>
        void CreateInventory(BloodCounter counter)
        {
            Transform ui = interfaceRoot;
            Inventory inventory = Add<Inventory>(UIObj("Inventory", ui, 0f, 0f));
            game.inventory = inventory;
            inventory.bloodCounter = counter;
            // The drawer starts at y 620 and the tabs at y 530, both above the screen's top edge
            // at 480.
            inventory.movingInventoryParent = UIObj("Inventory Drawer", inventory.transform, 0f, 620f).transform;
            inventory.tabParent = UIObj("Inventory Tabs", inventory.transform, 0f, 530f).transform;
            // The contents hang under the drawer and move with it; the scroll view and arrows are
            // inside them.
            inventory.hideOnClose = UIObj("Inventory Contents", inventory.movingInventoryParent, 0f, 0f);
            inventory.parentOpenHeight = 300f;
            inventory.tabOpenHeight = 100f;
            inventory.openDuration = 0.3f;
            inventory.openYCurve = Curve(0f, 0f, 1f, 1f);
            inventory.closeDuration = 0.3f;
            inventory.closeYCurve = Curve(0f, 0f, 1f, 1f);
            inventory.scrollView = Add<UIScrollView>(UIObj("Scroll View", inventory.hideOnClose.transform, 0f, 0f));
            inventory.sfxPurchaseFail = Sfx("Purchase Fail");
            inventory.sfxPurchaseSuccess = Sfx("Purchase Success");
            inventory.pointLeftSprite = UISpriteObj("Arrow Left", inventory.hideOnClose.transform, -290f, 0f).gameObject;
            inventory.pointRightSprite = UISpriteObj("Arrow Right", inventory.hideOnClose.transform, 290f, 0f).gameObject;
            // The toggle sits at the top right, across from the counter.
            Button("Inventory Button", ui, 250f, 430f, 100f, 80f, inventory, "ToggleInventory");

            // Under the inactive prefabs root the template never runs itself; both pages receive
            // it as stockButtonPrefab.
            GameObject stockButton = UIObj("Stock Button", prefabs.transform, 0f, 0f);
            Box(stockButton, 140f, 120f);
            InventoryObjectButton item = Add<InventoryObjectButton>(stockButton);
            Add<UIDragScrollView>(stockButton);
            // The tap calls OnUse on the button's own InventoryObjectButton; Instantiate remaps
            // references inside a copied object, so each copy calls its own.
            Add<UIButton>(stockButton).onClick.Add(new EventDelegate(item, "OnUse"));
            // Presses scale the button from 0.9 back to full size over 0.2 seconds.
            item.scaleTweener = Tween(stockButton, 0.9f, 0.2f);
            UISpriteObj("Button Back", stockButton.transform);
            item.spriteParent = UIObj("Sprite Parent", stockButton.transform, 0f, 10f).transform;
            // Name and status labels start empty, 45 pixels above and below the centre.
            item.nameLabel = Label("Name", stockButton.transform, "", 0f, 45f);
            item.statusLabel = Label("Status", stockButton.transform, "", 0f, -45f);
            item.equipSprite = UISpriteObj("Equipped", stockButton.transform);

            string[] tabs = { "Weapons", "Backgrounds" };
            float[] xMin = { -1120f, 0f };
            inventory.inventoryPages = new InventoryPage[2];
            for (int i = 0; i < 2; i++)
            {
                InventoryPage page = Add<InventoryPage>(UIObj(tabs[i] + " Page", inventory.scrollView.transform, 0f, 0f));
                page.stockOrigin = UIObj("Stock Origin", page.transform, -240f, 0f).transform;
                page.stockButtonPrefab = stockButton;
                // A spacing of 160 with a 140 pixel wide box leaves 20 pixels between neighbours.
                page.buttonSpacing = 160f;
                // The weapons page may scroll from x -1120 to 0; the backgrounds page has 0 at
                // both ends, so no scroll range.
                page.scrollViewXMin = xMin[i];
                page.scrollViewXMax = 0f;
                InventoryTabButton tab = Add<InventoryTabButton>(Button(tabs[i] + " Tab", inventory.tabParent, -100f + 200f * i, 0f, 150f, 60f));
                tab.inventoryManager = inventory;
                // The tab's value is its index: 0 for Weapons, 1 for Backgrounds, the same order
                // as inventoryPages.
                tab.pageToOpen = (InventoryTabState)i;
                tab.selectedMarker = UISpriteObj(tabs[i] + " Tab Marker", tab.transform).gameObject;
                tab.label = Label(tabs[i] + " Tab Label", tab.transform, tabs[i]);
                // Only the weapons tab starts marked and only its page active; Player.Show reads
                // these page flags to tell the open tab.
                tab.selectedMarker.SetActive(i == 0);
                page.tabButton = tab;
                page.gameObject.SetActive(i == 0);
                inventory.inventoryPages[i] = page;
            }
        }
    }
}
