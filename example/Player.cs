/*
 * Drives the built scene one text line at a time. Run splits a command and turns its numbers into
 * floats with the invariant culture. It hands touches, key presses, waits, resolution changes and
 * application messages to StandIn, stepping frames for the commands that move input. Press finds a
 * named object, projects its centre to screen pixels through the camera for its layer, and sends a
 * began and an ended touch there. Show reads managers, interface widgets, physics parts, one
 * private field and the save file straight from the Scene, and returns them as one text report.
 * Between commands only the last touch point and the quit flag are kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using ZalbeTix.Character;
using ZalbeTix.Data;
using ZalbeTix.UI;
using ZalbeTix.Weapons;

namespace ZalbeTix.Example
{
    /// <summary>
    /// Plays the engine's part for the scene: steps frames and feeds the touches, presses and keys of typed
    /// commands (screen pixels, origin bottom left), and prints the screen as text.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Built once in the constructor and never replaced; Show and Press read its cameras,
        /// managers and figure on every call.
        /// </summary>
        public readonly Scene scene;
        /// <summary>
        /// Set only by the quit command, after OnApplicationQuit has gone out; Run never reads it,
        /// so stopping is up to the caller.
        /// </summary>
        public bool quit;
        /// <summary>
        /// The latest touch point in screen pixels, kept so up and tap can end the finger where it
        /// last was; it starts at (0, 0), so an up before any touch ends there.
        /// </summary>
        Vector2 lastTouch;

        /// <summary>
        /// Because the scene is built here, each Player runs Scene.Build, with its StandIn.Reset
        /// and fixed random seed, before any command is read.
        /// </summary>
        public Player()
        {
            scene = Scene.Build();
        }

        /// <summary>
        /// Returns the report for show, a message for an unknown command, a missing value, a bad
        /// number or a missing object, and an empty string otherwise. Arguments are read by
        /// position, so extra words after them are ignored.
        /// </summary>
        public string Run(string line)
        {
            // A null separator array splits on any whitespace and the option drops empty pieces,
            // so "down   10 20" gives the same three words as "down 10 20".
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and reports nothing.
            if (w.Length == 0)
            {
                return "";
            }
            // Only a missing argument and a non-numeric argument become messages; any other
            // exception from the scene passes out to the caller.
            try
            {
                switch (w[0])
                {
                    case "down":
                    {
                        // Starts a touch at the given pixel and steps one frame; down 320 480 is
                        // the centre of a 640 by 960 screen.
                        Touch(Number(w[1]), Number(w[2]), TouchPhase.Began);
                        break;
                    }
                    case "move":
                    {
                        // Each move is one frame, so a drag lasts as many frames as there are move
                        // lines.
                        Touch(Number(w[1]), Number(w[2]), TouchPhase.Moved);
                        break;
                    }
                    case "up":
                    {
                        // up takes no numbers: it lifts the finger at the stored point, wherever
                        // the last down or move left it.
                        Touch(lastTouch.x, lastTouch.y, TouchPhase.Ended);
                        break;
                    }
                    case "tap":
                    {
                        Touch(Number(w[1]), Number(w[2]), TouchPhase.Began);
                        // This second touch reads lastTouch, which the first has just set to the
                        // tapped point, so a tap begins and ends on one pixel over two frames.
                        Touch(lastTouch.x, lastTouch.y, TouchPhase.Ended);
                        break;
                    }
                    case "press":
                    {
                        // Underscores become spaces so a multi-word name fits in one word: press
                        // Inventory_Button looks for Inventory Button. The optional number is the
                        // hold in seconds; without it the two touches follow at once.
                        return Press(w[1].Replace('_', ' '), w.Length > 2 ? Number(w[2]) : 0f);
                    }
                    case "key":
                    {
                        // Only the text 1 maps to Alpha1; any other value, 2 included, sends
                        // Alpha2. A frame is then stepped so the scene's updates see the key.
                        StandIn.PressKey(w[1] == "1" ? KeyCode.Alpha1 : KeyCode.Alpha2);
                        StandIn.Frame();
                        break;
                    }
                    case "wait":
                    {
                        StandIn.Wait(Number(w[1]));
                        break;
                    }
                    case "screen":
                    {
                        // The cast cuts the numbers to whole pixels, so screen 640.9 960 asks for
                        // 640 by 960, always full screen.
                        Screen.SetResolution((int)Number(w[1]), (int)Number(w[2]), true);
                        StandIn.Frame();
                        break;
                    }
                    case "pause":
                    {
                        // Pause and resume only send the message and step no frame, so anything
                        // the scene does in its updates shows after the next command that steps
                        // one.
                        StandIn.SendToAll("OnApplicationPause", true);
                        break;
                    }
                    case "resume":
                    {
                        StandIn.SendToAll("OnApplicationPause", false);
                        break;
                    }
                    case "quit":
                    {
                        // The message goes out before the flag is set, so its handlers have run by
                        // the time a caller sees quit.
                        StandIn.SendToAll("OnApplicationQuit", null);
                        quit = true;
                        break;
                    }
                    case "show":
                    {
                        return Show();
                    }
                    default:
                    {
                        // The trimmed line is echoed back so a mistyped command shows in the
                        // output.
                        return "unknown command: " + line.Trim();
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                // Reached when a command needs more words than were typed, for example down 10
                // with no y.
                return "missing value in: " + line.Trim();
            }
            catch (FormatException)
            {
                // Thrown from Number, for example on down ten 20.
                return "not a number in: " + line.Trim();
            }
            return "";
        }

        /// <summary>
        /// The invariant culture reads a dot as the decimal point on any machine, so 1.5 parses the
        /// same everywhere; text that is not a number throws FormatException for Run to report.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every touch is one frame: the point is stored, set as the current touch with its phase,
        /// and a frame is stepped so input code reads it.
        /// </summary>
        void Touch(float x, float y, TouchPhase phase)
        {
            lastTouch = new Vector2(x, y);
            StandIn.SetTouch(lastTouch, phase);
            StandIn.Frame();
        }

        /// <summary>A finger on the centre of the named object (an interface one first), through the camera that shows it; spaces in the name may be typed as '_'.</summary>
        string Press(string name, float seconds)
        {
            // Interface objects are searched first among all active transforms, because a world
            // object may share the name; only a match on InterfaceLayer counts here.
            Transform control = Array.Find(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == name && t.gameObject.layer == Scene.InterfaceLayer);
            // With no interface match, GameObject.Find takes any active object of that name;
            // inactive objects, such as a closed menu's buttons, are found by neither search.
            GameObject target = control ? control.gameObject : GameObject.Find(name);
            if (!target)
            {
                return "no object named " + name;
            }
            // The box's centre is an offset in the object's local space, so TransformPoint turns
            // it into the world point a tap should hit; without a box the object's position is
            // used.
            BoxCollider2D box = target.GetComponent<BoxCollider2D>();
            Vector3 centre = box ? target.transform.TransformPoint(box.center) : target.transform.position;
            // The layer picks the camera that renders the object: interface objects sit around
            // InterfaceOrigin and are seen by the interface camera, everything else by the main
            // camera.
            Camera camera = target.layer == Scene.InterfaceLayer ? scene.interfaceCamera : scene.mainCamera;
            // WorldToScreenPoint gives pixels from the bottom left, the same frame Touch takes; z
            // is dropped.
            Vector3 screen = camera.WorldToScreenPoint(centre);
            Touch(screen.x, screen.y, TouchPhase.Began);
            // A positive time holds the finger between the two touches: press Debug_Cheat_Enabler
            // 2 keeps it down for two seconds, the press time the enabler is given in
            // SceneInterface.
            if (seconds > 0f)
            {
                StandIn.Wait(seconds);
            }
            // The finger lifts on the same pixel even if the object moved during the hold.
            Touch(screen.x, screen.y, TouchPhase.Ended);
            return "";
        }

        //
        // - - - - The screen as text - - - -
        //
        public string Show()
        {
            // Every line reads live objects at the moment of the call, so the report is a snapshot
            // of the current frame.
            GameManager game = scene.game;
            var s = new StringBuilder();
            // Fixed decimals: a time of 3.14159 prints 3.14 and a physics step of 0.02 prints
            // 0.020.
            s.AppendFormat(CultureInfo.InvariantCulture, "time {0:F2}s  timeScale {1:F2}  physics step {2:F3}s  screen {3}x{4}\n", Time.time, Time.timeScale, Time.fixedDeltaTime, Screen.width, Screen.height);
            // The panel's alpha is given only while the title object is active, which shows how
            // far its fade has gone.
            s.AppendLine("title: " + (game.titleScreen.gameObject.activeSelf ? "shown, alpha " + F(game.titleScreen.titlePanel.alpha) : "hidden"));
            BloodCounter counter = game.inventory.bloodCounter;
            // The counter's label is built with a white top gradient, so any other top colour is
            // read as a blink in progress; the drop and label scales show their tweens.
            s.AppendLine("blood: " + game.bloodSupply.GetCurrent() + "  counter \"" + counter.label.text + "\" drop scale " + F(counter.sprite.transform.localScale.x) + " label scale " + F(counter.label.transform.localScale.x) + (counter.label.gradientTop != Color.white ? " blinking" : ""));
            WeaponBehaviour weapon = game.weaponManager.GetEquipped();
            // Owned is one digit per weapon in WeaponData order, 1 for owned.
            s.AppendLine("weapon: " + weapon.name + (weapon.IsActive() ? " (out)" : " (away)") + "  blood level " + weapon.bloodiedSpriteManager.GetCurrentIndex() + "  owned " + Flags(game.weaponManager.GetOwnedStatus()));
            BackgroundBehaviour background = game.backgroundManager.GetCurrent();
            s.AppendLine("background: " + (background ? background.name : "none") + "  owned " + Flags(game.backgroundManager.GetOwnedStatus()) + "  overlay " + Colour(game.colorOverlay.GetComponent<SpriteRenderer>().color));
            AudioSource music = game.musicManager.currentSource;
            s.AppendLine("music: " + (music.isPlaying ? music.clip.name + " at " + F(music.volume) : "none") + "  listener volume " + F(AudioListener.volume));
            Inventory inventory = game.inventory;
            // The open tab is judged by which page is active: the backgrounds page active gives 1,
            // otherwise 0, printed as InventoryTabState in the order the tabs were built.
            int tab = inventory.inventoryPages[1].gameObject.activeSelf ? 1 : 0;
            s.AppendLine("inventory: " + (inventory.IsOpen ? "open" : "closed") + "  drawer y " + F(inventory.movingInventoryParent.localPosition.y) + "  tab " + (InventoryTabState)tab
                + " (markers " + Marker(inventory.inventoryPages[0]) + "/" + Marker(inventory.inventoryPages[1]) + ")  scroll x " + F(inventory.scrollView.transform.localPosition.x)
                + "  arrows left " + YesNo(inventory.pointLeftSprite.activeSelf) + " right " + YesNo(inventory.pointRightSprite.activeSelf));
            // Each page is read up to the number of owned-status slots its manager holds.
            s.AppendLine("  weapons: " + Stock(inventory.inventoryPages[0], game.weaponManager.GetOwnedStatus().Count));
            s.AppendLine("  backgrounds: " + Stock(inventory.inventoryPages[1], game.backgroundManager.GetOwnedStatus().Count));
            SystemMenu menu = game.systemMenu;
            // The debug menu's state comes from MobileCheatsOn, not from its root object.
            s.AppendLine("system menu: " + OpenClosed(menu.IsOpen()) + "  confirm window " + OpenClosed(menu.confirmDataResetWindow.activeSelf) + "  audio icon " + (menu.audioOnSprite.gameObject.activeSelf ? "on" : "off")
                + "  debug menu " + OpenClosed(scene.cheats.MobileCheatsOn));
            s.AppendLine("tutorial: pointer at inventory button " + YesNo(game.tutorialManager.pointToInventoryOpenButton.activeSelf) + ", at first purchase " + YesNo(game.tutorialManager.pointToFirstPurchase.activeSelf));
            s.AppendLine("figure: " + Expression() + "  health " + F(Health()) + "  dead " + YesNo(game.character.IsDead()) + "  held " + YesNo(game.character.IsGrabbed())
                + "  eyes " + (scene.expressions.eyesClosed.activeSelf ? "closed" : "open") + "  injuries " + Injuries() + "  blood patches " + Patches());
            s.AppendLine("  parts: " + Parts());
            s.AppendLine("thrown: " + Thrown());
            s.AppendLine("playing sounds: " + Sounds());
            s.AppendLine("playing effects: " + Effects());
            s.AppendLine("walls: " + Walls() + "  viewport " + scene.viewportCamera.rect + " size " + F(scene.viewportCamera.orthographicSize));
            // The whole save file is appended as it is on disk, or none when it does not exist
            // yet.
            s.Append("save file: " + (File.Exists(SaveData.savePath) ? File.ReadAllText(SaveData.savePath) : "none"));
            return s.ToString();
        }

        /// <summary>
        /// At most two decimals with trailing zeros dropped, always with a dot: 0.5 prints 0.5, 1
        /// prints 1, 0.333 prints 0.33.
        /// </summary>
        static string F(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        static string YesNo(bool value)
        {
            return value ? "yes" : "no";
        }

        static string OpenClosed(bool value)
        {
            return value ? "open" : "closed";
        }

        static string Colour(Color c)
        {
            return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
        }

        /// <summary>
        /// One digit per flag in list order: owned, not owned, owned gives 101; an empty list gives
        /// an empty string.
        /// </summary>
        static string Flags(List<bool> flags)
        {
            var s = new StringBuilder();
            foreach (bool flag in flags)
            {
                s.Append(flag ? '1' : '0');
            }
            return s.ToString();
        }

        /// <summary>
        /// Tab labels are built with a black top gradient, so black is reported as black and any
        /// other colour as red.
        /// </summary>
        static string Marker(InventoryPage page)
        {
            return page.tabButton.label.gradientTop == Color.black ? "black" : "red";
        }

        /// <summary>
        /// Reads stock buttons 0 to count - 1 through GetStockButton, each as name and status text,
        /// adding equipped and red when they apply, joined by spaces.
        /// </summary>
        static string Stock(InventoryPage page, int count)
        {
            var items = new List<string>();
            for (int i = 0; i < count; i++)
            {
                InventoryObjectButton button = page.GetStockButton(i);
                // Equipped follows the equip sprite's own active flag; red follows the status
                // label's effect colour being exactly red.
                items.Add(button.name + " [" + button.statusLabel.text + (button.equipSprite.gameObject.activeSelf ? ", equipped" : "") + (button.statusLabel.effectColor == Color.red ? ", red" : "") + "]");
            }
            return string.Join(" ", items);
        }

        string Expression()
        {
            // The dead set is checked first, so a face showing both the dead and the shocked set's
            // first object reads as dead.
            if (scene.expressions.deadSet[0].activeSelf)
            {
                return "dead face";
            }
            return scene.expressions.shockedSet[0].activeSelf ? "shocked face" : "normal face";
        }

        public float Health()
        {
            // healthCurrent is not public, so reflection reads it from the scene's DamageManager;
            // the cast needs the field to hold a float.
            return (float)typeof(DamageManager).GetField("healthCurrent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.damage);
        }

        public string Injuries()
        {
            int shown = 0, all = 0;
            // Inactive injuries are included, so the result is shown over all: 2/5 means two of
            // five have Show set.
            foreach (InjurySprite injury in scene.character.GetComponentsInChildren<InjurySprite>(true))
            {
                all++;
                if (injury.Show)
                {
                    shown++;
                }
            }
            return shown + "/" + all;
        }

        public int Patches()
        {
            // Passing false leaves out inactive renderers, so only patches currently showing on or
            // under the damage overlay are counted.
            return scene.game.effectsManager.damageOverlay.GetComponentsInChildren<SpriteRenderer>(false).Length;
        }

        string Parts()
        {
            var parts = new List<string>();
            CharacterManager c = scene.character;
            // Always six entries in this order: head, body, left arm, right arm, left leg, right
            // leg.
            foreach (Collider2D part in new[] { c.head, c.body, c.armLeft, c.armRight, c.legLeft, c.legRight })
            {
                // Positions are the parts' transforms through the main camera, rounded to whole
                // pixels.
                Vector3 p = scene.mainCamera.WorldToScreenPoint(part.transform.position);
                string hooked = "";
                foreach (DistanceJoint2D joint in part.GetComponents<DistanceJoint2D>())
                {
                    // Joints to objects carrying BodyPart are skipped, so only a DistanceJoint2D
                    // to a body outside the figure marks the part hooked.
                    if (joint.connectedBody && !joint.connectedBody.GetComponent<BodyPart>())
                    {
                        hooked = " hooked";
                    }
                }
                parts.Add(part.name + " (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")" + hooked);
            }
            return string.Join(" ", parts);
        }

        string Thrown()
        {
            var thrown = new List<string>();
            // Thrown copies are separate objects, so all active behaviours are scanned for the
            // three thrown types; inactive pooled copies are not returned and so not listed.
            foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (b is AxeThrownInstance || b is MacheteThrownInstance || b is WoodenStakeInstance)
                {
                    Transform parent = b.transform.parent;
                    thrown.Add(b.name + (parent && parent.GetComponent<BodyPart>() ? " stuck in " + parent.name : ""));
                }
            }
            // The death sphere is the equipped weapon itself rather than a copy, so it is listed
            // only while it is equipped and active.
            DeathSphere sphere = scene.game.weaponManager.GetEquipped() as DeathSphere;
            if (sphere && sphere.IsActive())
            {
                thrown.Add("Death Sphere" + (sphere.transform.parent.GetComponent<BodyPart>() ? " stuck in " + sphere.transform.parent.name : ""));
            }
            return thrown.Count == 0 ? "none" : string.Join(", ", thrown);
        }

        static string Sounds()
        {
            var names = new List<string>();
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                if (source.isPlaying)
                {
                    // The pitch is added only when it is not 1, which makes the horn sequences
                    // visible, for example pitch 1.25.
                    names.Add(source.clip.name + (source.pitch != 1f ? " pitch " + F(source.pitch) : ""));
                }
            }
            return names.Count == 0 ? "none" : string.Join(", ", names);
        }

        static string Effects()
        {
            var names = new List<string>();
            foreach (ParticleSystem effect in UnityEngine.Object.FindObjectsOfType<ParticleSystem>())
            {
                if (effect.isPlaying)
                {
                    names.Add(effect.name);
                }
            }
            return names.Count == 0 ? "none" : string.Join(", ", names);
        }

        string Walls()
        {
            ScreenBounds b = scene.game.screenBounds;
            // World positions of the four walls and the playable area's top left marker, with two
            // decimals.
            return "top y " + F(b.top.transform.position.y) + " bottom y " + F(b.bottom.transform.position.y) + " left x " + F(b.left.transform.position.x) + " right x " + F(b.right.transform.position.x)
                + "  marker (" + F(b.playableAreaTopLeftMarker.position.x) + ", " + F(b.playableAreaTopLeftMarker.position.y) + ")";
        }
    }
}
