/*
 * Runs one level scene from setup to the next scene load. Awake reads the level number from the
 * active scene, reuses or creates the persistent UI canvases and sets audio volumes. Start then
 * uses the camera and text references from Awake to work out the time budget, the ground limits
 * and a camera height that fits the window. Each frame, Update counts down the placement time,
 * switches once to the play phase, detects loss or win, saves medals and loads the next or same
 * scene after a delay, while also handling camera and menu keys. Static fields share this state
 * with other scripts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Holds the build index of the active scene, set in Awake, and stays -1 until then. Index 0 is
    /// treated like the main menu when Escape is pressed.
    /// </summary>
    public static int CurrentLevel = -1;
    public GameObject MainMenuPrefab, PlacementDialogPrefab, Canvas2DPrefab, UIOnTopOfUnitsPrefab;
    public GameObject BlockedTextPrefab, AnimatedArrowPrefab;
    /// <summary>
    /// SaveProgress instantiates one of these three prefabs as the victory medal: gold for medal
    /// '1', silver for '2', bronze otherwise.
    /// </summary>
    public GameObject BronzePrefab, SilverPrefab, GoldPrefab;
    /// <summary>
    /// First child of the medal's "Canvas". Update slides its local z down to 0 and then plays a
    /// medal sound.
    /// </summary>
    private Transform MovingMedal;

    /// <summary>
    /// Also marks the phase. Above 0 the placement countdown is running. The first frame at or
    /// below 0 starts play and sets it to exactly -1, which keeps that setup from running again.
    /// </summary>
    public static float TimeLeft;
    private Text LevelEndText, TimeLeftText;
    /// <summary>
    /// Update treats 0 as the win condition and sets it to -1 once the win is handled. Graveyard
    /// levels start at 0 and add the number of zombies they will spawn.
    /// </summary>
    public static int EnemiesLeft;
    /// <summary>
    /// While InventoryOn is true, Update skips all level logic. BlockedPathLoss is reset in Start
    /// and ends the level as a loss when Update sees it set.
    /// </summary>
    public static bool InventoryOn, BlockedPathLoss;
    /// <summary>
    /// Filled in Start only on non-graveyard levels, which is why OnCameraChange reads it only when
    /// IsGraveyardLevel is false.
    /// </summary>
    public static GameObject[] Enemies;
    /// <summary>
    /// Built in Start from the "JumpOverTrap" and "Slime" layers, for other scripts to use in
    /// physics queries.
    /// </summary>
    public static int JumpOverTrapMask;

    /// <summary>
    /// MapScrollBoundary is the width in pixels of the screen-edge strip that scrolls the map:
    /// Screen.width / 60, so 32 px at 1920. The Adapted values keep the last seen sizes so Update
    /// only re-adapts when they change.
    /// </summary>
    private int MapScrollBoundary, AdaptedScreenWidth, AdaptedScreenHeight, AdaptedResolutionWidth;
    /// <summary>
    /// -1 means no scene load is pending. A loss sets it to 4 and a win to 4.5. Update counts it
    /// down and loads a scene once it drops below 0.
    /// </summary>
    private float LoadNextSceneDelay;

    /// <summary>
    /// The scene's starting camera pose, captured in Start and restored by keypad 5.
    /// </summary>
    private Quaternion originalCameraRotationValue;
    private Vector3 originalCameraPosition;

    /// <summary>
    /// Ground up to 24 wide and 14.2 high counts as fitting on screen, so mouse edge scrolling is
    /// only enabled on an axis that exceeds its limit. CameraChangeSpeed is in world units per
    /// second for key-driven moves.
    /// </summary>
    private const float NoScrollGroundWidth = 24f, NoScrollGroundHeight = 14.2f,
        CameraChangeSpeed = 10f;
    /// <summary>
    /// Width and height come from the A* grid, or default to 20×12. The four edge coordinates are
    /// only filled on graveyard levels, for the border lines drawn in OnPostRender.
    /// </summary>
    private float GroundWidth, GroundHeight, GroundLeftXPos, GroundTopZPos, GroundRightXPos, GroundBottomZPos;
    /// <summary>
    /// AudioSources on the 2D canvas, used by position: 0 click, 1 load click, 2 error, 3 to 6
    /// drops, 7 metallic, 8 to 10 bronze, silver and gold medal sounds.
    /// </summary>
    private AudioSource[] AudioClips;

    /// <summary>
    /// True when the scene has no object named "Directional light". Such levels start with no
    /// enemies and spawn zombies once the countdown ends.
    /// </summary>
    public static bool IsGraveyardLevel;
    public GameObject SpawnedEnemyPrefab;
    /// <summary>
    /// SpawnPositions and SpawnsTimeLeft are parallel arrays indexed by spawn number.
    /// EnemiesToSpawn counts down as each zombie appears. KittenTransforms lists the targets the
    /// zombies can be given.
    /// </summary>
    private Vector3[] SpawnPositions;
    private float[] SpawnsTimeLeft;
    private int EnemiesToSpawn;
    private Transform[] KittenTransforms;

    /// <summary>
    /// Set in Awake so Start and other scripts can reach the camera and this instance without
    /// searching.
    /// </summary>
    public static Transform MainCameraTransform;
    public static Camera MainCamera;
    public static Main MainScript;

    /// <summary>
    /// lineMat and LineBorderColor are only created on graveyard levels that have an A* grid, and
    /// are used by OnPostRender.
    /// </summary>
    private Material lineMat;
    private Color LineBorderColor;
    /// <summary>
    /// Height of the graveyard border lines. The zoom code in Update also uses it as the height
    /// change per mouse wheel unit.
    /// </summary>
    private const float LineBorderYPos = 0.3f;

    private void Start()
    {
        // Initiate scripts and game values.
        BlockedPathLoss = false;
        JumpOverTrapMask = LayerMask.GetMask("JumpOverTrap", "Slime");
        // Captured before AdaptToWindowSize can raise or lower the camera, so keypad 5 returns to
        // the pose authored in the scene.
        originalCameraRotationValue = MainCameraTransform.rotation;
        originalCameraPosition = MainCameraTransform.position;
        if (GameObject.Find("Directional light") == null)
        {
            // This is a graveyard testing level. There are no enemies and no need for their calculation.
            IsGraveyardLevel = true;
            // Graveyard levels get a fixed time budget instead of one derived from enemy count:
            // 400 s on level 14, 60 s on level 16, 700 s otherwise.
            switch (CurrentLevel)
            {
                case 14: TimeLeft = 400f; break;
                case 16: TimeLeft = 60f; break;
                default: TimeLeft = 700f; break;
            }
            EnemiesLeft = 0;
        }
        else
        {
            IsGraveyardLevel = false;
            Enemies = GameObject.FindGameObjectsWithTag("Enemy");
            EnemiesLeft = Enemies.Length;
            // 30 s per enemy, doubled after level 10, then clamped to 45 to 400 s. Level 1 is
            // always 400. Examples: 5 enemies on level 12 gives 150, doubled to 300; 1 enemy on
            // level 3 gives 30, raised to 45; 20 enemies gives 600, capped at 400.
            TimeLeft = EnemiesLeft * 30f;
            if (CurrentLevel > 10)
            {
                TimeLeft *= 2f;
            }
            if (TimeLeft > 400f || CurrentLevel == 1)
            {
                TimeLeft = 400f;
            }
            else if (TimeLeft < 45f)
            {
                TimeLeft = 45f;
            }
        }
        // Ground limits are only read for graveyard levels or numbered levels with enemies.
        // Otherwise GroundWidth and GroundHeight stay 0, which counts as small ground for camera
        // scrolling and fitting.
        if (IsGraveyardLevel || (EnemiesLeft != 0 && CurrentLevel > 0))
        {
            // Get the limits of the ground.
            GameObject goAstar = GameObject.Find("A*");
            if (goAstar)
            {
                Grid gridScAstar = goAstar.GetComponent<Grid>();
                GroundWidth = gridScAstar.gridWorldSize.x;
                GroundHeight = gridScAstar.gridWorldSize.y;
                if (IsGraveyardLevel)
                {
                    // Get limits to create a line when zombies are being created in the graveyard.
                    GroundLeftXPos = gridScAstar.GridTransform.position.x - (GroundWidth
                        * 0.5f); 
                    GroundTopZPos = gridScAstar.GridTransform.position.z + (GroundHeight 
                        * 0.5f);
                    GroundRightXPos = GroundLeftXPos + GroundWidth;
                    GroundBottomZPos = GroundTopZPos - GroundHeight;
                    // Create line.
                    Shader shader = Shader.Find("Hidden/Internal-Colored");
                    lineMat = new Material(shader)
                    {
                        hideFlags = HideFlags.HideAndDontSave
                    };
                    lineMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    lineMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    lineMat.SetInt("_Cull", 0);
                    lineMat.SetInt("_ZWrite", 0);
                    LineBorderColor = new Color(0f, 0.9f, 0f, 0.5f);
                }
            }
            else
            {
                // Default size used when the scene has no "A*" object.
                GroundWidth = 20f;
                GroundHeight = 12f;
            }
        }

        // No scene load is pending yet.
        LoadNextSceneDelay = -1;
        // Shows the full starting time once. Update then rewrites it each frame as a truncated
        // integer.
        TimeLeftText.text = "Time left: " + TimeLeft;
        // Seeded at 1920 so AdaptToResolution runs only when the monitor resolution differs. That
        // method just records the current width.
        AdaptedResolutionWidth = 1920;
        if (Screen.currentResolution.width != AdaptedResolutionWidth)
        {
            AdaptToResolution();
        }
        // Runs after Enemies and the ground size are known, because the camera fitting depends on
        // both.
        AdaptToWindowSize();
        SceneFading.instance.StartScene();
        // The flag is cleared right away so the menu overlay is created only on the first load
        // that requested it.
        if (LoadingScreen.ShouldLoadMainMenu)
        {
            // Create a main menu over the game.
            GameObject goMainmenu = Instantiate(MainMenuPrefab);
            goMainmenu.name = "Mainmenu";
            LoadingScreen.ShouldLoadMainMenu = false;
        }
    }
    /// <summary>
    /// Unity calls OnPostRender on scripts attached to a camera after it renders. Here it draws
    /// four world-space line segments at LineBorderYPos that form the rectangle around the
    /// graveyard grid.
    /// </summary>
    private void OnPostRender()
    {
        if (!IsGraveyardLevel)
        {
            return;
        }
        // Push and pop keep the projection change from affecting later GL drawing.
        GL.PushMatrix();
        GL.LoadProjectionMatrix(MainCamera.projectionMatrix);
        lineMat.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Color(LineBorderColor);
        GL.Vertex3(GroundLeftXPos, LineBorderYPos, GroundTopZPos);
        GL.Vertex3(GroundRightXPos, LineBorderYPos, GroundTopZPos);
        GL.End();
        GL.Begin(GL.LINES);
        GL.Color(LineBorderColor);
        GL.Vertex3(GroundLeftXPos, LineBorderYPos, GroundBottomZPos);
        GL.Vertex3(GroundRightXPos, LineBorderYPos, GroundBottomZPos);
        GL.End();
        GL.Begin(GL.LINES);
        GL.Color(LineBorderColor);
        GL.Vertex3(GroundLeftXPos, LineBorderYPos, GroundTopZPos);
        GL.Vertex3(GroundLeftXPos, LineBorderYPos, GroundBottomZPos);
        GL.End();
        GL.Begin(GL.LINES);
        GL.Color(LineBorderColor);
        GL.Vertex3(GroundRightXPos, LineBorderYPos, GroundTopZPos);
        GL.Vertex3(GroundRightXPos, LineBorderYPos, GroundBottomZPos);
        GL.End();
        GL.PopMatrix();
    }
    /// <summary>
    /// Runs before Start, which relies on MainCameraTransform, TimeLeftText and LevelEndText being
    /// set here.
    /// </summary>
    private void Awake()
    {
        // Scene build index doubles as the level number used throughout.
        CurrentLevel = SceneManager.GetActiveScene().buildIndex;
        // Randomize the seed since the rand function will always return the same values on start-up.
        UnityEngine.Random.InitState(DateTime.Now.Second);
        // Remove wait texts.
        GameObject[] waitTexts = GameObject.FindGameObjectsWithTag("WaitText");
        foreach (GameObject waitText in waitTexts)
        {
            Destroy(waitText);
        }
        waitTexts = null;
        // Cached before the UI setup so any later code can use the static camera references.
        MainCamera = Camera.main;
        MainCameraTransform = MainCamera.transform;
        MainScript = this;
        GameObject go;
        // The Find check stops a second copy appearing when a level reloads, since
        // DontDestroyOnLoad keeps the first copy across scenes.
        if (!Mainmenu.On)
        {
            // Create dialog for placing items if it doesn't exist.
            go = GameObject.Find("PlacementDialog");
            if (!go)
            {
                go = Instantiate(PlacementDialogPrefab);
                go.name = "PlacementDialog";
                DontDestroyOnLoad(go);
            }
        }
        // Create UI on top of screen if it doesn't exist.
        go = GameObject.Find("2D Canvas");
        if (!go)
        {
            go = Instantiate(Canvas2DPrefab);
            go.name = "2D Canvas";
            DontDestroyOnLoad(go);
        }
        // Hide 2D UI elements which are not for this level.
        Transform tr = go.transform, trLeftTopText = tr.Find("FinishedButton/TimeLeft");
        // Canvas children are addressed by position, with names only in the trailing comments, so
        // reordering the canvas prefab's children changes which buttons these lines toggle.
        tr.GetChild(1).gameObject.SetActive(true); // LevelButtonForDescriptions
        tr.GetChild(2).gameObject.SetActive(true); // LevelButtonForFinished
        tr.GetChild(5).gameObject.SetActive(false); // SavedGameText
        // Below level 9 the unit buttons are hidden and the time label sits at y -30. From level 9
        // the next-unit button is shown and the label moves down to -60.
        if (CurrentLevel < 9) // Levels with less units on the field to move.
        {
            tr.GetChild(3).gameObject.SetActive(false); // NextUnitButton
            tr.GetChild(4).gameObject.SetActive(false); // PreviousUnitButton
            trLeftTopText.GetComponent<RectTransform>().anchoredPosition = new Vector2(trLeftTopText.localPosition.x, -30);
        }
        else
        {
            Transform trNextUnitBtn = tr.GetChild(3);
            trNextUnitBtn.gameObject.SetActive(true);
            trLeftTopText.GetComponent<RectTransform>().anchoredPosition = new Vector2(trLeftTopText.localPosition.x, -60);
            RectTransform rectUnit = trNextUnitBtn.GetComponent<RectTransform>();
            // The previous-unit button appears only when PlayerPrefs has a "Level<n>" key. In that
            // case the next button shrinks to 66 wide to make room; otherwise it takes the
            // finished button's width.
            if (PlayerPrefs.HasKey("Level" + CurrentLevel))
            {
                tr.GetChild(4).gameObject.SetActive(true); // PreviousUnitButton
                rectUnit.sizeDelta = new Vector2(66, rectUnit.sizeDelta.y);
            }
            else
            {
                tr.GetChild(4).gameObject.SetActive(false); // PreviousUnitButton
                rectUnit.sizeDelta = tr.GetChild(2).GetComponent<RectTransform>().sizeDelta; // LevelButtonForFinished's width
            }
        }
        // Each source's volume is the prefab's base volume at the same index times the setting,
        // for example 0.8 × 0.5 = 0.4. This assumes the canvas instance lists its AudioSources in
        // the same order as the prefab. A setting of 0 disables them.
        AudioClips = go.GetComponents<AudioSource>();
        AudioSource[] PrefabClips = Canvas2DPrefab.GetComponents<AudioSource>();
        foreach (AudioSource aud in AudioClips)
        {
            if (Settings.SoundsVolume == 0f)
            {
                aud.volume = 0f;
                aud.enabled = false;
            }
            else
            {
                aud.volume = PrefabClips[Array.IndexOf(AudioClips, aud)].volume * Settings.SoundsVolume;
            }
        }
        // Both texts start empty. Start fills in the time, and Update writes end-of-level
        // messages.
        TimeLeftText = trLeftTopText.GetComponent<Text>();
        TimeLeftText.text = string.Empty;
        LevelEndText = tr.Find("LevelEndText").GetComponent<Text>();
        LevelEndText.text = string.Empty;
        go = GameObject.Find("UIOnTopOfUnits");
        if (!go)
        {
            go = Instantiate(UIOnTopOfUnitsPrefab);
            go.name = "UIOnTopOfUnits";
            DontDestroyOnLoad(go);
        }
        // The music source on this object is disabled at 0 and scaled down below 1, for example
        // 0.6 × 0.5 = 0.3.
        if (Settings.MusicVolume == 0f)
        {
            GetComponent<AudioSource>().enabled = false;
        }
        if (Settings.MusicVolume < 1f)
        {
            GetComponent<AudioSource>().volume *= Settings.MusicVolume;
        }
    }
    /// <summary>
    /// Only records the width. Update compares against it to notice a resolution change.
    /// </summary>
    private void AdaptToResolution()
    {
        AdaptedResolutionWidth = Screen.currentResolution.width;
    }
    /// <summary>
    /// Places the arrow at a position under the 2D canvas. The name is what DestroyArrow later
    /// looks up with GameObject.Find, so names need to be unique among active objects.
    /// </summary>
    public void CreateArrow(string theName, float theXpos, float theYpos, bool IsHorizontal = true)
    {
        GameObject go2DCanvas = GameObject.Find("2D Canvas");
        GameObject goArrow = Instantiate(AnimatedArrowPrefab, go2DCanvas.transform);
        AnimatedArrow arrow = goArrow.GetComponent<AnimatedArrow>();
        arrow.Init(theXpos, theYpos, IsHorizontal);
        goArrow.name = theName;
    }
    /// <summary>
    /// Same as above, but the arrow is parented to the given transform at local offset 0,0.
    /// </summary>
    public void CreateArrow(string theName, Transform theParent, bool IsHorizontal = true)
    {
        GameObject goArrow = Instantiate(AnimatedArrowPrefab, theParent);
        AnimatedArrow arrow = goArrow.GetComponent<AnimatedArrow>();
        arrow.Init(0f, 0f, IsHorizontal);
        goArrow.name = theName;
    }
    /// <summary>
    /// Does nothing when no object has that name. Otherwise it hands the arrow to its own End
    /// method rather than destroying it here.
    /// </summary>
    public void DestroyArrow(string theName)
    {
        GameObject goArrow = GameObject.Find(theName);
        if (!goArrow) return;
        AnimatedArrow arrow = goArrow.GetComponent<AnimatedArrow>();
        arrow.End();
    }

    /// <summary>
    /// Walks the subtree of each direct child; the root itself is not touched. An axis of
    /// anchoredPosition is scaled only when it is over 1 in magnitude and that axis of sizeDelta is
    /// over 2. sizeDelta is scaled only when both sides are at least 3. Elements that got none of
    /// these, such as stretched ones, have their offsets scaled instead. Example with factor 1.5:
    /// position (100,-40), size (200,50) and font 20 become (150,-60), (300,75) and 30.
    /// </summary>
    public void Scale2D_UI_Children(Transform theUIObject, float theFactor, bool ScaleInactive = true)
    {
        for (int ChildNum = 0; ChildNum < theUIObject.childCount; ChildNum++)
        {
            // Subtrees of sibling children do not overlap, so each RectTransform is processed once
            // per call. ScaleInactive decides whether hidden elements are included.
            RectTransform[] RectTransforms = theUIObject.GetChild(ChildNum).GetComponentsInChildren<RectTransform>(ScaleInactive);
            foreach (RectTransform RT in RectTransforms)
            {
                bool HasSize = false;
                if (Mathf.Abs(RT.anchoredPosition.x) > 1f)
                {
                    if (RT.sizeDelta.x > 2f)
                    {
                        HasSize = true;
                        RT.anchoredPosition = new Vector2(RT.anchoredPosition.x * theFactor, RT.anchoredPosition.y);
                    }
                }
                if (Mathf.Abs(RT.anchoredPosition.y) > 1f)
                {
                    if (RT.sizeDelta.y > 2f)
                    {
                        HasSize = true;
                        RT.anchoredPosition = new Vector2(RT.anchoredPosition.x, RT.anchoredPosition.y * theFactor);
                    }
                }
                if (RT.sizeDelta.x >= 3)
                {
                    if (RT.sizeDelta.y >= 3)
                    {
                        HasSize = true;
                        RT.sizeDelta = new Vector2(RT.sizeDelta.x * theFactor, RT.sizeDelta.y * theFactor);
                    }
                }
                if (!HasSize)
                {
                    if (Mathf.Abs(RT.offsetMin.x) > 1f || Mathf.Abs(RT.offsetMin.y) > 1f)
                    {
                        RT.offsetMin = new Vector2(RT.offsetMin.x * theFactor, RT.offsetMin.y * theFactor);
                    }
                    if (Mathf.Abs(RT.offsetMax.x) > 1f || Mathf.Abs(RT.offsetMax.y) > 1f)
                    {
                        RT.offsetMax = new Vector2(RT.offsetMax.x * theFactor, RT.offsetMax.y * theFactor);
                    }
                }
            }
            Text[] Texts = theUIObject.GetChild(ChildNum).GetComponentsInChildren<Text>(ScaleInactive);
            foreach (Text TEXT in Texts)
            {
                // Rounded to the nearest integer because fontSize is an int. For example, 13 × 1.5
                // = 19.5 becomes 20.
                TEXT.fontSize = Mathf.RoundToInt((float)TEXT.fontSize * theFactor);
            }
        }
    }
    /// <summary>
    /// Only transforms whose names start with "Scalable" (scale and position) or "Positionable"
    /// (position only) are changed. Example with factor 2: localPosition (2,0,1) becomes (4,0,2)
    /// and scale 1 becomes 2.
    /// </summary>
    public void Selectively_Scale_Children(Transform theTransform, float theFactor, bool ScaleInactive = true)
    {
        for (int ChildNum = 0; ChildNum < theTransform.childCount; ChildNum++)
        {
            Transform[] Transforms = theTransform.GetChild(ChildNum).GetComponentsInChildren<Transform>(ScaleInactive);
            foreach (Transform T in Transforms)
            {
                if (T.name.StartsWith("Scalable"))
                {
                    T.localScale *= theFactor;
                    T.localPosition *= theFactor;
                }
                else if (T.name.StartsWith("Positionable"))
                {
                    T.localPosition *= theFactor;
                }
            }
        }
    }
    /// <summary>
    /// Records the window size and the edge-scroll strip, then fits the camera height on normal
    /// levels. For small ground it raises the camera 0.8 at a time until every enemy is inside the
    /// view. Otherwise, or when no raise was needed, it lowers the camera 0.8 at a time while the
    /// "BottomLeftBoundary" collider is still visible.
    /// </summary>
    private void AdaptToWindowSize()
    {
        AdaptedScreenWidth = Screen.width;
        AdaptedScreenHeight = Screen.height;
        MapScrollBoundary = AdaptedScreenWidth / 60;
        // The main menu, graveyard levels and level 25 keep the scene's camera. Enemies is also
        // unset on graveyard levels.
        if (Mainmenu.On || IsGraveyardLevel || CurrentLevel == 25) // fixing camera is unnecesary for testing levels
        {
            return;
        }

        Plane[] Planes = GeometryUtility.CalculateFrustumPlanes(MainCamera);
        bool FixedCamera = false;
        // We will check both north and south movement only if there's enough space to see both boundaries at once.
        if (GroundWidth <= NoScrollGroundWidth && GroundHeight <= NoScrollGroundHeight)
        {
            // First we check if all the enemes are visible.
            Vector3 screenPoint;
            for (int EnemyNum = 0; EnemyNum < Enemies.Length; EnemyNum++)
            {
                Collider PickedCollider;
                // A body-part collider is chosen by the enemy's name: names containing "yclop",
                // then the "Champion" and "Zombie" prefixes, and any other name falls back to a
                // goblin rig path. A name that doesn't match its rig would make Find return null.
                if (Enemies[EnemyNum].name.Contains("yclop"))
                {
                    PickedCollider = Enemies[EnemyNum].transform.Find(
                        "Armature/initial_bone/body_motion/hip_motion/hip").GetComponent<Collider>();
                }
                else if (Enemies[EnemyNum].name.StartsWith("Champion"))
                {
                    PickedCollider = Enemies[EnemyNum].transform.Find(
                        "CATRigHub001").GetComponent<Collider>();
                }
                else if (Enemies[EnemyNum].name.StartsWith("Zombie"))
                {
                    PickedCollider = Enemies[EnemyNum].transform.Find(
                        "Bip01/Bip01 Pelvis").GetComponent<Collider>();
                }
                else
                {
                    PickedCollider = Enemies[EnemyNum].transform.Find(
                        "Goblin_armature/Hips_ctrl").GetComponent<Collider>();
                }
                // If enemy is out of bounds, raise the camera until all are visible.
                while (!GeometryUtility.TestPlanesAABB(Planes, PickedCollider.bounds))
                {
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                        MainCameraTransform.position.y + 0.8f, MainCameraTransform.position.z);
                    // The planes are a snapshot of the view, so they are recomputed after each
                    // camera move before the next visibility test.
                    Planes = GeometryUtility.CalculateFrustumPlanes(MainCamera);
                    FixedCamera = true;
                }
            }
        }
        if (!FixedCamera)
        {
            // Now we check if the bottom left boundary is visible.
            GameObject goBottomLeftBoundary = GameObject.Find("BottomLeftBoundary");
            // Levels without this marker keep whatever height they have at this point.
            if (!goBottomLeftBoundary) return;
            Collider circleCollider2D = goBottomLeftBoundary.GetComponent<Collider>();
            // If the boundary is visible, lower the camera until it's not visible anymore.
            while (GeometryUtility.TestPlanesAABB(Planes, circleCollider2D.bounds))
            {
                MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                    MainCameraTransform.position.y - 0.8f, MainCameraTransform.position.z);
                Planes = GeometryUtility.CalculateFrustumPlanes(MainCamera);
                FixedCamera = true;
            }
        }
    }

    public void SetSoundsVolume()
    {
        foreach (AudioSource aud in AudioClips)
        {
            if (Settings.SoundsVolume == 0f)
            {
                aud.volume = 0f;
                aud.enabled = false;
            }
            else
            {
                aud.enabled = true;
                aud.volume = Settings.SoundsVolume;
            }
        }
    }
    /// <summary>
    /// Looks up e.g. "WestBoundary". If it is missing, it drops the last 8 characters (the length
    /// of "Boundary") and tries "West". A missing object or collider counts as visible, which stops
    /// the camera from scrolling that way.
    /// </summary>
    private bool IsBoundaryVisible(string theBoundaryName)
    {
        GameObject goBoundary = GameObject.Find(theBoundaryName);
        if (!goBoundary)
        {
            goBoundary = GameObject.Find(theBoundaryName.Substring(0, theBoundaryName.
                Length - 8));
            if (!goBoundary) return true;
        }
        Collider colBoundary = goBoundary.GetComponent<Collider>();
        if (!colBoundary) return true;
        Plane[] Planes = GeometryUtility.CalculateFrustumPlanes(MainCamera);
        return GeometryUtility.TestPlanesAABB(Planes, colBoundary.bounds);
    }

    /// <summary>
    /// Skipped while a scene is loading. The player's overlay text is moved only during the
    /// countdown. Enemy overlay text is moved only on non-graveyard levels, where Enemies has been
    /// filled.
    /// </summary>
    public void OnCameraChange()
    {
        if (SceneFading.LoadingScene) return;
        if (TimeLeft > 0f)
        {
            GameObject goPlayer = GameObject.Find("Player");
            if (goPlayer)
            {
                Unit unitScPlayer = goPlayer.GetComponent<Unit>();
                if (unitScPlayer)
                {
                    unitScPlayer.MoveTextOnTop();
                }
            }
        }
        if (!IsGraveyardLevel)
        {
            for (int EnemyNum = 0; EnemyNum < Enemies.Length; EnemyNum++)
            {
                Unit unitScEnemy = Enemies[EnemyNum].GetComponent<Unit>();
                if (unitScEnemy && unitScEnemy.TextOnTop)
                {
                    unitScEnemy.MoveTextOnTop();
                }
            }
        }
    }
    /// <summary>
    /// Advances while the level is below sceneCountInBuildSettings - 2. For example, with 27
    /// scenes, levels up to 24 advance. LoadSameLevel then loads the incremented index. Past that
    /// limit, level 10 opens a web page, fades to "LoadingScreen" and shows a dialog; any other
    /// level reloads itself.
    /// </summary>
    private void LoadNextLevel()
    {
        if (CurrentLevel < (SceneManager.sceneCountInBuildSettings - 2))
        {
            Inventory.AskToLoadGame = true;
            CurrentLevel++;
        }
        else
        {
            if (CurrentLevel == 10)
            {
                Application.OpenURL("http://www.game-store.example/buy.php?r=democompleted");
                SceneFading scriptFading = SceneFading.instance;
                if (scriptFading) scriptFading.LoadScene("LoadingScreen");
                Dialog.Script.Create("You have completed the demo version. Buy the game to " +
                    "enjoy 14 more challenging levels!", 480, 140, false, CrossFadeTypes.InAndOut, null, null);
                return;
            }
        }
        LoadSameLevel();
    }
    /// <summary>
    /// Loads CurrentLevel through the fade if a SceneFading instance exists, otherwise directly.
    /// After LoadNextLevel increments CurrentLevel, this loads the next level.
    /// </summary>
    private void LoadSameLevel()
    {
        SceneFading scriptFading = SceneFading.instance;
        if (scriptFading) scriptFading.LoadScene(CurrentLevel);
        else SceneManager.LoadScene(CurrentLevel);
    }

    public void PlayClickSound()
    {
        AudioClips[0].Play();
    }

    public void PlayLoadClickSound()
    {
        AudioClips[1].Play();
    }

    public void PlayErrorSound()
    {
        AudioClips[2].Play();
    }

    public void PlayLightDropSound()
    {
        // The upper bound of the integer Range is exclusive, so this picks source 3 or 4.
        int RandIndex = UnityEngine.Random.Range(3, 5);
        AudioClips[RandIndex].Play();
    }
    public void PlayHeavyDropSound()
    {
        // Picks source 4, 5 or 6.
        int RandIndex = UnityEngine.Random.Range(4, 7);
        AudioClips[RandIndex].Play();
    }
    public void PlayMetallicDropSound()
    {
        AudioClips[7].Play();
    }

    /// <summary>
    /// Unlocks the next level, then grades the finished level. Medal '1' is gold, '2' silver and
    /// '3' bronze; the lowest character is best. The medal is stored and the medal prefab spawned
    /// only on a first result or an improvement.
    /// </summary>
    private void SaveProgress()
    {
        // See if progress should be saved.
        int LastLevel = PlayerPrefs.GetInt("LastUnlockedLevel", 1);
        // LastUnlockedLevel defaults to 1 and only grows. Replaying an older level doesn't lower
        // it, and level 25 and above never change it.
        if (CurrentLevel >= LastLevel && CurrentLevel < 25) // not saving the last testing level
        {
            PlayerPrefs.SetInt("LastUnlockedLevel", (CurrentLevel + 1));
            PlayerPrefs.Save();
        }
        // Calculate level.
        int CurrentLevelIndex = CurrentLevel - 1;
        GameObject goPlayer = GameObject.Find("Player");
        // Without a Player there is no money to grade, so the unlock is saved but no medal is
        // given.
        if (!goPlayer)
        {
            return;
        }
        PlayerController plControllerPlayer = goPlayer.GetComponent<PlayerController>();
        int MoneyLeft = plControllerPlayer.MoneyLeft.GetValue();
        // Money left is shifted onto a common scale before the thresholds below. Example on Easy:
        // starting money 1000 and 800 left gives a gap of 300, so 800 - 200 - 300 = 300, which is
        // gold under the default thresholds. Normal is left unchanged. Intermediate and Hard add a
        // per-level amount.
        switch (Settings.Difficulty)
        {
            case (int)DifficultyLevel.Noob:
                MoneyLeft -= plControllerPlayer.UnadjustedStartingMoney.GetValue();
                break;
            case (int)DifficultyLevel.Easy:
                float PriceGap = (float)plControllerPlayer.UnadjustedStartingMoney.GetValue() * 0.3f;
                MoneyLeft -= 200 + (int)PriceGap;
                break;
            case (int)DifficultyLevel.Normal:
                break;
            case (int)DifficultyLevel.Intermediate:
                switch (CurrentLevel) //exception values because acquired on level
                {
                    case 1: MoneyLeft += 520; break;
                    case 2: case 3: case 7: case 12: MoneyLeft += 200; break;
                    case 4: case 5: break;
                    case 6: case 15: case 18: case 19: MoneyLeft += 100; break;
                    case 8: MoneyLeft += 50; break;
                    case 9: MoneyLeft += 150; break;
                    case 10: MoneyLeft += 300; break;
                    case 24: MoneyLeft += 84010; break;
                    default: MoneyLeft += 150; break;
                }
                break;
            case (int)DifficultyLevel.Hard:
                switch (CurrentLevel) //exception values because acquired on level
                {
                    case 1: MoneyLeft += 700; break;
                    case 4: MoneyLeft += 50; break;
                    case 5: case 8: case 15: case 18: case 19: MoneyLeft += 150; break;
                    case 7: MoneyLeft += 450; break;
                    case 10: MoneyLeft += 650; break;
                    case 12: MoneyLeft += 350; break;
                    case 24: MoneyLeft += 85000; break;
                    default: MoneyLeft += 300; break;
                }
                break;
        }
        char MedalNum;
        switch (CurrentLevel)
        {
            case 1:
                // On level 1, gold also goes to anyone who finished while the tutorial state isn't
                // -1.
                if (MoneyLeft == 700 || Inventory.TutorialState != -1) MedalNum = '1';
                else if (MoneyLeft > 500) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 2:
                if (MoneyLeft > 299) MedalNum = '1';
                else if (MoneyLeft > 199) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 3:
                if (MoneyLeft > 299) MedalNum = '1';
                else if (MoneyLeft > 199) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 4:
                // Level 4 has no silver: anything below 50 is bronze.
                if (MoneyLeft > 49) MedalNum = '1';
                else MedalNum = '3';
                break;
            case 5:
                if (MoneyLeft > 149) MedalNum = '1';
                else if (MoneyLeft > 0) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 6:
                if (MoneyLeft > 299) MedalNum = '1';
                else if (MoneyLeft > 99) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 7:
                if (MoneyLeft > 449) MedalNum = '1';
                else if (MoneyLeft > 199) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 8:
                if (MoneyLeft > 149) MedalNum = '1';
                else if (MoneyLeft > 49) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 9:
                if (MoneyLeft > 299) MedalNum = '1';
                else if (MoneyLeft > 149) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 10:
                if (MoneyLeft > 659) MedalNum = '1';
                else if (MoneyLeft > 299) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 12:
                if (MoneyLeft > 349) MedalNum = '1';
                else if (MoneyLeft > 199) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 15: case 18: case 19:
                if (MoneyLeft > 149) MedalNum = '1';
                else if (MoneyLeft > 99) MedalNum = '2';
                else MedalNum = '3';
                break;
            case 24:
                if (MoneyLeft > 85000) MedalNum = '1';
                else if (MoneyLeft > 84000) MedalNum = '2';
                else MedalNum = '3';
                break;

            default:
                if (MoneyLeft > 299) MedalNum = '1';
                else if (MoneyLeft > 149) MedalNum = '2';
                else MedalNum = '3';
                break;
        }
        bool VictoryMedalWillMoveOnScreen = true;
        // "Progress" holds one character per level at index level-1, with '0' for a level that has
        // no medal. Example: "12" and level 3 appends the medal to give "12x". "12" and level 5
        // pads to "1200" and then appends.
        string SavedMedals = PlayerPrefs.GetString("Progress");
        if (SavedMedals.Length >= CurrentLevel)
        {
            // Replaces the stored character only when the new medal is better or the slot is '0'.
            // Otherwise the old result stays and the medal animation is skipped.
            if (MedalNum < SavedMedals[CurrentLevelIndex] || SavedMedals[CurrentLevelIndex] == '0')
            {
                SavedMedals = SavedMedals.Substring(0, CurrentLevelIndex) + MedalNum +
                    SavedMedals.Substring(CurrentLevelIndex + 1);
                PlayerPrefs.SetString("Progress", SavedMedals);
            }
            else
            {
                VictoryMedalWillMoveOnScreen = false;
            }
        }
        else //save the level or replace the old result if there's a better medal
        {
            while (SavedMedals.Length < CurrentLevelIndex) SavedMedals += '0';
            SavedMedals += MedalNum;
            PlayerPrefs.SetString("Progress", SavedMedals);
        }
        if (VictoryMedalWillMoveOnScreen) // Don't move the victory medal when it's not an upgrade
        {
            GameObject goVictoryMedal;
            if (MedalNum == '1')
            {
                goVictoryMedal = Instantiate(GoldPrefab);
            }
            else if (MedalNum == '2')
            {
                goVictoryMedal = Instantiate(SilverPrefab);
            }
            else
            {
                goVictoryMedal = Instantiate(BronzePrefab);
            }
            // The medal prefab needs a child named "Canvas" for the slide-in. Without it
            // MovingMedal stays null and Update never animates it.
            MovingMedal = goVictoryMedal.transform.Find("Canvas");
            if (MovingMedal)
            {
                MovingMedal = MovingMedal.GetChild(0);
            }
        }
    }

    /// <summary>
    /// Bound to the H key. Hides the same four canvas children that Awake toggles, by position.
    /// </summary>
    public void HideTopLeftUI()
    {
        GameObject go = GameObject.Find("2D Canvas");
        if (!go)
        {
            return;
        }
        Transform tr = go.transform;
        tr.GetChild(1).gameObject.SetActive(false); // LevelButtonForDescriptions
        tr.GetChild(2).gameObject.SetActive(false); // LevelButtonForFinished
        tr.GetChild(3).gameObject.SetActive(false); // NextUnitButton
        tr.GetChild(4).gameObject.SetActive(false); // PreviousUnitButton
    }

    void Update()
    {
        // Level logic is paused while the inventory, main menu or placement dialog is open or a
        // scene is loading. Escape handling and camera control below still run.
        if (!InventoryOn && !Mainmenu.On && !PlacementDialog.IsOpen && !SceneFading.LoadingScene)
        {
            // With time up, only one branch runs per frame, in this order: the one-off start of
            // play, a pending scene load, a harmed protected unit, a blocked path, graveyard
            // spawning, and finally the win check.
            if (TimeLeft <= 0f)
            {
                if (TimeLeft != -1f)
                {
                    if (PlacementDialog.IsOpen)
                    {
                        // Close a dialog that wasn't used.
                        GameObject goPlacementDialog = GameObject.Find("PlacementDialog");
                        if (goPlacementDialog)
                        {
                            PlacementDialog script = goPlacementDialog.GetComponent<PlacementDialog>();
                            if (script)
                            {
                                script.Close();
                            }
                        }
                    }
                    if (Inventory.TutorialState == 2) DestroyArrow("Arrow1");
                    // Hide in-game text.
                    GameObject goTextOnTop = GameObject.Find("TextOnTop");
                    if (goTextOnTop)
                    {
                        goTextOnTop.GetComponent<Text>().enabled = false;
                        for (int ChildNum = 0; ChildNum < goTextOnTop.transform.childCount; ChildNum++)
                        {
                            goTextOnTop.transform.GetChild(ChildNum).gameObject.SetActive(false);
                        }
                    }
                    // Raises the physics rate to 100 steps per second, except on levels 12 and 24
                    // and when vSyncCount is 2 or more.
                    if (CurrentLevel != 12 && CurrentLevel != 24 // Those levels are tough for AI
                        && QualitySettings.vSyncCount < 2) // Acceptable fps without this fix
                    {
                        Time.fixedDeltaTime = 0.01f;
                    }
                    // Setting -1 makes this setup block run only once. Later frames fall through
                    // to the else-if branches.
                    TimeLeft = -1f;
                    // Disable walls the hero would crash and stop on.
                    GameObject[] PlayerWalls = GameObject.FindGameObjectsWithTag("PlayerWall");
                    foreach (GameObject wall in PlayerWalls)
                    {
                        wall.SetActive(false);
                    }
                    // Stop the hero from walking on screen.
                    GameObject goPlayer = GameObject.Find("Player");
                    if (goPlayer)
                    {
                        goPlayer.GetComponent<PlayerController>().StopWalking();
                    }
                    // Disable obstacles and create the new grid based on placements.
                    GameObject goAstar = GameObject.FindGameObjectWithTag("A*");
                    Grid gridScAstar = goAstar.GetComponent<Grid>();
                    Pathfinding pathfindingScAstar = goAstar.GetComponent<Pathfinding>();
                    gridScAstar.CreateGrid(false);
                    if (IsGraveyardLevel)
                    {
                        // Zombie counts are 30 on level 21, 70 on level 24 and 12 elsewhere.
                        // Adding them to EnemiesLeft keeps the win check from firing until every
                        // spawned zombie has been dealt with.
                        if (CurrentLevel == 21)
                        {
                            EnemiesToSpawn = 30;
                        }
                        else if (CurrentLevel == 24)
                        {
                            EnemiesToSpawn = 70;
                        }
                        else
                        {
                            EnemiesToSpawn = 12;
                        }
                        EnemiesLeft += EnemiesToSpawn;
                        SpawnPositions = new Vector3[EnemiesToSpawn];
                        SpawnsTimeLeft = new float[EnemiesToSpawn];
                        // On level 16 the zombies target the player object. Elsewhere they target
                        // every object tagged "Protected".
                        if (CurrentLevel == 16)
                        {
                            KittenTransforms = new Transform[1];
                            KittenTransforms[0] = goPlayer.transform;
                        }
                        else
                        {
                            GameObject[] KittenObjects = GameObject.FindGameObjectsWithTag("Protected");
                            KittenTransforms = new Transform[KittenObjects.Length];
                            for (int KittenNum = 0; KittenNum < KittenObjects.Length; KittenNum++)
                            {
                                KittenTransforms[KittenNum] = KittenObjects[KittenNum].transform;
                            }
                        }

                        // Find spawn points.
                        int MaxGridDistanceWithoutSight = (int)(3f / gridScAstar.nodeRadius);
                        for (int EnemyNum = 0; EnemyNum < EnemiesToSpawn; EnemyNum++)
                        {
                            Node PickedNode = null;
                            bool InLineOfSightOfExistingSpawnPoint = false;
                            for (int RandAttempts = 0; RandAttempts < 10001; RandAttempts++)
                            {
                                PickedNode = gridScAstar.GetRandomNodeOnTheEdge();
                                // Despite its name, a true flag here means the candidate node is
                                // rejected.
                                InLineOfSightOfExistingSpawnPoint = false;
                                for (int PrevSpawnNum = 0; PrevSpawnNum < EnemyNum; PrevSpawnNum++)
                                {
                                    if (Vector3.Distance(SpawnPositions[PrevSpawnNum], PickedNode.worldPosition)
                                        < 0.6f) // too close (before too close restriction it would find a new node)
                                    {
                                        InLineOfSightOfExistingSpawnPoint = true;
                                        break;
                                    }
                                }
                                if (!InLineOfSightOfExistingSpawnPoint)
                                {
                                    InLineOfSightOfExistingSpawnPoint = true;
                                    int GridX = PickedNode.gridX + MaxGridDistanceWithoutSight,
                                        GridY = PickedNode.gridY + MaxGridDistanceWithoutSight,
                                        InitiatedGridY = PickedNode.gridY - MaxGridDistanceWithoutSight;
                                    for (int PotentialGridX = PickedNode.gridX - MaxGridDistanceWithoutSight;
                                        PotentialGridX <= GridX; PotentialGridX++)
                                    {
                                        for (int PotentialGridY = InitiatedGridY;
                                            PotentialGridY <= GridY; PotentialGridY++)
                                        {
                                            if (Pathfinding.GetDistance(PickedNode.gridX, PickedNode.gridY,
                                                PotentialGridX, PotentialGridY) == MaxGridDistanceWithoutSight
                                                && pathfindingScAstar.IsLineWalkable(PickedNode.gridX, PickedNode.gridY,
                                                PotentialGridX, PotentialGridY))
                                            {
                                                InLineOfSightOfExistingSpawnPoint = false;
                                                break;
                                            }
                                        }
                                        if (!InLineOfSightOfExistingSpawnPoint) break;
                                    }
                                }
                                if (!InLineOfSightOfExistingSpawnPoint) break;
                            }
                            SpawnPositions[EnemyNum] = PickedNode.worldPosition;
                            // Spawn delay is random between 0 and 6 s, or 0 and 30 s on level 24.
                            SpawnsTimeLeft[EnemyNum] = UnityEngine.Random.Range(0f,
                                CurrentLevel == 24 ? 30f : 6f);
                        }
                    }
                }
                else if (LoadNextSceneDelay != -1f)
                {
                    // Waits until the delay is below 0 and no dialog is open. EnemiesLeft of -1
                    // means a win and moves to the next level, except during tutorial states 1 to
                    // 6 on level 1, which replay it. Any loss replays the level.
                    if (LoadNextSceneDelay < 0f && !Dialog.Script.DialogInstance)
                    {
                        if (EnemiesLeft == -1)
                        {
                            if (CurrentLevel != 1 || Inventory.TutorialState < 1 || Inventory.TutorialState > 6)
                            {
                                // Open the next level
                                LoadNextLevel();
                            }
                            else
                            {
                                // Retry the tutorial level
                                LoadSameLevel();
                            }
                        }
                        else
                        {
                            // Retry the level
                            LoadSameLevel();
                        }
                    }
                    else
                    {
                        LoadNextSceneDelay -= Time.deltaTime;
                    }
                    // The medal slides toward z = 0 at 4000 units per second and is clamped there.
                    // On arrival it plays the medal sound matching its name, but only when the
                    // canvas has more than 10 audio sources.
                    if (EnemiesLeft == -1 && MovingMedal) // No loss and medal is in game camera
                    {
                        if (MovingMedal.localPosition.z > 0f)
                        {
                            MovingMedal.localPosition = new Vector3(MovingMedal.localPosition.x, MovingMedal.localPosition.y,
                                MovingMedal.localPosition.z - (4000f * Time.deltaTime));
                            if (MovingMedal.localPosition.z <= 0f)
                            {
                                MovingMedal.localPosition = new Vector3(MovingMedal.localPosition.x, MovingMedal.localPosition.y,
                                    0f);
                                if (AudioClips.Length > 10)
                                {
                                    if (MovingMedal.name.Contains("Gold"))
                                    {
                                        AudioClips[10].Play();
                                    }
                                    else if (MovingMedal.name.Contains("Silver"))
                                    {
                                        AudioClips[9].Play();
                                    }
                                    else
                                    {
                                        AudioClips[8].Play();
                                    }
                                }
                            }
                        }
                    }
                    // The level will reset automatically until it's positive.
                }
                else if (Unit.ProtectedWasHarmed())
                {
                    // Starts the 4 s wait before reloading. In tutorial states 3 and 4, a swinging
                    // hammer and a slime are placed at fixed spots as hints. Other tutorial states
                    // just get "Try again". Outside the tutorial the loss text fades in.
                    LoadNextSceneDelay = 4f;
                    if (Inventory.TutorialState == 4 || Inventory.TutorialState == 3)
                    {
                        Dialog.Script.Create("Try again. Next time try to put the traps where I just created them.",
                            400, 100, false, CrossFadeTypes.InAndOut, null, null);
                        GameObject goPlayer = GameObject.Find("Player");
                        if (goPlayer)
                        {
                            PlayerController Script = goPlayer.GetComponent<PlayerController>();
                            GameObject goHammer = Instantiate(Script.SwingingHammerPrefab, new Vector3(-4.5f,
                                Script.SwingingHammerPrefab.transform.position.y, -2f), Script.SwingingHammerPrefab.transform.rotation);
                            Transform trHammer = goHammer.transform;
                            trHammer.Rotate(Vector3.down * 105f);
                            Script.UnparentHammerChildren(trHammer);
                            Instantiate(Script.SlimePrefab, new Vector3(-4f, Script.SlimeUnplacedPrefab.transform.position.y,
                                -2.3f), Script.SlimeUnplacedPrefab.transform.rotation);
                        }
                    }
                    else if (Inventory.TutorialState > 1 && Inventory.TutorialState < 7)
                    {
                        Dialog.Script.Create("Try again.", 260, 80, false, CrossFadeTypes.InAndOut, null, null);
                    }
                    else
                    {
                        if (CurrentLevel == 16) LevelEndText.text = "You were";
                        else LevelEndText.text = "Kitten was";
                        LevelEndText.text += " killed. You lost level " + CurrentLevel + '.';
                        // Starts at alpha 1/15 so CrossFadeAlpha can fade it up to fully visible.
                        LevelEndText.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0.0666666667f);
                        LevelEndText.CrossFadeAlpha(1f, .2f, false); // fade in over 0.2 seconds
                    }
                }
                else if (BlockedPathLoss)
                {
                    // Same 4 s delay and fade as the loss above, with a message about blocked
                    // paths.
                    LoadNextSceneDelay = 4f;
                    if (CurrentLevel == 16)
                    {
                        LevelEndText.text = "You blocked all possible paths to yourself. You lost level 16.";
                    }
                    else
                    {
                        LevelEndText.text = "You blocked paths to the kittens. You lost level " + CurrentLevel + '.';
                    }
                    LevelEndText.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0.0666666667f);
                    LevelEndText.CrossFadeAlpha(1f, .2f, false); // fade in over 0.2 seconds
                }
                else if (EnemiesToSpawn > 0)
                {
                    // Graveyard level is still being generated (level 16 is not in graveyard) - create zombies.
                    for (int i = 0; i < SpawnsTimeLeft.Length; i++)
                    {
                        SpawnsTimeLeft[i] -= Time.deltaTime;
                        if (SpawnsTimeLeft[i] <= 0)
                        {
                            SpawnsTimeLeft[i] = 999999f;
                            EnemiesToSpawn--;
                            GameObject goZombie = Instantiate(SpawnedEnemyPrefab, SpawnPositions[i],
                                Quaternion.identity);
                            goZombie.name += i;
                            if (KittenTransforms.Length == 1)
                            {
                                goZombie.GetComponent<Unit>().target = KittenTransforms[0];
                            }
                            else
                            {
                                // Set the closest kitten as the primary target.
                                float ShortestDistance = 999999f;
                                int ClosestKittenIndex = 0;
                                for (int j = 0; j < KittenTransforms.Length; j++)
                                {
                                    float CurrentDistance = Vector3.Distance(SpawnPositions[i], KittenTransforms[j].position);
                                    if (CurrentDistance < ShortestDistance)
                                    {
                                        ShortestDistance = CurrentDistance;
                                        ClosestKittenIndex = j;
                                    }
                                }
                                goZombie.GetComponent<Unit>().target = KittenTransforms[ClosestKittenIndex];
                            }
                        }
                    }
                }
                else if (EnemiesLeft == 0)
                {
                    // -1 records that the win was handled, so this branch runs once and the
                    // delayed load above picks the next level.
                    EnemiesLeft = -1;
                    LoadNextSceneDelay = 4.5f;
                    // Tutorial wins on level 1 don't show the win text. State 6 finishes the
                    // tutorial, sets state 7 and saves a medal. Earlier states just advance to the
                    // next tutorial step.
                    if (CurrentLevel == 1 && Inventory.TutorialState > 1)
                    {
                        // For tutorial do not cleanup the level and don't get medals.
                        if (Inventory.TutorialState == 6)
                        {
                            Dialog.Script.Create("Excellent! The goblin has no path to the kitten. You have completed the tutorial.",
                                440, 110, false, CrossFadeTypes.InAndOut, null, null);
                            Inventory.TutorialState = 7; // for the loading after completed
                            SaveProgress();
                        }
                        else
                        {
                            Dialog.Script.Create("Well done! Now let's try to win this level with some other items.",
                                380, 90, false, CrossFadeTypes.InAndOut, null, null);
                            Inventory.TutorialState++;
                        }
                    }
                    else if (CurrentLevel == 23 && !EnemyInTarget.EnemyHasTouchedTarget)
                    {
                        // Resetting to 0 while the 4.5 s delay is already set sends the
                        // delayed-load branch to replay the level instead of advancing.
                        EnemiesLeft = 0;
                        LevelEndText.text = "Enemies stopped but you failed the fountain kill. You lost level " + CurrentLevel + '!';
                        Inventory.TutorialState = 13;
                        LevelEndText.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0.0666666667f);
                        LevelEndText.CrossFadeAlpha(1f, .2f, false); // fade in over 0.2 seconds
                    }
                    else
                    {
                        // Level 25 shows no win text and saves nothing, but still advances after
                        // the delay.
                        if (CurrentLevel != 25) // this testing level doesn't have a victory condition
                        {
                            LevelEndText.text = "Enemies stopped. You won level " + CurrentLevel + '!';
                            LevelEndText.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0.0666666667f);
                            LevelEndText.CrossFadeAlpha(1f, .2f, false); // fade in over 0.2 seconds
                            SaveProgress();
                        }
                    }
                }
            }
            else
            {
                // Count down.
                TimeLeft -= Time.deltaTime;
                // Truncated for display, so 5.7 s shows as 5. The warning appears at 5 only if no
                // other message is showing, and it is cleared once the display reaches 0.
                int TimeLeftInt = (int)TimeLeft;
                TimeLeftText.text = "Time left: " + TimeLeftInt.ToString();
                if (TimeLeftInt == 5 && LevelEndText.text == string.Empty)
                {
                    LevelEndText.text = "Time running out!";
                }
                else if (TimeLeftInt < 1)
                {
                    LevelEndText.text = string.Empty;
                }
            }
            // Backspace replays the level at any point while level logic is active, hiding the
            // overlay text first.
            if (Input.GetKeyUp(KeyCode.Backspace))
            {
                // Backspace key pressed to retry.
                GameObject goTextOnTop = GameObject.Find("TextOnTop");
                if (goTextOnTop)
                {
                    goTextOnTop.GetComponent<Text>().enabled = false;
                    for (int ChildNum = 0; ChildNum < goTextOnTop.transform.childCount; ChildNum++)
                    {
                        goTextOnTop.transform.GetChild(ChildNum).gameObject.SetActive(false);
                    }
                }
                LoadSameLevel();
            }
        }
        // Escape acts on the topmost open thing first: the placement dialog, then the inventory,
        // then the options screen or main menu, and otherwise in a level it returns to
        // "LoadingScreen".
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Esc key pressed to go back.
            if (PlacementDialog.IsOpen)
            {
                GameObject goPlacementDialog = GameObject.Find("PlacementDialog");
                if (goPlacementDialog)
                {
                    PlacementDialog script = goPlacementDialog.GetComponent<PlacementDialog>();
                    if (script)
                    {
                        script.Close();
                    }
                }
                return;
            }
            if (InventoryOn)
            {
                GameObject goInv = GameObject.Find("Inventory");
                if (goInv)
                {
                    Inventory script = goInv.GetComponent<Inventory>();
                    if (script)
                    {
                        script.Exit();
                        return;
                    }
                }
            }
            if (CurrentLevel == 0 || Mainmenu.On)
            {
                if (Mainmenu.OptionsOn)
                {
                    Mainmenu mainmenuScript = GameObject.Find("Mainmenu").GetComponent<Mainmenu>();
                    mainmenuScript.CloseOptions();
                }
                else
                {
                    // The confirm dialog gets Application.Quit and EnableLevelButtons as
                    // callbacks, with the level buttons disabled while it is open. Pressing Escape
                    // again while a dialog is showing quits directly.
                    if (!Dialog.Script.DialogInstance)
                    {
                        Mainmenu mainmenuScript = GameObject.Find("Mainmenu").GetComponent<Mainmenu>();
                        mainmenuScript.EnableLevelButtons(false);
                        Dialog.Script.Create("Exit the game?", 300, 80, true, CrossFadeTypes.InAndOut,
                            Application.Quit, mainmenuScript.EnableLevelButtons);
                    }
                    else // Allow quit when there are two exit types (quit and return to main menu)
                    {
                        Application.Quit();
                    }
                }
                return;
            }
            else
            {
                SceneFading scriptFading = SceneFading.instance;
                if (scriptFading) scriptFading.LoadScene("LoadingScreen");
            }
        }
        if (!SceneFading.LoadingScene)
        {
            // A window resize re-runs the camera fitting, then repositions overlay texts for the
            // moved camera.
            if (Screen.width != AdaptedScreenWidth || Screen.height != AdaptedScreenHeight)
            {
                AdaptToWindowSize();
                OnCameraChange();
            }
            if (Screen.currentResolution.width != AdaptedResolutionWidth)
            {
                // If game does not look good at user resolution - adapt unit icon markers and in-game marker sizes.
                if (Screen.currentResolution.width > 719 && Screen.currentResolution.height > 479)
                {
                    AdaptToResolution();
                }
            }
            if (Mainmenu.On)
            {
                return;
            }
            // Control camera.
            if (Input.GetKey(KeyCode.KeypadMinus) || (Input.mouseScrollDelta.y < 0f && Input.GetKey(KeyCode.LeftShift)))
            {
                if (MainCameraTransform.position.y < 18f)
                {
                    // Raise camera.
                    float ElevatedAmount;
                    if (Input.mouseScrollDelta.y < 0f)
                    {
                        ElevatedAmount = LineBorderYPos * -Input.mouseScrollDelta.y;
                    }
                    else
                    {
                        ElevatedAmount = CameraChangeSpeed * Time.deltaTime;
                    }
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                        MainCameraTransform.position.y + ElevatedAmount, MainCameraTransform.position.z);
                    OnCameraChange();
                }
            }
            else if (Input.GetKey(KeyCode.KeypadPlus) || (Input.mouseScrollDelta.y > 0f && Input.GetKey(KeyCode.LeftShift)))
            {
                if (MainCameraTransform.position.y > 1f)
                {
                    // Lower camera.
                    float LoweredAmount;
                    if (Input.mouseScrollDelta.y > 0f)
                    {
                        LoweredAmount = LineBorderYPos * Input.mouseScrollDelta.y;
                    }
                    else
                    {
                        LoweredAmount = CameraChangeSpeed * Time.deltaTime;
                    }
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                        MainCameraTransform.position.y - LoweredAmount, MainCameraTransform.position.z);
                    OnCameraChange();
                }
            }   // In case of maps with width up to 24 - we will move the camera only up and down.
            else if (Input.GetKey(KeyCode.Keypad4) || ((GroundWidth > NoScrollGroundWidth || CurrentLevel == 10) &&
                Input.mousePosition.x < MapScrollBoundary && !EventSystem.current.IsPointerOverGameObject()))
            {
                // Move camera left.
                if (!IsBoundaryVisible("WestBoundary") || (GroundWidth <= NoScrollGroundWidth &&
                    MainCameraTransform.position.x > -9f))
                {
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x -
                        (CameraChangeSpeed * Time.deltaTime), MainCameraTransform.position.y, MainCameraTransform.position.z);
                    OnCameraChange();
                }
            }
            else if (Input.GetKey(KeyCode.Keypad6) || ((GroundWidth > NoScrollGroundWidth || CurrentLevel == 10) &&
                Input.mousePosition.x > Screen.width - MapScrollBoundary && !EventSystem.current.IsPointerOverGameObject()))
            {
                // Move camera right.
                if (!IsBoundaryVisible("EastBoundary") || (GroundWidth <= NoScrollGroundWidth &&
                    MainCameraTransform.position.x < 9f))
                {
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x +
                        (CameraChangeSpeed * Time.deltaTime), MainCameraTransform.position.y, MainCameraTransform.position.z);
                    OnCameraChange();
                }
            } // In case of maps with height less than 14.2 - we will allow moving the camera only left and right.
            // A separate if, so a vertical move can happen in the same frame as a horizontal one.
            // On small ground, a visible south boundary still allows z down to -7; the north move
            // allows z up to 1.
            if (Input.GetKey(KeyCode.Keypad2) || ((GroundHeight > NoScrollGroundHeight || CurrentLevel == 10) &&
                Input.mousePosition.y < MapScrollBoundary && !EventSystem.current.IsPointerOverGameObject()))
            {
                // Move camera forward.
                if (!IsBoundaryVisible("SouthBoundary") || (GroundHeight <= NoScrollGroundHeight &&
                    MainCameraTransform.position.z > -7f))
                {
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                        MainCameraTransform.position.y, MainCameraTransform.position.z - (CameraChangeSpeed * Time.deltaTime));
                    OnCameraChange();
                }
            }
            else if (Input.GetKey(KeyCode.Keypad8) || ((GroundHeight > NoScrollGroundHeight || CurrentLevel == 10) &&
                Input.mousePosition.y > Screen.height - MapScrollBoundary && !EventSystem.current.IsPointerOverGameObject()))
            {
                // Move camera back.
                if (!IsBoundaryVisible("NorthBoundary") || (GroundHeight <= NoScrollGroundHeight &&
                    MainCameraTransform.position.z < 1f))
                {
                    MainCameraTransform.position = new Vector3(MainCameraTransform.position.x,
                        MainCameraTransform.position.y, MainCameraTransform.position.z + (CameraChangeSpeed * Time.deltaTime));
                    OnCameraChange();
                }
            }
            else if (Input.GetKey(KeyCode.Keypad3))
            {
                // 3 key pressed to tilt the camera up.
                MainCameraTransform.Rotate(new Vector3(-20f * Time.deltaTime, 0f, 0f));
                OnCameraChange();
            }
            else if (Input.GetKey(KeyCode.Keypad9))
            {
                // 9 key pressed to tilt the camera down.
                MainCameraTransform.Rotate(new Vector3(20f * Time.deltaTime, 0f, 0f));
                OnCameraChange();
            }
            else if (Input.GetKey(KeyCode.Keypad5))
            {
                // 5 key pressed to reset the camera position and rotation.
                MainCameraTransform.position = originalCameraPosition;
                MainCameraTransform.rotation = originalCameraRotationValue;
                OnCameraChange();
            } // Other input.
            else if (Input.GetKeyDown(KeyCode.H))
            {
                HideTopLeftUI();
            }
            else if (Input.GetKeyDown(KeyCode.P)) //pause
            {
                // P toggles between paused and normal speed. O toggles between 0.05 speed and
                // normal, so pressing O while paused gives slow motion.
                Time.timeScale = Time.timeScale == 0f ? 1f : 0f;
            }
            else if (Input.GetKeyDown(KeyCode.O)) //slow
            {
                Time.timeScale = Time.timeScale == 0.05f ? 1f : 0.05f;
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                // Ends the countdown within a second by setting TimeLeft to 1, but only while at
                // least 1 s remains and the inventory is closed. In play phase TimeLeft is -1, so
                // the key is ignored there.
                if (TimeLeft < 1f)
                {
                    return;
                }
                if (!InventoryOn)
                {
                    TimeLeft = 1f;
                }
            }
        }
    }
}
