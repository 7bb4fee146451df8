// The engine's part that a saved scene plays: builds the scene the scripts expect, with blank
// placeholder art (unit cubes, plain materials, empty sounds), sets the serialized fields and the
// inspector bindings, then activates it and runs the first frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using LorreNix.Parameters;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene tree in code and returns its root after one frame has run. Build clears
/// the previous scene through FrameLoop.Reset and keeps the root inactive while it works. It
/// attaches behaviours through Add and fills their private fields through Set, so no Awake runs
/// before its fields are in place. Objects that later fields point to (pools, prefabs, banner
/// parts) are made before the component holding them, which is why some manager objects are created
/// early but get their components late. Prefab templates live under a Prefabs node that stays
/// inactive, and every cube shares one mesh and one material.
/// </summary>
public static class SessionScene
{
    /// <summary>
    /// Every Cube shares this mesh. 36 indices is the count for a cube's 12 triangles (6 faces × 2
    /// × 3), and bounds of size one centred on the origin make it a unit cube. Each cube's real
    /// size therefore comes only from its localScale; for example, the Basket spans 0.6 × 0.5 ×
    /// 0.8.
    /// </summary>
    private static readonly Mesh _cube = new Mesh { name = "Cube", triangles = new int[36], bounds = new Bounds(Vector3.zero, Vector3.one) };
    /// <summary>
    /// One material instance for every Cube renderer; only the three sign materials given to
    /// WorldManager are separate.
    /// </summary>
    private static readonly Material _plain = new Material { name = "Plain" };

