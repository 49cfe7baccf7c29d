/*
 * Wires the game's scene components together at startup and handles whole-game resets and saving.
 * Awake reads the weapon and background data from gameData and hands this manager to each
 * subsystem's Init, so they can reach one another through its public fields. It then sets up the
 * title screen, background and audio, loads the save data and saves it straight back.
 * ResetGameData wipes progress across blood, weapons, backgrounds, inventory and tutorial, while
 * ResetScene only restores the character and weapons behind a screen flash. Saving also happens
 * when the application pauses or quits.
 */
using UnityEngine;
using ZalbeTix.Data;
using ZalbeTix.Weapons;
using ZalbeTix.Character;
using ZalbeTix.UI;

namespace ZalbeTix
{
    public class GameManager : MonoBehaviour
    {
        // Data components
        public GameObject gameData;
        /// <summary>
        /// Read from gameData in Awake and passed on to the weapon and background managers.
        /// </summary>
        private WeaponData weaponData;
        private BackgroundData backgroundData;

        // Level components
        public SaveGameManager saveGameManager;
        public BackgroundManager backgroundManager;
        public ScreenBounds screenBounds;
        public ColorOverlay colorOverlay;
        public EffectsManager effectsManager;
        public InputManager inputManager;
        public CharacterManager character;
        public WeaponManager weaponManager;
        public BloodSupply bloodSupply;
        public TimeManager timeManager;
        public MusicManager musicManager;
        public SFXPlayer sfxPlayer;
        public TutorialManager tutorialManager;
        public AudioManager audioManager;

        public Inventory inventory;
        public SystemMenu systemMenu;
        public TitleScreen titleScreen;

        // Effects
        public Color onResetFlashColor;
        public AnimationCurve onResetFlashLerpCurve;
        public float onResetFlashDuration = 0.5f;
        
        //
        // - - - - Unity Event Functions - - - - 
        //
        private void Awake()
        {
            // These must be read before the Init calls below, which receive them.
            this.weaponData = this.gameData.GetComponent<WeaponData>();
            this.backgroundData = this.gameData.GetComponent<BackgroundData>();

            this.saveGameManager.Init(this);
            this.backgroundManager.Init(this.backgroundData, this);
            this.screenBounds.Init(this.colorOverlay);
            this.effectsManager.Init(this);
            this.timeManager.Init();
            this.inputManager.Init(this);
            this.character.Init(this);
            this.weaponManager.Init(this, this.weaponData);
            this.bloodSupply.Init();
            this.inventory.Init(this);
            this.systemMenu.Init(this);

            // The title screen and initial background are set before MusicManager.Init. That
            // method picks title music when its own title screen object is active, and otherwise
            // reads the current background's music.
            this.titleScreen.gameObject.SetActive( true );
            this.backgroundManager.ChangeBackgroundTo( this.backgroundManager.initialBackgroundIndex, instantChange: true );
            this.audioManager.Init();
            this.musicManager.Init(backgroundManager);
            this.sfxPlayer.Init();

            // Loading runs after every subsystem is initialised, and the immediate Save then
            // writes the loaded state back out.
            this.saveGameManager.LoadSaveData();
            this.saveGameManager.Save();

            // Initialised after loading, because TutorialManager.Init checks its trigger
            // conditions at once against the current blood and owned weapon count.
            this.tutorialManager.Init(this);
        }

        /// <summary>
        /// Presses are ignored while a time-scale shift is running, so a reset cannot start in the
        /// middle of one.
        /// </summary>
        public void OnResetSceneButtonPress()
        {
            // Debounce:
            if( !this.timeManager.IsPlayingTimeShiftEffect() )
            {
                this.ResetScene();
            }
        }

        /// <summary>
        /// Owned lists are rebuilt to the data's lengths with only index 0 owned, before the
        /// inventory refreshes its owned display. Weapon 0 and background 0 are then selected, the
        /// background with a non-instant change.
        /// </summary>
        public void ResetGameData()
        {
            this.inventory.CloseInventory();
            this.bloodSupply.SetBloodTo( 0 );
            this.weaponManager.ResetOwnedStatus( this.weaponData.weapons.Length );
            this.backgroundManager.ResetOwnedStatus( this.backgroundData.backgrounds.Length );
            this.inventory.UpdateOwnedObjectStatus();
            this.weaponManager.EquipNew( 0 );
            this.backgroundManager.ChangeBackgroundTo( 0, instantChange: false );
            this.inventory.OnDataReset();

            this.tutorialManager.OnDataReset();
        }

        /// <summary>
        /// Resets only the play scene: the flash, the character and each weapon's reset hook (the
        /// axe hides its thrown instances). Owned items and blood are left untouched.
        /// </summary>
        public void ResetScene()
        {
            this.colorOverlay.PlayFlashOverlay( this.onResetFlashColor, this.onResetFlashLerpCurve, this.onResetFlashDuration );
            this.character.ResetCharacter();
            this.weaponManager.OnCharacterReset();
        }

        private void OnApplicationQuit()
        {
            this.saveGameManager.Save();
        }

        /// <summary>
        /// Unity calls this whenever the pause state changes, so with no parameter it saves on both
        /// pausing and resuming.
        /// </summary>
        private void OnApplicationPause()
        {
            this.saveGameManager.Save();
        }
    }
}
