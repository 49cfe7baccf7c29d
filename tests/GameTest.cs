using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZalbeTix.Data;
using ZalbeTix.Example;

namespace ZalbeTix.Tests
{
    /// <summary>
    /// Starts the program's own scene on a save file of the test's own, and drives it with the player's commands.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly Player player;

        protected GameTest() : this(null)
        {
        }

        protected GameTest(string saveFileText)
        {
            SaveData.savePath = Path.Combine(Path.GetTempPath(), "zalbetix-" + Guid.NewGuid().ToString("N") + ".dat");
            if (saveFileText != null)
            {
                File.WriteAllText(SaveData.savePath, saveFileText);
            }
            player = new Player();
        }

        protected Scene scene
        {
            get { return player.scene; }
        }

        protected GameManager game
        {
            get { return player.scene.game; }
        }

        protected int Blood
        {
            get { return game.bloodSupply.GetCurrent(); }
        }

        protected float Health
        {
            get { return player.Health(); }
        }

        protected string SaveFile
        {
            get { return File.ReadAllText(SaveData.savePath); }
        }

        protected void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Assert.Equal("", player.Run(command));
            }
        }

        /// <summary>The screen point of a world position, as the player's commands take it.</summary>
        protected string At(Vector3 world, float dx = 0f, float dy = 0f)
        {
            Vector3 p = scene.mainCamera.WorldToScreenPoint(world);
            return Mathf.RoundToInt(p.x + dx) + " " + Mathf.RoundToInt(p.y + dy);
        }

        protected void CloseTitle()
        {
            Do("tap 320 600", "wait 1");
        }

        /// <summary>Owns everything with debug key 2, then equips the weapon through the inventory, as a player would.</summary>
        protected void Equip(string storeLabel)
        {
            CloseTitle();
            Do("key 2");
            EquipAgain(storeLabel);
        }

        /// <summary>Equips an owned weapon through the inventory.</summary>
        protected void EquipAgain(string storeLabel)
        {
            Do("press Inventory_Button", "wait 0.5", "press " + storeLabel.Replace(' ', '_'), "press Inventory_Button", "wait 0.5");
        }

        /// <summary>A sound whose clip name starts with the given text is playing.</summary>
        protected static bool Playing(string clip)
        {
            return Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name.StartsWith(clip));
        }

        /// <summary>A particle effect whose name starts with the given text is playing.</summary>
        protected static bool Effect(string name)
        {
            return Array.Exists(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(), effect => effect.isPlaying && effect.name.StartsWith(name));
        }

        public void Dispose()
        {
            File.Delete(SaveData.savePath);
        }
    }
}