    public static GameObject Build()
    {
        // Reset destroys every GameObject left from an earlier Build and sets the clock and held
        // keys back, so Build can run again. It must come before any Node, or the new objects
        // would be destroyed with the old ones.
        FrameLoop.Reset();
        GameObject root = Node("Scene", null);
        // The root stays inactive until the end because AddComponent only awakes a behaviour whose
        // object is active in the hierarchy. Every Awake therefore waits until after Add has set
        // its fields, and all of them run at the SetActive(true) below.
        root.SetActive(false);

        GameObject player = Node("Player", root);
        // The cart is a child of the player, 0.5 ahead on z, so it moves with the player's
        // transform.
        GameObject cart = Node("Cart", player, 0f, 0f, 0.5f);
        Cube("Basket", cart, new Vector3(0f, 0.5f, 0.3f), new Vector3(0.6f, 0.5f, 0.8f));
        GameObject scaler = Cube("Scaler", cart, new Vector3(0f, 0.8f, -0.1f), new Vector3(0.05f, 0.1f, 0.05f));
        GameObject handle = Cube("Handle", cart, new Vector3(0f, 1f, -0.1f), new Vector3(0.6f, 0.05f, 0.05f));
        Add<CartScaler>(cart, "_scaler", scaler, "_handle", handle);
        // The camera sits 1.6 above the player's origin; the component is handed to
        // PlayerController on the next line.
        Camera mainCamera = Node("Main Camera", player, 0f, 1.6f, 0f).AddComponent<Camera>();
        PlayerController playerController = Add<PlayerController>(player, "_playerCart", cart, "_mainCamera", mainCamera);

        // gameManager and playerController are kept in locals because the keyboard shortcuts at
        // the end bind to their instance methods.
        GameManager gameManager = Add<GameManager>(Node("Game Manager", root));
        // These two objects get their components only further down, once the pools, prefabs and
        // banner parts their fields refer to exist.
        GameObject worldManager = Node("World Manager", root);
        GameObject checkpointsManager = Node("Checkpoints Manager", root);
        Add<CoroutineManager>(Node("Coroutine Manager", root));
        Add<GPV3Integration>(Node("Patient Manager Link", root));
        Add<Results>(Node("Results", root));
        Add<Variables>(Node("Variables", root));
        GameObject panel = Node("Panel", root);
        GameObject inputs = Node("Inputs", root);
        GameObject recenter = Node("Recenter", root);
        Add<AutoRecenter>(recenter);
        Add<SteamVR_Recenter>(recenter);

        // The entry sits 5 behind the origin on z, and its desk and trolley rows go a further 1
        // back (see Tiles).
        GameObject entry = Node("Entry", root, 0f, 0f, -5f);
        Cube("Doors", entry, Vector3.zero, new Vector3(3f, 2.5f, 0.2f));
        Tiles("Cash Desks", entry, 3);
        Tiles("Trolleys", entry, 2);
        // ObjectFilter is given only the entry to scan, as a one-item list.
        Add<ObjectFilter>(Node("Object Filter", root), "_parentsToScan", new List<GameObject> { entry });

        GameObject prefabs = Node("Prefabs", root);
        // Prefabs is turned off before anything is put under it and never turned back on.
        // AwakeTree stops here, so the region, chunk, obstacle and checkpoint behaviours never
        // Awake or Start; they only serve as templates for WorldManager and the pools.
        prefabs.SetActive(false);
        GameObject region = Node("Region", prefabs);
        Add<Region>(region, "_chunksParent", Node("Chunks", region), "_obstaclesParent", Node("Obstacles", region));
        GameObject chunk = BuildChunk(prefabs);
        GameObject obstacle = Node("Obstacle", prefabs);
        Cube("Box", obstacle, new Vector3(0f, 0.4f, 0f), new Vector3(0.5f, 0.8f, 0.5f));
        GameObject checkpoint = BuildCheckpoint(prefabs);
        GameObject warningSign = Cube("Warning Sign", prefabs, Vector3.zero, new Vector3(0.3f, 0.3f, 0.05f));
        GameObject farPlane = Cube("Far Plane", prefabs, Vector3.zero, new Vector3(20f, 10f, 0.1f));

        // Chunk pool: minimum 3, initial 14, with the chunk prefab as its only choice. The
        // obstacle pool below uses 3 and 12.
        PoolManager chunksPool = Add<PoolManager>(Node("Chunks Pool", worldManager),
            "_instanceType", InstanceType.Chunk, "_minimumPoolSize", 3, "_initialPoolSize", 14, "_choices", new[] { chunk });
        PoolManager obstaclesPool = Add<PoolManager>(Node("Obstacles Pool", worldManager),
            "_instanceType", InstanceType.Obstacle, "_minimumPoolSize", 3, "_initialPoolSize", 12, "_choices", new[] { obstacle });
        // WorldManager is added last on its object, after both pools exist; the three sign
        // materials carry only names.
        Add<WorldManager>(worldManager, "_chunksPoolManager", chunksPool, "_obstaclesPoolManager", obstaclesPool,
            "_supermarketEntry", entry, "_regionPrefab", region, "_checkpointPrefab", checkpoint, "_warningSignPrefab", warningSign,
            "_farPlanePrefab", farPlane, "_signMaterials", new[] { new Material { name = "Dairy" }, new Material { name = "Bakery" }, new Material { name = "Drinks" } });

        // The banner parts sit at y = -100, away from the aisle around the origin. The text is at
        // z 0, the disabled camera 1 unit in front of it, and the 2 × 0.5 background 0.1 behind
        // it.
        GameObject bannerText = Node("Banner Text", checkpointsManager, 0f, -100f, 0f);
        Camera bannerCamera = Node("Banner Camera", checkpointsManager, 0f, -100f, -1f).AddComponent<Camera>();
        bannerCamera.enabled = false;
        // The 512 × 128 render texture has the background's 4:1 ratio (2 / 0.5), and the 0 asks
        // for no depth buffer.
        Add<CheckpointsManager>(checkpointsManager, "_bannerBackground", Cube("Banner Background", checkpointsManager, new Vector3(0f, -100f, 0.1f), new Vector3(2f, 0.5f, 0.01f)),
            "_renderText", bannerText.AddComponent<TextMeshPro>(), "_renderTexture", new RenderTexture(512, 128, 0), "_textureCapturerCamera", bannerCamera);

        BuildPanel(panel);
        // The method groups convert to UnityAction here, so each key calls the gameManager or
        // playerController instance built above.
        Add<ProjectInputsManager>(inputs, "_keyboardEvents", new List<KeyboardEvent>
        {
            Shortcut("Pause switch", KeyCode.Space, gameManager.SwitchPauseState),
            Shortcut("Urgency stop", KeyCode.Escape, gameManager.UrgencyStop),
            Shortcut("Speed up", KeyCode.UpArrow, playerController.IncreasePlayerSpeed),
            Shortcut("Speed down", KeyCode.DownArrow, playerController.DecreasePlayerSpeed),
        });

        // Activating the root awakes every behaviour in the active tree, the components of an
        // object before its children, and skips the whole Prefabs branch.
        root.SetActive(true);
        // One Step runs Start on everything just awoken, then the first Update and LateUpdate, so
        // the caller gets a scene whose Time.time is already 1/60.
        FrameLoop.Step();
        return root;
    }

