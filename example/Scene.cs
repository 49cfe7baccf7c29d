/*
 * Creates every object the game needs from code, all on one Scene instance that the other partial
 * files also fill. Build resets StandIn and fixes UnityEngine.Random's seed so each build runs the
 * same way. Create then makes the cameras, the GameManager and, through the other partial files,
 * the screen, managers, figure, weapon and background data and the interface. All objects come
 * from the small builders here, which keep names, layers and local positions consistent; Player
 * later finds objects by those names.
 */
using UnityEngine;
using ZalbeTix.Character;
using ZalbeTix.Data;
using ZalbeTix.Weapons;

namespace ZalbeTix.Example
{
    /// <summary>
    /// Builds in code the scene and prefabs that Unity would load: managers, figure, weapons, backgrounds and the
    /// interface, with blank placeholder art and silent clips. The scene is made under an inactive root, which
    /// Build then activates so that GameManager.Awake wires the managers; the prefabs stay under a second one.
    /// </summary>
    public partial class Scene
    {
        public const int PartsLayer = 8;
        /// <summary>
        /// Layer 5 is Unity's built-in UI layer; Player.Press and the interface camera's event mask
        /// both key on it.
        /// </summary>
        public const int InterfaceLayer = 5;
        // The interface lives far from the game world, in pixel units around its own camera.
        static readonly Vector3 InterfaceOrigin = new Vector3(10000f, 0f, 0f);

        /// <summary>
        /// The prefabs root is never activated here, so objects under it do not run Awake or Update
        /// and serve only as templates.
        /// </summary>
        public GameObject root, prefabs;
        public Camera mainCamera, interfaceCamera, viewportCamera;
        public GameManager game;
        public CharacterManager character;
        public DamageManager damage;
        public ExpressionManager expressions;
        public DebugCheats cheats;
        public Transform interfaceRoot;

        /// <summary>
        /// One shared 4 by 4 texture backs every sprite Art makes.
        /// </summary>
        Texture2D blank = new Texture2D(4, 4);

        public static Scene Build()
        {
            StandIn.Reset();
            // Seeding with 1 makes every UnityEngine.Random draw repeat from build to build, so
            // the same commands give the same outcome each run.
            Random.InitState(1);
            var scene = new Scene();
            scene.Create();
            // Activating the root last starts the built objects' Awake calls only after every
            // field has been set.
            scene.root.SetActive(true);
            return scene;
        }

        /// <summary>
        /// The order matters: game.gameData exists before the data components are added to it, and
        /// CreateInterface comes last because it reads game.musicManager, game.weaponManager,
        /// game.backgroundManager, game.bloodSupply and game.saveGameManager.
        /// </summary>
        void Create()
        {
            root = new GameObject("Scene");
            // Deactivating the new root at once makes components added beneath it wait for
            // activation before Awake runs.
            root.SetActive(false);
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            // The interface camera comes first so that UICamera updates before the game's managers.
            GameObject uiCam = Obj("Interface Camera", root.transform, InterfaceOrigin.x, InterfaceOrigin.y, -10f);
            interfaceCamera = Add<Camera>(uiCam);
            // Half the screen height: on a 960 pixel screen an orthographic size of 480 makes one
            // world unit one pixel, matching the interface's pixel positions.
            interfaceCamera.orthographicSize = 480f;
            // The event mask limits UICamera's hits to layer 5, so taps reach interface buttons
            // and not world colliders.
            Add<UICamera>(uiCam).eventReceiverMask = 1 << InterfaceLayer;
            interfaceRoot = Obj("Interface", root.transform, InterfaceOrigin.x, InterfaceOrigin.y).transform;

            game = Add<GameManager>(Obj("GameManager", root.transform));
            game.onResetFlashColor = Color.white;
            // The flash curve falls from 1 at time 0 to 0 at time 1.
            game.onResetFlashLerpCurve = Curve(0f, 1f, 1f, 0f);
            game.onResetFlashDuration = 0.3f;

            CreateScreen();
            CreateManagers();
            CreateCharacter();
            game.gameData = Obj("GameData", root.transform);
            CreateWeapons(Add<WeaponData>(game.gameData));
            CreateBackgrounds(Add<BackgroundData>(game.gameData));
            CreateInterface();
        }

