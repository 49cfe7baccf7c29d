/*
 * Builds the example scene entirely in code and wires each new object into the shared `game`,
 * `character`, `damage` and `expressions` fields. `CreateScreen` sets up the main camera with its
 * screen-bound walls, a colour overlay and a second viewport camera. `CreateManagers` adds one
 * object per manager under a "Managers" parent. `CreateCharacter` assembles a figure of pinned
 * body parts with injury sprites, faces and damage settings, using `Part` for each limb.
 * `CreateBackgrounds` fills a `BackgroundData` with three background prefabs, each carrying a
 * store entry from `Store`.
 */
using UnityEngine;
using ZalbeTix.Character;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

namespace ZalbeTix.Example
{
    public partial class Scene
    {
        void CreateScreen()
        {
            // Unity cameras look along +z, so z -10 keeps this camera in front of the backgrounds
            // placed at z 5 and of objects left at z 0.
            GameObject cam = Obj("Main Camera", root.transform, 0f, 0f, -10f);
            // The MainCamera tag is what makes this the camera returned by Camera.main.
            cam.tag = "MainCamera";
            mainCamera = Add<Camera>(cam);
            // Orthographic size is half the visible height, so the view is 5.5296 units tall, from
            // y -2.7648 to 2.7648.
            mainCamera.orthographicSize = 2.7648f;

            ScreenBounds bounds = Add<ScreenBounds>(cam);
            bounds.playableAreaTopLeftMarker = Obj("Playable Area Top Left", root.transform).transform;
            bounds.top = Box(Obj("Wall Top", root.transform), 1f, 1f);
            bounds.bottom = Box(Obj("Wall Bottom", root.transform), 1f, 1f);
            bounds.left = Box(Obj("Wall Left", root.transform), 1f, 1f);
            bounds.right = Box(Obj("Wall Right", root.transform), 1f, 1f);
            game.screenBounds = bounds;

            // The overlay is a child of the camera and sits 1 unit in front of it, so it stays
            // over the whole view wherever the camera moves.
            SpriteRenderer overlay = SpriteObj("Color Overlay", cam.transform, 0f, 0f);
            overlay.transform.localPosition = new Vector3(0f, 0f, 1f);
            // It starts fully transparent, so it tints nothing until its colour is changed.
            overlay.color = Color.clear;
            game.colorOverlay = Add<ColorOverlay>(overlay.gameObject);

            GameObject viewCam = Obj("Viewport Camera", root.transform, 0f, 0f, -10f);
            viewportCamera = Add<Camera>(viewCam);
            UIViewport viewport = Add<UIViewport>(viewCam);
            viewport.sourceCamera = mainCamera;
            // The markers frame a strip from y 2.7648, the main view's top edge, down to 1.3824.
            // That is the top quarter of the 5.5296-unit height, and it is 3.6864 units wide.
            viewport.topLeft = Obj("Viewport Top Left", root.transform, -1.8432f, 2.7648f).transform;
            viewport.bottomRight = Obj("Viewport Bottom Right", root.transform, 1.8432f, 1.3824f).transform;
        }

        void CreateManagers()
        {
            Transform managers = Obj("Managers", root.transform).transform;
            game.saveGameManager = Add<SaveGameManager>(Obj("SaveGameManager", managers));
            game.bloodSupply = Add<BloodSupply>(Obj("BloodSupply", managers));
            game.inputManager = Add<InputManager>(Obj("InputManager", managers));
            game.audioManager = Add<AudioManager>(Obj("AudioManager", managers));
            game.timeManager = Add<TimeManager>(Obj("TimeManager", managers));
            game.timeManager.slowFixedTimeScale = 0.005f;
            game.sfxPlayer = Add<SFXPlayer>(Obj("SFXPlayer", managers));

            BackgroundManager backgrounds = Add<BackgroundManager>(Obj("BackgroundManager", managers));
            // At z 5 the backgrounds lie behind everything at z 0 as seen from the camera at z
            // -10.
            backgrounds.backgroundParent = Obj("Backgrounds", root.transform, 0f, 0f, 5f).transform;
            backgrounds.fadeInDuration = 0.5f;
            backgrounds.fadeOutDuration = 0.5f;
            backgrounds.fadeLerpCurve = Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
            game.backgroundManager = backgrounds;

            GameObject music = Obj("MusicManager", managers);
            game.musicManager = Add<MusicManager>(music);
            game.musicManager.currentSource = Add<AudioSource>(music);
            game.musicManager.fadingFromSource = Add<AudioSource>(music);
            // Both sources loop, so whichever one holds a track keeps repeating it until it is
            // changed.
            game.musicManager.currentSource.loop = game.musicManager.fadingFromSource.loop = true;
            game.musicManager.titleScreenMusic = Clip("Title Music", 60f);
            game.musicManager.fadeDuration = 1f;

            EffectsManager effects = Add<EffectsManager>(Obj("EffectsManager", managers));
            // The three splat pools differ only in name; each gets its own prefab from `Pool`.
            effects.tinySplat = Pool("Tiny Splat", effects.transform);
            effects.smallSplat = Pool("Small Splat", effects.transform);
            effects.largeSplat = Pool("Large Splat", effects.transform);
            // The damage overlay hangs under `root`, not under "Managers", and its patch prefab is
            // kept under `prefabs`.
            effects.damageOverlay = Add<BloodSplatterDamageOverlay>(Obj("Damage Overlay", root.transform));
            effects.damageOverlay.patchSizeMin = 0.5f;
            effects.damageOverlay.patchSizeMax = 1f;
            effects.damageOverlay.patchOffset = -0.3f;
            effects.damageOverlay.patchPrefab = SpriteObj("Blood Patch", prefabs.transform).gameObject;
            game.effectsManager = effects;

            WeaponManager weapons = Add<WeaponManager>(Obj("WeaponManager", managers));
            weapons.weaponRoot = weapons.transform;
            game.weaponManager = weapons;
        }