    /// <summary>
    /// The chunk is 10 long on z: the floor and ceiling tiles are centred at z 5 with depth 10,
    /// covering 0 to 10. This matches the _chunkLength of 10 given to Chunk at the end.
    /// </summary>
    private static GameObject BuildChunk(GameObject prefabs)
    {
        GameObject chunk = Node("Chunk", prefabs);
        GameObject floor = Node("Floor", chunk);
        Cube("Floor Tile", floor, new Vector3(0f, -0.05f, 5f), new Vector3(3f, 0.1f, 10f));
        GameObject ceiling = Node("Ceiling", chunk);
        Cube("Ceiling Tile", ceiling, new Vector3(0f, 3f, 5f), new Vector3(3f, 0.1f, 10f));
        GameObject lights = Node("Lights", chunk);
        Cube("Light", lights, new Vector3(0f, 2.9f, 5f), new Vector3(0.5f, 0.05f, 1f));
        GameObject vents = Node("Vents", chunk);
        Cube("Vent", vents, new Vector3(0f, 2.95f, 2f), new Vector3(0.3f, 0.05f, 0.3f));
        GameObject sectionSigns = Node("Section Signs", chunk);
        // Section and discount signs get a Canvas on the cube itself, not on a child.
        Cube("Section Sign", sectionSigns, new Vector3(0f, 2.5f, 5f), new Vector3(1f, 0.3f, 0.05f)).AddComponent<Canvas>();
        GameObject articles = Node("Articles", chunk);
        // Articles alternate sides along the chunk: even i goes to x -1.3 and odd i to 1.3, one
        // per unit of z from 1 to 8. For example, i = 3 gives Article 4 at (1.3, 1, 4).
        for (int i = 0; i < 8; i++)
        {
            Cube($"Article {i + 1}", articles, new Vector3(i % 2 == 0 ? -1.3f : 1.3f, 1f, 1f + i), new Vector3(0.3f, 0.3f, 0.3f));
        }
        GameObject discountSigns = Node("Discount Signs", chunk);
        for (int i = 0; i < 2; i++)
        {
            Cube($"Discount Sign {i + 1}", discountSigns, new Vector3(i == 0 ? -1.3f : 1.3f, 1.5f, 4f), new Vector3(0.2f, 0.1f, 0.01f)).AddComponent<Canvas>();
        }
        GameObject details = Node("Details", chunk);
        Cube("Detail", details, new Vector3(1.4f, 0.2f, 7f), new Vector3(0.2f, 0.2f, 0.2f));
        GameObject shelves = Node("Shelves", chunk);
        // Three identical shelf cubes named LOD0 to LOD2 share one spot and size; LODComponent is
        // added to their parent only after all three exist.
        for (int level = 0; level < 3; level++)
        {
            Cube($"Shelves LOD{level}", shelves, new Vector3(0f, 1f, 5f), new Vector3(3.2f, 2f, 10f));
        }
        Add<LODComponent>(shelves);
        Add<RandomSignInitializer>(Cube("Sign", chunk, new Vector3(0f, 2.2f, 9f), new Vector3(1f, 0.4f, 0.05f)));
        Add<Chunk>(chunk, "_chunkLength", 10, "_floorParent", floor, "_ceilingParent", ceiling, "_lightsParent", lights, "_ventsParent", vents,
            "_sectionSignsParent", sectionSigns, "_articlesParent", articles, "_discountsSignsParent", discountSigns, "_detailsParent", details);
        // The LOD distances are plain numbers in increasing order: 20, 40 and 70.
        Add<LODManager>(chunk, "_lod0", 20, "_lod1", 40, "_lod2", 70);
        return chunk;
    }