        //
        // - - - - Small builders for the shapes that repeat - - - -
        //
        public static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
        {
            // Local position is set after parenting, so x, y and z are relative to the parent.
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y, z);
            if (parent)
            {
                // Children take their parent's layer, which keeps descendants of interface objects
                // on layer 5; with a null parent the default layer stays.
                go.layer = parent.gameObject.layer;
            }
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        Sprite Art(string name)
        {
            // The rect covers the whole texture with the pivot at its centre; at Sprite.Create's
            // default of 100 pixels per unit each sprite is 0.04 world units wide.
            Sprite sprite = Sprite.Create(blank, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Names are numbered from 0: Arts("Chainsaw Running", 3) gives Chainsaw Running 0, 1 and
        /// 2.
        /// </summary>
        Sprite[] Arts(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Art(name + " " + i);
            }
            return sprites;
        }

        SpriteRenderer SpriteObj(string name, Transform parent, float x = 0f, float y = 0f)
        {
            SpriteRenderer renderer = Add<SpriteRenderer>(Obj(name, parent, x, y));
            renderer.sprite = Art(name);
            return renderer;
        }

        static AudioClip Clip(string name, float seconds)
        {
            // Mono at 8000 samples a second, so the length is the seconds times 8000, rounded: 0.3
            // seconds gives 2400 samples.
            return AudioClip.Create(name, Mathf.RoundToInt(seconds * 8000f), 1, 8000, false);
        }

        static SFXClip Sfx(string name, float seconds = 0.3f)
        {
            // Every effect clip is built with the same three numbers after the clip.
            return new SFXClip(Clip(name, seconds), 1f, 0.05f, 1f);
        }

        static AudioSource Source(GameObject go, string clip, float seconds, bool loop)
        {
            AudioSource source = Add<AudioSource>(go);
            source.clip = Clip(clip, seconds);
            source.loop = loop;
            // Sources do not start on activation; the weapon code decides when they play, and loop
            // only marks whether a started clip repeats.
            source.playOnAwake = false;
            return source;
        }

        static ParticleSystem Particles(string name, Transform parent, float duration, bool loop)
        {
            ParticleSystem particles = Add<ParticleSystem>(Obj(name, parent));
            particles.duration = duration;
            particles.loop = loop;
            return particles;
        }

        static Rigidbody2D Body(GameObject go, float gravityScale = 1f)
        {
            Rigidbody2D body = Add<Rigidbody2D>(go);
            // Weapon roots pass 0 so they do not fall; other callers keep the default of 1.
            body.gravityScale = gravityScale;
            return body;
        }

        static BoxCollider2D Box(GameObject go, float width, float height)
        {
            BoxCollider2D box = Add<BoxCollider2D>(go);
            box.size = new Vector2(width, height);
            return box;
        }

        /// <summary>Holds the body's own anchor on the other body's anchor (a pin of distance 0).</summary>
        static DistanceJoint2D Pin(Rigidbody2D body, Rigidbody2D to, Vector2 anchor, Vector2 connectedAnchor)
        {
            DistanceJoint2D joint = Add<DistanceJoint2D>(body.gameObject);
            joint.connectedBody = to;
            // Each anchor is in its own body's local space, so zero and zero lay the two origins
            // on each other.
            joint.anchor = anchor;
            joint.connectedAnchor = connectedAnchor;
            joint.distance = 0f;
            return joint;
        }

        /// <summary>A curve through (time, value) pairs.</summary>
        static AnimationCurve Curve(params float[] pairs)
        {
            // Values are taken two at a time: Curve(0, 1, 1, 0) gives keys (0, 1) and (1, 0); an
            // odd last number is dropped by the integer division.
            var keys = new Keyframe[pairs.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(pairs[i * 2], pairs[i * 2 + 1]);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>Three blood levels for each renderer, one level per bloodNeededPerLevel.</summary>
        BloodiedSpriteManager Bloodied(int bloodPerLevel, params SpriteRenderer[] renderers)
        {
            // The manager is a plain object, not a component; each renderer gets its own three
            // sprites named after it, blood 0 to 2.
            var manager = new BloodiedSpriteManager { bloodNeededPerLevel = bloodPerLevel, spriteRenderersToUpdate = new BloodiedSpriteManager.SpriteSet[renderers.Length] };
            for (int i = 0; i < renderers.Length; i++)
            {
                manager.spriteRenderersToUpdate[i] = new BloodiedSpriteManager.SpriteSet { spriteToBloody = renderers[i], spriteSet = Arts(renderers[i].name + " blood", 3) };
            }
            return manager;
        }

        //
        // - - - - Interface pieces - - - -
        //
        GameObject UIObj(string name, Transform parent, float x, float y, float z = 0f)
        {
            GameObject go = Obj(name, parent, x, y, z);
            // The layer is forced to 5 even when the parent is elsewhere, such as the scene root,
            // so every interface piece is seen by the interface camera and UICamera.
            go.layer = InterfaceLayer;
            return go;
        }

        UISprite UISpriteObj(string name, Transform parent, float x = 0f, float y = 0f)
        {
            return Add<UISprite>(UIObj(name, parent, x, y));
        }

        UILabel Label(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            UILabel label = Add<UILabel>(UIObj(name, parent, x, y));
            label.text = text;
            // Labels start with a black gradient; Player.Show takes black on a tab label as the
            // plain state.
            label.gradientTop = Color.black;
            label.gradientBottom = Color.black;
            return label;
        }

        /// <summary>A tappable interface object; with a target, a tap calls that method through UIButton.</summary>
        GameObject Button(string name, Transform parent, float x, float y, float width, float height, MonoBehaviour target = null, string method = null)
        {
            // Buttons sit at z -1, one unit nearer the interface camera at z -10 than siblings at
            // 0.
            GameObject go = UIObj(name, parent, x, y, -1f);
            Box(go, width, height);
            // Without a target no UIButton is added; the box still makes the object hittable, and
            // the caller may add a component of its own.
            if (target != null)
            {
                // The handler is named by string, so a renamed method is not caught when
                // compiling.
                Add<UIButton>(go).onClick.Add(new EventDelegate(target, method));
            }
            return go;
        }

        TweenScale Tween(GameObject go, float scale, float duration)
        {
            TweenScale tween = Add<TweenScale>(go);
            // The scale runs from the given factor back to normal: Tween(go, 1.3, 0.3) goes from
            // 1.3 times to 1 over 0.3 seconds.
            tween.from = Vector3.one * scale;
            tween.to = Vector3.one;
            tween.duration = duration;
            return tween;
        }
    }
}