        /// <summary>
        /// Wraps one effect prefab in a pool object named "&lt;name&gt; Pool" and caps it at 5
        /// effects. The prefab itself is built under `prefabs`, not under the pool.
        /// </summary>
        EffectPool Pool(string name, Transform parent)
        {
            EffectPool pool = Add<EffectPool>(Obj(name + " Pool", parent));
            pool.effectPrefab = Particles(name, prefabs.transform, 0.5f, false).gameObject;
            pool.maxEffects = 5;
            return pool;
        }

        void CreateCharacter()
        {
            GameObject figure = Obj("Character", root.transform);
            character = Add<CharacterManager>(figure);
            damage = Add<DamageManager>(figure);
            expressions = Add<ExpressionManager>(figure);
            game.character = character;
            // The mask holds only the parts layer. For example, layer 8 gives 1 << 8 = 256,
            // matching the layer that `Part` puts every limb on.
            character.characterPartsExistOn = 1 << PartsLayer;
            character.standForce = 3f;
            character.standTime = 1f;
            character.standRamp = Curve(0f, 0f, 1f, 1f);

            // The body spans y 0.8 to 1.6 and the head spans 1.625 to 2.075.
            Rigidbody2D body = Part("Body", figure.transform, 0f, 1.2f, 0.5f, 0.8f, out character.body);
            character.centreOfMass = Obj("Centre Of Mass", body.transform).transform;
            Rigidbody2D head = Part("Head", figure.transform, 0f, 1.85f, 0.45f, 0.45f, out character.head);
            // Each pair of offsets, added to the two parts' starting centres, lands on one point.
            // Here (0, 1.85) + (0, -0.25) and (0, 1.2) + (0, 0.4) both give (0, 1.6), so every
            // joint starts unstretched.
            Pin(head, body, new Vector2(0f, -0.25f), new Vector2(0f, 0.4f));
            // The input zone is 0.6 square around the 0.45 head at the same centre, with zero
            // offsets. It follows the head while giving a larger target.
            Pin(Part("Head Input Zone", figure.transform, 0f, 1.85f, 0.6f, 0.6f, out character.headInputZone), head, Vector2.zero, Vector2.zero);
            Pin(Part("Arm Left", figure.transform, -0.35f, 1.2f, 0.15f, 0.6f, out character.armLeft), body, new Vector2(0f, 0.3f), new Vector2(-0.35f, 0.3f));
            Pin(Part("Arm Right", figure.transform, 0.35f, 1.2f, 0.15f, 0.6f, out character.armRight), body, new Vector2(0f, 0.3f), new Vector2(0.35f, 0.3f));
            // Joints pull one way only, so the figure hangs from its left leg, which stands on the floor.
            Rigidbody2D legLeft = Part("Leg Left", figure.transform, -0.12f, 0.4f, 0.2f, 0.8f, out character.legLeft);
            Pin(body, legLeft, new Vector2(-0.12f, -0.4f), new Vector2(0f, 0.4f));
            Pin(Part("Leg Right", figure.transform, 0.12f, 0.4f, 0.2f, 0.8f, out character.legRight), body, new Vector2(0f, 0.4f), new Vector2(0.12f, -0.4f));

            // Injury sprites on the parts, all chosen so that the share shown follows the health lost.
            Collider2D[] injured = { character.body, character.head, character.armLeft, character.armRight, character.legLeft, character.legRight, character.body, character.head };
            for (int i = 0; i < injured.Length; i++)
            {
                // The x offset spreads the sprites from -0.2 at i = 0 to 0.15 at i = 7.
                Add<InjurySprite>(SpriteObj("Injury " + i, injured[i].transform, 0.05f * i - 0.2f, 0f).gameObject);
            }

            // Faces and eyes.
            Transform face = Obj("Face", head.transform).transform;
            expressions.normalSet = new[] { SpriteObj("Mouth Normal", face).gameObject };
            expressions.shockedSet = new[] { SpriteObj("Mouth Shocked", face).gameObject };
            expressions.deadSet = new[] { SpriteObj("Eyes Dead", face).gameObject, SpriteObj("Mouth Dead", face).gameObject };
            GameObject eyes = Obj("Eyes", face);
            // The alive set is the single "Eyes" parent, so showing or hiding it covers both the
            // open and the closed eyes.
            expressions.aliveSet = new[] { eyes };
            expressions.eyesOpen = SpriteObj("Eyes Open", eyes.transform).gameObject;
            expressions.eyesClosed = SpriteObj("Eyes Closed", eyes.transform).gameObject;
            // Only the normal mouth and open eyes start visible; the closed eyes, the shocked
            // mouth and both dead sprites start hidden.
            expressions.eyesClosed.SetActive(false);
            expressions.shockedSet[0].SetActive(false);
            expressions.deadSet[0].SetActive(false);
            expressions.deadSet[1].SetActive(false);
            expressions.blinkCooldownMin = 2f;
            expressions.blinkCooldownMax = 4f;
            expressions.blinkHoldDuration = 0.2f;
            expressions.shockHoldMin = 0.5f;
            expressions.shockHoldMax = 0.8f;

            damage.damageOnImpact = 5f;
            damage.impactCooldown = 1.5f;
            damage.impactForceBloodThreshold = 3f;
            damage.bloodEarnedOnImpact = 5;
            damage.healthMax = 100f;
            damage.sfxOnDeath = Sfx("Death");
            damage.deathFlashColor = Color.red;
            damage.deathFlashLerpCurve = Curve(0f, 1f, 1f, 0f);
            damage.deathFlashDuration = 0.5f;
            damage.bloodRewardOnDeath = 100;
            damage.sfxOnImpact = new[] { Sfx("Impact 1"), Sfx("Impact 2") };
            damage.sfxOnTakeDamage = new[] { Sfx("Ouch 1"), Sfx("Ouch 2") };
            damage.sfxDamageCooldown = 0.3f;
            damage.resetCooldown = 2f;
            damage.resetCooldownAfterLastDamage = 1f;
            damage.deathEffect = Particles("Death Effect", body.transform, 1f, false);
            damage.timeScaleShiftDuration = 1.5f;
            damage.timeScaleShiftCurve = Curve(0f, 0.2f, 0.7f, 0.2f, 1f, 1f);
            damage.duckMusicDuration = 1.5f;
            damage.duckMusicVolumeCurve = Curve(0f, 0.2f, 1f, 1f);
            // The soft maximum equals the 8 injury sprites created above.
            damage.shownInjuriesSoftMax = injured.Length;
        }