    private static GameObject BuildCheckpoint(GameObject prefabs)
    {
        GameObject checkpoint = Node("Checkpoint", prefabs);
        GameObject confettis = Node("Confettis", checkpoint);
        // Two confetti emitters sit 1.2 either side of the checkpoint's centre, both under
        // Confettis, which becomes _CPSParent.
        Node("Confettis Left", confettis, -1.2f, 0f, 0f).AddComponent<ParticleSystem>();
        Node("Confettis Right", confettis, 1.2f, 0f, 0f).AddComponent<ParticleSystem>();
        // The banner hangs 2.5 up under its holder; its Cloth starts disabled and a
        // SkinnedMeshRenderer is added beside it.
        GameObject banner = Node("Banner", Node("Banner Holder", checkpoint, 0f, 2.5f, 0f));
        banner.AddComponent<Cloth>().enabled = false;
        banner.AddComponent<SkinnedMeshRenderer>();
        // Single sounds take element 0 of a one-clip list from Sounds. The glowing zone and ground
        // are both 3 wide, with depths 1 and 2.
        Add<Checkpoint>(checkpoint, "_CPSParent", confettis, "_banner", banner,
            "_glowingZone", Cube("Glowing Zone", checkpoint, Vector3.zero, new Vector3(3f, 0.01f, 1f)),
            "_ground", Cube("Ground", checkpoint, Vector3.zero, new Vector3(3f, 0.01f, 2f)),
            "_bannerReleaseSounds", Sounds("Banner Release", 2), "_confettisLaunchingSound", Sounds("Confettis Launch", 1)[0],
            "_confettisExplosionSound", Sounds("Confettis Explosion", 2), "_checkpointPassedSound", Sounds("Checkpoint Passed", 1)[0]);
        checkpoint.AddComponent<Animator>();
        return checkpoint;
    }

    private static void BuildPanel(GameObject panel)
    {
        // Each control is stored on the same ProjectUIManager as it is made, so every slider and
        // toggle listener closes over this ui. Labels and buttons go into private fields through
        // Set.
        ProjectUIManager ui = panel.AddComponent<ProjectUIManager>();
        ui.SpeedSlider = SliderBlock(panel, ui, "Speed", 0f, 10f, 1f, 3f, Parameter.Suffixe.VITESSE_KM_H, "F0");
        ui.ShowCartToggle = Toggle(panel, ui, "Cart", true);
        ui.CartHeightSlider = SliderBlock(panel, ui, "Cart Height", 80f, 140f, 1f, 100f, Parameter.Suffixe.DISTANCE_CM, "F0");
        ui.ActivateObstaclesToggle = Toggle(panel, ui, "Obstacles", true);
        ui.ObstacleSpacingSlider = SliderBlock(panel, ui, "Obstacle Spacing", 5f, 50f, 1f, 10f, Parameter.Suffixe.DISTANCE_M, "F0");
        ui.ShelfFillingSlider = SliderBlock(panel, ui, "Shelf Filling", 0f, 100f, 1f, 100f, Parameter.Suffixe.PERCENTAGE, "F0");
        // Tiles Scale is the one fractional setting: step 0.5 gives a slider range of 1 to 6 with
        // value 2, shown with one decimal by F1.
        ui.TilesScaleSlider = SliderBlock(panel, ui, "Tiles Scale", 0.5f, 3f, 0.5f, 1f, Parameter.Suffixe.NONE, "F1");
        ui.SimplifiedEnvironmentToggle = Toggle(panel, ui, "Simplified Environment", false);
        Set(ui, "_startButton", Node("Start Button", panel), "_pauseButton", Node("Pause Button", panel),
            "_sessionTimeGameObject", Label(panel, "Session Time", "00:00"), "_traveledDistanceGameObject", Label(panel, "Traveled Distance", "0"),
            "_averageSpeedGameObject", Label(panel, "Average Speed", "0.0"), "_passedCheckpointsGameObject", Label(panel, "Checkpoints", "0"),
            "_avoidedObstaclesGameObject", Label(panel, "Avoided Obstacles", "0/0"),
            "_sessionTimeLabel", Label(panel, "Session Time Label", "Session time"), "_remainingTimeLabel", Label(panel, "Remaining Time Label", "Remaining time"));
    }

    /// <summary>
    /// The UI slider holds the range and value in steps, as a saved scene holds them.
    /// </summary>
    private static SliderBlockV2 SliderBlock(GameObject panel, ProjectUIManager ui, string name, float min, float max, float step, float value, Parameter.Suffixe suffixe, string format)
    {
        GameObject block = Node(name, panel);
        Slider slider = Node("Slider", block).AddComponent<Slider>();
        // With whole numbers on, one slider unit stands for one step.
        slider.wholeNumbers = true;
        // The range is divided by step: Cart Height 80–140 at step 1 stays 80–140, while Tiles
        // Scale 0.5–3 at step 0.5 becomes 1–6. The value is set last so the Slider clamps it to
        // the final range rather than the default 0 to 1.
        slider.maxValue = max / step;
        slider.minValue = min / step;
        slider.value = value / step;
        // SliderBlockV2 gets the range and value in real units, alongside the slider that holds
        // them in steps.
        SliderBlockV2 sliderBlock = Add<SliderBlockV2>(block, "min", min, "max", max, "value", value, "discreteStep", step, "suffixe", suffixe,
            "format", format, "slider_AttachedSlider", slider, "text_AttachedText", Node("Value", block).AddComponent<Text>());
        // Any change, whatever its value, marks the panel for validation; the toggles below do the
        // same.
        sliderBlock.OnValueChanged.AddListener(_ => ui.SetToValidate());
        return sliderBlock;
    }

    private static Toggle Toggle(GameObject panel, ProjectUIManager ui, string name, bool isOn)
    {
        Toggle toggle = Node(name, panel).AddComponent<Toggle>();
        toggle.isOn = isOn;
        toggle.onValueChanged.AddListener(_ => ui.SetToValidate());
        return toggle;
    }

    private static GameObject Label(GameObject panel, string name, string text)
    {
        GameObject label = Node(name, panel);
        label.AddComponent<Text>().text = text;
        return label;
    }

    /// <summary>
    /// Each shortcut has exactly one activation key and a fresh UnityEvent holding a single
    /// listener.
    /// </summary>
    private static KeyboardEvent Shortcut(string name, KeyCode key, UnityAction method)
    {
        UnityEvent methods = new UnityEvent();
        methods.AddListener(method);
        return new KeyboardEvent { Name = name, ActivationKeys = new List<KeyCode> { key }, MethodsToExecute = methods };
    }

    /// <summary>
    /// Clips are numbered from 1 and hold no audio data: Sounds("Banner Release", 2) gives Banner
    /// Release 1 and Banner Release 2.
    /// </summary>
    private static List<AudioClip> Sounds(string name, int count)
    {
        List<AudioClip> sounds = new List<AudioClip>();
        for (int i = 1; i <= count; i++)
        {
            sounds.Add(new AudioClip { name = $"{name} {i}" });
        }
        return sounds;
    }

    /// <summary>
    /// Tiles go at x = i - 1 in a group 1 behind the parent: 3 cash desks land at -1, 0 and 1, and
    /// 2 trolleys at -1 and 0.
    /// </summary>
    private static void Tiles(string name, GameObject parent, int count)
    {
        GameObject group = Node(name, parent, 0f, 0f, -1f);
        for (int i = 0; i < count; i++)
        {
            Cube($"{name} {i + 1}", group, new Vector3(i - 1f, 0.5f, 0f), new Vector3(0.8f, 1f, 0.8f));
        }
    }

    /// <summary>
    /// The position is always local to parent. It is written after parenting, so it overrides the
    /// world position the parent setter keeps; with no parent it is the world position.
    /// </summary>
    private static GameObject Node(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject node = new GameObject(name);
        if (parent != null)
        {
            node.transform.parent = parent.transform;
        }
        node.transform.localPosition = new Vector3(x, y, z);
        return node;
    }

    private static GameObject Cube(string name, GameObject parent, Vector3 position, Vector3 size)
    {
        // The size goes on localScale over the unit mesh, so anything parented to a cube would be
        // scaled with it.
        GameObject cube = Node(name, parent, position.x, position.y, position.z);
        cube.transform.localScale = size;
        cube.AddComponent<MeshFilter>().sharedMesh = _cube;
        cube.AddComponent<MeshRenderer>().material = _plain;
        return cube;
    }

    /// <summary>
    /// Fields are set right after AddComponent. Under the inactive root that is before Awake, but
    /// on an active object Awake would already have run with the default values.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>
    /// Sets serialized fields by name, as the inspector does: name, value, name, value...
    /// </summary>
    public static void Set(object target, params object[] fields)
    {
        // Steps through name-value pairs; an odd count makes the last fields[i + 1] throw
        // IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // The loop walks up BaseType because a DeclaredOnly lookup finds only the fields the
            // type itself declares. Reflection also does not return a base class's private fields
            // through a derived type. The first type that declares the name wins.
            for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField((string)fields[i], BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // A name that no type in the chain declares leaves field null, so this throws
            // NullReferenceException. A value of the wrong type, such as a boxed int for a float
            // field, makes SetValue throw ArgumentException.
            field.SetValue(target, fields[i + 1]);
        }
    }
}