        /// <summary>One body part: collider and body on the parts layer, impact watcher and BodyPart marker.</summary>
        Rigidbody2D Part(string name, Transform figure, float x, float y, float width, float height, out Collider2D collider)
        {
            // This order matters: `damage` must already hold the `DamageManager` when
            // `ImpactWatcher` is added. `CreateCharacter` adds that component before its first
            // `Part` call; calling `Part` earlier would give every watcher a null manager.
            GameObject go = SpriteObj(name, figure, x, y).gameObject;
            // The layer must match `characterPartsExistOn`, which holds only `PartsLayer`.
            go.layer = PartsLayer;
            collider = Box(go, width, height);
            Rigidbody2D body = Body(go);
            Add<ImpactWatcher>(go).damageManager = damage;
            Add<BodyPart>(go);
            return body;
        }

        /// <summary>
        /// Replaces `data.backgrounds` with one entry per name. `tints` is indexed by the same i,
        /// so it needs at least as many entries as `names`.
        /// </summary>
        void CreateBackgrounds(BackgroundData data)
        {
            string[] names = { "Alley", "Forest", "Moon" };
            Color[] tints = { Color.white, new Color(0.7f, 0.9f, 0.7f), new Color(0.7f, 0.7f, 1f) };
            data.backgrounds = new Background[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject prefab = Obj(names[i] + " Background", prefabs.transform);
                SpriteObj(names[i] + " Backdrop", prefab.transform);
                BackgroundBehaviour behaviour = Add<BackgroundBehaviour>(prefab);
                behaviour.music = Clip(names[i] + " Music", 60f);
                behaviour.objectTintColor = tints[i];
                // Costs come out as 150 * i: Alley 0, Forest 150, Moon 300. Each entry's name is
                // the same as its prefab's name.
                data.backgrounds[i] = new Background { name = names[i] + " Background", prefab = prefab, storeData = Store(names[i], 150 * i) };
            }
        }

        /// <summary>Store entry: label (also the stock button's name), store sprite, equip sound and cost.</summary>
        StoreData Store(string label, int cost)
        {
            // One label names the store sprite, the equip sound and the store entry, so the three
            // always share a name.
            GameObject sprite = UIObj(label + " Store Sprite", prefabs.transform, 0f, 10f);
            Add<UISprite>(sprite);
            return new StoreData { storeLabelString = label, storeSpritePrefab = sprite, sfxEquip = Sfx(label + " Equip"), bloodCost = cost };
        }
    }
}
