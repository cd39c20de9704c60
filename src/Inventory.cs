/*
 * Runs the pre-level shop where the player buys and sells traps, bombs and walls, enforces
 * per-level purchase limits, drives the level 1 tutorial and one-time hint dialogs, and restores a
 * saved layout. Enable opens a shop session: it binds the PlayerController, refreshes every
 * quantity label, adjusts the UI light, shows tutorial or hint dialogs, resets the placed-object
 * counters and then either loads a save or offers to. UpQuantity and DownQuantity change
 * PlayerScript.ObjectCounts and MoneyLeft using GetPrice, and limit checks add counts still in
 * hand to the Placed* counters that only LoadGame fills. Play and Exit hide the canvas children
 * and clear Main.InventoryOn. The static fields keep tutorial, load-offer and fail-count state
 * across scene loads and instances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;


public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Looked up again on every Enable call; every other method dereferences it, so Enable must
	/// have run before any of them.
	/// </summary>
	private PlayerController PlayerScript;
	/// <summary>
	/// Refreshed in Enable; UpQuantity and DownQuantity look it up again if the reference has been
	/// destroyed.
	/// </summary>
	public Text MoneyText;
    /// <summary>
    /// Static, so once DisableAskingToLoadGame clears it, no later Enable in this session offers to
    /// load a save.
    /// </summary>
    public static bool AskToLoadGame = true;
	/// <summary>
	/// Index 0 is played on a purchase and index 1 on a sale, which is why Start requires at least
	/// two sources.
	/// </summary>
	AudioSource[] WoodClicks;

	/// <summary>
	/// Values acted on here: 0 asks whether to play the tutorial, 1 and 2 are the sticker bomb
	/// steps, 3 the maul and slime step, 5 the remote bomb step, 6 the wall step, and 8 to 14 mark
	/// the later level hints as shown; -1 turns off the level 1 handling.
	/// </summary>
	public static int TutorialState;

    /// <summary>
    /// When set, the next Enable calls LoadGame directly instead of offering it, and clears the
    /// flag first.
    /// </summary>
    public static bool LoadGameAfterStarted;

    // How many of which objects the player has placed.
    private int PlacedBombCount;
    /// <summary>
    /// Only LoadGame increments these counters and Enable zeroes them, so they count objects
    /// restored from a save; a remote bomb raises both this counter and PlacedBombCount.
    /// </summary>
    private int PlacedRemoteBombCount;
    private int PlacedWallCount;
    private int PlacedLineTurretCount;
    private int PlacedHammerTrapCount;
    private int PlacedSpikeTrapCount;

    /// <summary>
    /// Counts how often Enable runs on the same level at difficulty 2; TrackedLevel holds that
    /// level and starts at 1.
    /// </summary>
    private static int LevelFailCount;
	private static int TrackedLevel = 1;

	void  Start ()
	{
		// Every AudioSource on this object, in component order.
		WoodClicks = GetComponents<AudioSource>();

        // An object with fewer than two sources skips everything below, including
        // DontDestroyOnLoad and the first Enable call.
        if (WoodClicks.Length >= 2)
        {
		    foreach (AudioSource tmpSound in WoodClicks)
		    {
			    // A sounds volume of exactly zero silences and disables each source; otherwise the
			    // inspector volume is scaled, for example 0.8 * 0.5 = 0.4.
			    if (Settings.SoundsVolume == 0f)
			    {
				    tmpSound.volume = 0f;
                    tmpSound.enabled = false;
			    }
			    else
			    {
				    tmpSound.volume *= Settings.SoundsVolume;
			    }
		    }

            // Keeps the shop alive across scene loads, so fields set here survive into the next
            // level.
            DontDestroyOnLoad(gameObject);
		    // Binds the player, refreshes labels and runs the tutorial logic without activating
		    // the canvas children.
		    Enable(false);
        }

	}
	
	public void Minimize() // Make the "2D Canvas/Title Text" visible and hide everything else.
	{
		 // Collapses the shop into the title bar by hiding every inventory child.
		 Main.MainScript.PlayClickSound();

		GameObject InventoryCanvas = GameObject.Find("Inventory");
		if (InventoryCanvas)
		{
			Main.InventoryOn = false;
			for (int i = 0; i < InventoryCanvas.transform.childCount; ++i)
			{
				InventoryCanvas.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		Transform ParentCanvas = GameObject.Find("2D Canvas").transform;
		
        // Relies on the title being the sixth child of "2D Canvas"; reordering that hierarchy
        // breaks this lookup.
        GameObject TitleText = ParentCanvas.GetChild(5).gameObject;
        TitleText.SetActive(true);

        CanvasRenderer ImageTitleRenderer = TitleText.GetComponent<CanvasRenderer>();
        // The image starts nearly transparent and CrossFadeAlpha fades it to full over 0.2 seconds
        // of scaled time.
        ImageTitleRenderer.SetAlpha(0.0666667f);
        Image ImageRendererTitle = TitleText.GetComponent<Image>();
        ImageRendererTitle.CrossFadeAlpha(1, 0.2f, false);

        // The same fade is applied to the title's first child, which holds its Text.
        TitleText = TitleText.transform.GetChild(0).gameObject;

        CanvasRenderer TitleRenderer = TitleText.GetComponent<CanvasRenderer>();
        TitleRenderer.SetAlpha(0.0666667f);
        Text TextRendererTitle = TitleText.GetComponent<Text>();
        TextRendererTitle.CrossFadeAlpha(1, 0.2f, false);
	}
	
	public void Enable(bool SetActive) // Show the whole Inventory Canvas gameObject
	{
		// Set even when SetActive is false, as in the call from Start.
		Main.InventoryOn = true;
		
		// Throws if no object named "Player" exists, since the result is dereferenced immediately.
		GameObject PlayerObject = GameObject.Find("Player");
		PlayerScript = PlayerObject.GetComponent<PlayerController>();
		
		if (SetActive == true)
		{
			GameObject InventoryCanvas = GameObject.Find("Inventory");
			if (InventoryCanvas)
			{
				for (int i = 0; i < InventoryCanvas.transform.childCount; ++i)
				{
					InventoryCanvas.transform.GetChild(i).gameObject.SetActive(true);
				}
			}
		}

		// IDs 1 to 10 are the ObjectCounts indices that LoadGame also reads and that name the
		// QuantityText labels.
		for (int CurrentID = 1; CurrentID <= 10; ++CurrentID)
		{
			UpdateQuantityText(CurrentID);
		}

		// Update the dynamic ui light brightness.
		GameObject DirectionalLight = GameObject.Find("Directional light");
		GameObject UIDynamicLight = GameObject.Find("Dynamic UI Light");
		
		if (UIDynamicLight)
		{
			if (DirectionalLight)
			{
				Light LightRenderer = DirectionalLight.GetComponent<Light>();
				// With a bright scene light, a UI light still at 1.5 is lowered by the scene
				// light's intensity, for example 1.5 - 1.0 = 0.5; a value other than 1.5 is left
				// alone, so repeated Enable calls do not subtract twice.
				if (LightRenderer.intensity > 0.6f)
				{
                    // Invert easy difficulty UI-light so that after removal the colors are like normal.
					LightRenderer = UIDynamicLight.GetComponent<Light>();
					if (LightRenderer.intensity == 1.5f)
					{
                        LightRenderer.intensity -= DirectionalLight.GetComponent<Light>().intensity;
					}
				}
				else
				{
					LightRenderer = UIDynamicLight.GetComponent<Light>();
					// Dimmer scenes, or scenes without a directional light, reset the UI light to
					// 1.5.
					LightRenderer.intensity = 1.5f;
				}
			}
			else
			{
				Light LightRenderer = UIDynamicLight.GetComponent<Light>();
				LightRenderer.intensity = 1.5f;
			}
		}
		
		
		GameObject MoneyTextObject = GameObject.Find("MoneyText");
		// Without a MoneyText object the method returns here, skipping the hints, the counter
		// reset and any loading.
		if (MoneyTextObject)
		    MoneyText = MoneyTextObject.GetComponent<Text>();
        else
            return;

        // On difficulty 2, entering a new level resets the count and each further Enable on the
        // same level adds one; on the eighth repeat above level 2 the hint appears, and only then
        // because the test is equality.
        if (Settings.Difficulty == 2)
        {
            if (Main.CurrentLevel != TrackedLevel)
            {
                TrackedLevel = Main.CurrentLevel;
                LevelFailCount = 0;
            }
            else
            {
                LevelFailCount++;

                if (LevelFailCount == 8 && Main.CurrentLevel > 2)
                {
                    Dialog.Script.Create("You can lower the difficulty to get more money in the Options menu.", 374, 100);
                }
            }
        }

		if (Main.CurrentLevel == 1)
		{
			if (TutorialState != -1)
			{
                // State 4 is rolled back to 3, so the maul and slime step is shown again.
                if (TutorialState == 4)
                {
                    TutorialState = 3;
                }

                if (TutorialState == 0)
				{
					// StartTutorial is passed to the dialog as its callback.
					Dialog.Script.Create("Do you want to play the Tutorial?", 400, 100, false, CrossFadeTypes.OutOnly, StartTutorial);
				}
				else if (TutorialState < 3)
				{
                    // States 1 and 2 restart the tutorial, putting Arrow1 back on the sticker bomb
                    // button.
                    StartTutorial();
				}
				else if (TutorialState == 3)
				{
					// Money is set to exactly what the step needs: 500 + 150 = 650.
					PlayerScript.MoneyLeft = new SafeInt(GetPrice(ObjectTypes.SwingingHammerTrap) + GetPrice(ObjectTypes.SlowTrap));
					Dialog.Script.Create("Now buy a Swinging maul and a Slowing slime. Then click Play.", 374, 100);
				}
				else if (TutorialState == 5)
				{
					// Exactly the remote bomb price, 480.
					PlayerScript.MoneyLeft = new SafeInt(GetPrice(ObjectTypes.MagneticBomb));
					Dialog.Script.Create("Now buy a Remote Bomb.\nThen click Play.", 374, 100);
				}
				else if (TutorialState == 6)
				{
                    // Three walls at 200 each, 600.
                    PlayerScript.MoneyLeft = new SafeInt(GetPrice(ObjectTypes.Wall) * 3);
					Dialog.Script.Create("Now buy 3 walls. Then click Play.", 374, 100);
				}
			}
		}
        else if (Main.CurrentLevel == 9 && TutorialState < 8)
        {
            TutorialState = 8;
            Dialog.Script.Create("From this level on you can quick save and load the game with the buttons on the top left.\n\nSave the game after you have placed all the traps and walls that you know will work. That way if any trap you placed after saving the game fails, you won't have to start all over again.\n\nYou can even save the game after clicking ready if you like how the traps you already placed worked.", 488, 300);
        }
        else if (Main.CurrentLevel == 11 && TutorialState < 9)
        {
            TutorialState = 9;
            Dialog.Script.Create("This is the first big level featuring more than one kitten. All kittens must be protected.\n\nIn big levels you can scroll the map by moving the mouse to the edge of the screen or by using the arrow keys in the numpad.\n\nYou can zoom in/out by pressing the numpad + and - keys or by holding down the left Shift key while scrolling the mouse wheel.\n\nYou can reset the view by pressing the numpad 5 key.", 500, 360);

            // Brightens the dialog's own "Extra Light" child, if present, for this long message.
            Transform TmpCanvas = Dialog.Script.DialogInstance.transform.Find("Extra Light"); // This is kind of difficult to read without it.
            if (TmpCanvas)
                TmpCanvas.GetComponent<Light>().intensity = 2.8f;
        }
        else if (Main.CurrentLevel == 12 && TutorialState < 10)
        {
            TutorialState = 10;
            Dialog.Script.Create("In this level you must leave a path to a kitten or else you lose.\n\nThis is also the first level that has Goblin Champions.\n\nThey can jump over Sticker Bombs, Slowing Slimes and Spike Traps.\n\nHowever, they will jump only if there is enough space for the jump and they can see the trap before it's too late.", 448, 320);
        }
        else if (Main.CurrentLevel == 14 && TutorialState < 11)
        {
            TutorialState = 11;
            Dialog.Script.Create("In all graveyard levels zombies will spawn to the inner edges of the walkable area randomly. In these levels the walkable area is the area that is inside the green borders.", 468, 160);
        }
        else if (Main.CurrentLevel == 16 && TutorialState < 12)
        {
            TutorialState = 12;
            Dialog.Script.Create("In this level you are the target of the enemies. Protect yourself! You are not allowed to block paths to yourself.", 400, 140);
        }
        else if (Main.CurrentLevel == 20 && TutorialState < 13)
        {
            TutorialState = 13;
            Dialog.Script.Create("In this level you will lose if you completely block an enemy from reaching a kitten.", 350, 140);
        }
        else if (Main.CurrentLevel == 23 && TutorialState < 14)
        {
            TutorialState = 14;
            Dialog.Script.Create("To win this level, you must protect the kittens and make an enemy at least touch the bigger pool of water in the fountain. Using a Remote Bomb is recommended.", 400, 160);
        }
        
        // Cleared before LoadGame can refill them, so counts from a previous level or session do
        // not leak into the limit checks.
        PlacedBombCount = 0;
        PlacedRemoteBombCount = 0;
        PlacedWallCount = 0;
        PlacedLineTurretCount = 0;
        PlacedHammerTrapCount = 0;
        PlacedSpikeTrapCount = 0;

        if (LoadGameAfterStarted)
        {
            LoadGameAfterStarted = false;
            // Called without asking, since the request came through LoadGameAfterStarted.
            LoadGame();
        }
        else
        {
        
		    MoneyText.text = "$" + PlayerScript.MoneyLeft + " remaining.";

            // The offer is made only past level 8, while asking is still allowed and a save exists
            // under "Level" plus the level number; LoadGame and DisableAskingToLoadGame are the
            // dialog's two callbacks.
            if (Main.CurrentLevel > 8 && AskToLoadGame == true && PlayerPrefs.HasKey("Level" + Main.CurrentLevel))
            {
                Dialog.Script.Create("Load the last saved game?", 300, 80, false, CrossFadeTypes.InAndOut, LoadGame, DisableAskingToLoadGame);
            }
        }
         
    }

    void DisableAskingToLoadGame()
    {
        AskToLoadGame = false;
    }

    public void LoadGame()
    {
        // The save is a '*'-separated record: three vectors, then ten counts for IDs 1 to 10, then
        // one entry for each placed object.
        string SavedGameAndMore = PlayerPrefs.GetString("Level" + Main.CurrentLevel);

        // First split the game data.
        char[] TmpSplitChars = {'*'};
        // Empty fields are dropped, so a record with an empty field shifts every index that
        // follows.
        string[] Parts = SavedGameAndMore.Split(TmpSplitChars, System.StringSplitOptions.RemoveEmptyEntries);

        // Parts 0 to 2 are the player position, camera rotation and camera position, in that
        // order.
        PlayerScript.transform.localPosition = ConvertType.SavedStringToVector3(Parts[0]); // player pos
	    Main.MainCameraTransform.localEulerAngles = ConvertType.SavedStringToVector3(Parts[1]); // camera rot
	    Main.MainCameraTransform.localPosition = ConvertType.SavedStringToVector3(Parts[2]); // camera pos

        for (int CurrentID = 1; CurrentID <= 10; CurrentID++) // ObjectCounts in PlayerController.cs
        {
            // int.Parse throws on a malformed count, leaving the load half applied.
            PlayerScript.ObjectCounts[CurrentID] = int.Parse(Parts[CurrentID + 2]);
            if (PlayerScript.ObjectCounts[CurrentID] > 0)
            {
                UpdateQuantityText(CurrentID);
                // The cost of items restored into the hand is taken from current money, for
                // example 2 sticker bombs deduct 600.
                PlayerScript.MoneyLeft = new SafeInt(PlayerScript.MoneyLeft.GetValue() - GetPrice((ObjectTypes) CurrentID) * PlayerScript.ObjectCounts[CurrentID]);
            }
        }

        // Then split the objects.
        TmpSplitChars[0] = '!';
        // Entries from index 13 onward are placed objects, each a '!'-separated list: type ID, two
        // vectors and an optional amount.
        for (int i = 13; i < Parts.Length; i++) // 13 = how many object types there are + 3
        {
            // The raw entry is appended back to PlacedObjects with its '*' separator, in the same
            // format.
            PlayerScript.PlacedObjects += (Parts[i] + '*');

            string[] ObjectAttributes = Parts[i].Split(TmpSplitChars, System.StringSplitOptions.RemoveEmptyEntries);
            
            float Amount = 0;
            // A missing fourth field leaves the amount at 0; when present it is parsed with the
            // invariant culture, so the decimal separator is always '.'.
            if (ObjectAttributes.Length > 3)
            {
                Amount = float.Parse(ObjectAttributes[3], CultureInfo.InvariantCulture.NumberFormat);
            }
            
            ObjectTypes CurrentObjectType = (ObjectTypes) int.Parse(ObjectAttributes[0]);

            // Each placed object is charged its price, just as if it had been bought.
            PlayerScript.MoneyLeft = new SafeInt(PlayerScript.MoneyLeft.GetValue() - GetPrice(CurrentObjectType));
            // These counters feed the limit checks in UpQuantity.
            if (CurrentObjectType == ObjectTypes.MagneticBomb)
            {
                PlacedBombCount++;
                PlacedRemoteBombCount++;
            }
            else if (CurrentObjectType == ObjectTypes.Wall)
            {
                PlacedWallCount++;
            }
            else if (CurrentObjectType == ObjectTypes.TimerBomb || CurrentObjectType == ObjectTypes.StickerBomb)
            {
                PlacedBombCount++;
            }
            else if (CurrentObjectType == ObjectTypes.LineTurret)
            {
                PlacedLineTurretCount++;
            }
            else if (CurrentObjectType == ObjectTypes.HammerTrap || CurrentObjectType == ObjectTypes.SwingingHammerTrap)
            {
                PlacedHammerTrapCount++;
            }
            else if (CurrentObjectType == ObjectTypes.SpikeTrap)
            {
                PlacedSpikeTrapCount++;
            }

            // The two saved vectors are passed to InstantiateObject in the stored order.
            PlayerScript.InstantiateObject(CurrentObjectType, ConvertType.SavedStringToVector3(ObjectAttributes[1]),
                                           ConvertType.SavedStringToVector3(ObjectAttributes[2]), Amount);
        }

		MoneyText.text = "$" + PlayerScript.MoneyLeft + " remaining.";

		// Called after the camera transform is restored from the save.
		Main.MainScript.OnCameraChange();
    }
	
	public void StartTutorial()
	{
		// Also run again by Enable for states 1 and 2.
		TutorialState = 1; // Tutorial started.
		GameObject StickerbombButton = GameObject.Find("Stickerbomb");
		
		Transform TmpCanvas = transform.Find("UI Camera");
		Camera InventoryCamera = TmpCanvas.GetComponent<Camera>();

		TmpCanvas = StickerbombButton.transform.Find("UpButton");
		// Converts the world position of the sticker bomb's UpButton to screen coordinates through
		// the inventory's UI camera, so the arrow lines up with that button.
		Vector3 ScreenSpaceUpButton = InventoryCamera.WorldToScreenPoint(TmpCanvas.position);

		Main.MainScript.CreateArrow("Arrow1", ScreenSpaceUpButton.x, ScreenSpaceUpButton.y, true);
	}
	
	public void Play() // Hide the whole Inventory Canvas gameObject and enable TextOnTop.
	{
		Main.MainScript.PlayClickSound();

		if (Main.CurrentLevel == 1)
		{
			// In states 1 and 2 the level cannot start without a sticker bomb in hand; the early
			// return keeps the shop open.
			if (TutorialState >= 1 && TutorialState < 3)
			{
				if (PlayerScript.ObjectCounts[(int)ObjectTypes.StickerBomb] == 0)
				{
					Dialog.Script.Create("Buy a sticker bomb first. You may first need to sell any other items you bought.", 474, 120,
										 false, CrossFadeTypes.InAndOut, null);
					return;
				}
				else
				{
					// Only the first Play in state 1 removes the arrow on the play button,
					// advances to state 2 and queues two instructions; a Play in state 2 passes
					// through silently.
					if(TutorialState == 1)
					{
						Main.MainScript.DestroyArrow("Arrow2");
						++TutorialState;
						Dialog.Script.Create("There is a goblin on the top right corner who will try to harm the kitten. Don't let him do that! Place the sticker bomb anywhere along the shortest possible path that you think that the goblin can take to the kitten.", 474, 180,
											 false, CrossFadeTypes.InAndOut, null);
						Dialog.Script.Create("You can move by clicking on the ground.\nYou can place the sticker bomb by right-clicking or by pressing Space. A good spot is near the door to the house.\n\nYou can also move with the arrow or the W,A,S,D keys.", 574, 180,
											 false, CrossFadeTypes.InAndOut, null);
					}
				}
			}
			else if (TutorialState == 3)
			{
				// Both items are required; missing either one blocks the start.
				if (PlayerScript.ObjectCounts[(int)ObjectTypes.SwingingHammerTrap] == 0 ||
				    PlayerScript.ObjectCounts[(int)ObjectTypes.SlowTrap] == 0)
				{
					Dialog.Script.Create("First buy a Swinging maul and a slowing slime. You may first need to sell any other items you bought.", 400, 120,
										 false, CrossFadeTypes.InAndOut, null);
					return;
				}
				else
				{
					Dialog.Script.Create("Now place the swinging maul trap on the path of the goblin. Note that the goblin will avoid going to the exact center of the spot where you place it but he will not avoid going near it.\n\nBefore placing it, you may rotate it with the mouse scroll wheel.\n\nYou can switch to the next item by clicking the ->| icon or by pressing Tab.", 520, 320,
										 false, CrossFadeTypes.InAndOut, null);
				}
			}
			else if (TutorialState == 5)
			{
				if (PlayerScript.ObjectCounts[(int)ObjectTypes.MagneticBomb] == 0)
				{
					Dialog.Script.Create("First buy a Remote Bomb. You may first need to sell any other items you bought.", 400, 120,
										 false, CrossFadeTypes.InAndOut, null);
					return;
				}
				else
				{
					Dialog.Script.Create("Now try placing the Remote Bomb on the path that the goblin will take. Because of the bomb's blast radius, it does not have to be perfectly placed.", 474, 180,
										 false, CrossFadeTypes.InAndOut, null);
				}
			}
			else if (TutorialState == 6)
			{
				// At least three walls must be in hand, matching the budget Enable gave.
				if (PlayerScript.ObjectCounts[(int)ObjectTypes.Wall] < 3)
				{
					Dialog.Script.Create("First buy 3 walls. You may first need to sell any other items you bought.", 400, 120,
										 false, CrossFadeTypes.InAndOut, null);
					return;
				}
				else
				{
					Dialog.Script.Create("Now try blocking the path to the kitten with the walls. Rotate the walls before placing them.", 474, 120,
										 false, CrossFadeTypes.InAndOut, null);
				}
			}
		}
		
		// Shows the top text and its first child during play.
		GameObject TextOnTopObject = GameObject.Find("TextOnTop");
		if(TextOnTopObject)
		{
			TextOnTopObject.GetComponent<Text>().enabled = true;
            TextOnTopObject.transform.GetChild(0).gameObject.SetActive(true);
		}

		Main.InventoryOn = false;
		
		GameObject InventoryCanvas = GameObject.Find("Inventory");
		if (InventoryCanvas)
		{
			for (int i = 0; i < InventoryCanvas.transform.childCount; ++i)
			{
				InventoryCanvas.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
        
        // Level 25 skips putting an object in the player's hand.
        if (Main.CurrentLevel != 25)
        {
		    PlayerScript.SwitchObjectInHand();
        }

		// Called after the inventory children are hidden.
		Main.MainScript.OnCameraChange();
	}
    
    public void Exit() // Hide the inventory and load the loading screen.
	{
		Main.MainScript.PlayLoadClickSound();

		// Both tutorial arrows are removed when leaving level 1 before state 9, whichever of them
		// exists.
		if (Main.CurrentLevel == 1 && TutorialState < 9)
		{
			Main.MainScript.DestroyArrow("Arrow1");
			Main.MainScript.DestroyArrow("Arrow2");
		}
		
		Main.InventoryOn = false;
		
		GameObject InventoryCanvas = GameObject.Find("Inventory");
		if (InventoryCanvas)
		{
			for (int i = 0; i < InventoryCanvas.transform.childCount; ++i)
			{
				InventoryCanvas.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		// If no SceneFading instance exists, the inventory is hidden but no scene is loaded.
		SceneFading Fading = (SceneFading)SceneFading.instance;
		if (Fading)
			Fading.LoadScene("LoadingScreen");
    }
	
	/// <summary>
	/// The checks run in order, and each rejection shows a dialog, plays the error sound and
	/// returns without charging.
	/// </summary>
	public void UpQuantity(int ObjectType) // Update the quantity of a wanted object
	{
		if (ObjectType == (int)ObjectTypes.Wall)
        {
            int MaximumWalls = GetMaximumWalls();
            // Walls held plus walls restored from a save are compared with the level maximum; for
            // example, on level 2 (maximum 1) one placed wall blocks any purchase, and levels with
            // a maximum of 0 always reject walls.
            if (PlayerScript.ObjectCounts[ObjectType] + PlacedWallCount >= MaximumWalls)
            {
                Dialog.Script.Create("You already have the maximum number of walls (" + MaximumWalls + ") for this level.", 390, 102, true, CrossFadeTypes.InAndOut);

                Main.MainScript.PlayErrorSound();
                return;
            }
        }
		if (ObjectType == (int)ObjectTypes.MagneticBomb && Main.CurrentLevel < 22)
		{
			// Below level 22 only one remote bomb is allowed, counting the one in hand and the one
			// placed.
			if (PlayerScript.ObjectCounts[ObjectType] == 1 || PlacedRemoteBombCount > 0)
			{
				Dialog.Script.Create("You already have 1 remote bomb. That is the maximum.", 360, 90, true, CrossFadeTypes.InAndOut);
				
                Main.MainScript.PlayErrorSound();
				return;
			}
		}
        int MaxBombs = GetMaxBombs(); // -1 if there is no limit.
        // Applies to every type whose numeric value is at most StickerBomb's; the total is placed
        // bombs (remote bombs included) plus sticker, timer and remote bombs held.
        if (MaxBombs != -1 && ObjectType <= (int)ObjectTypes.StickerBomb)
        {
            int BombsPlaced = PlacedBombCount + PlayerScript.ObjectCounts[(int)ObjectTypes.StickerBomb] +
                              PlayerScript.ObjectCounts[(int)ObjectTypes.TimerBomb] +
                              PlayerScript.ObjectCounts[(int)ObjectTypes.MagneticBomb];
            // Equality is enough, so on level 7 (maximum 1) one sticker bomb in hand blocks a
            // second.
            if (BombsPlaced == MaxBombs)
            {
                Dialog.Script.Create("You already have the maximum number of bombs (" + MaxBombs + ") for this level.", 400, 110, true, CrossFadeTypes.InAndOut);

                Main.MainScript.PlayErrorSound();
                return;
            }
        }

        if (Main.CurrentLevel == 4 && ObjectType == (int)ObjectTypes.StickerBomb)
        {
            Dialog.Script.Create("No Sticker Bombs allowed in this level.", 350, 90, true, CrossFadeTypes.InAndOut);

            Main.MainScript.PlayErrorSound();
            return;
        }

        if (Main.CurrentLevel == 22)
        {
            // Limit to 1.
            if (ObjectType == (int)ObjectTypes.HammerTrap || ObjectType == (int)ObjectTypes.SwingingHammerTrap)
            {
                // On level 22 any hammer-type trap, held or placed, blocks buying another of
                // either kind.
                if (PlacedHammerTrapCount != 0 || PlayerScript.ObjectCounts[(int)ObjectTypes.HammerTrap] != 0 ||
                    PlayerScript.ObjectCounts[(int)ObjectTypes.SwingingHammerTrap] != 0)
                {
                    Dialog.Script.Create("Only 1 Swinging Maul or Sledge-hammer allowed in this level.", 400, 106, true, CrossFadeTypes.InAndOut);

                    Main.MainScript.PlayErrorSound();
                    return;
                }
            }
        }

        if (Main.CurrentLevel == 24)
        {
            // Stop if we cross the limit of 10.
            if (ObjectType == (int)ObjectTypes.HammerTrap || ObjectType == (int)ObjectTypes.SwingingHammerTrap || 
                ObjectType == (int)ObjectTypes.SpikeTrap)
            {
                // On level 24 the sum of spike and hammer traps held or placed may reach 10; with
                // 10 already present the test "> 9" rejects the eleventh.
                if (PlacedSpikeTrapCount + PlacedHammerTrapCount + PlayerScript.ObjectCounts[(int)ObjectTypes.SpikeTrap] +
                    PlayerScript.ObjectCounts[(int)ObjectTypes.HammerTrap] +
                    PlayerScript.ObjectCounts[(int)ObjectTypes.SwingingHammerTrap] > 9)
                {
                    Dialog.Script.Create("You already have the maximum number of Spike Traps + Swinging Mauls + Sledge-hammers (10) for this level.", 460, 130, true, CrossFadeTypes.InAndOut);

                    Main.MainScript.PlayErrorSound();
                    return;
                }
            }
        }

        // These levels forbid line turrets outright, which is also why UpdateQuantityText shows
        // "0/0" for them.
        if (Main.CurrentLevel == 7 || Main.CurrentLevel == 12 || Main.CurrentLevel == 17 || Main.CurrentLevel == 19 ||
            Main.CurrentLevel == 22 || Main.CurrentLevel == 24)
        {
            if (ObjectType == (int)ObjectTypes.LineTurret)
            {
                Dialog.Script.Create("No Line Turrets allowed in this level.", 350, 90, true, CrossFadeTypes.InAndOut);

                Main.MainScript.PlayErrorSound();
                return;
            }
        }

        // Above level 20 one line turret is allowed; levels 22 and 24 have already been rejected
        // above.
        if (Main.CurrentLevel > 20 && ObjectType == (int)ObjectTypes.LineTurret)
        {
            if (PlayerScript.ObjectCounts[(int)ObjectTypes.LineTurret] > 0 || PlacedLineTurretCount > 0)
            {
                Dialog.Script.Create("Only 1 Line Turret allowed in this level.", 350, 90, true, CrossFadeTypes.InAndOut);

                Main.MainScript.PlayErrorSound();
                return;
            }
        }

        SafeInt Price = new SafeInt(GetPrice((ObjectTypes) ObjectType));
        // Equal money is enough, for example 300 left buys a 300 sticker bomb and leaves 0.
        if (PlayerScript.MoneyLeft.GetValue() >= Price.GetValue())
        {
			WoodClicks[0].Play();
			
			PlayerScript.ObjectCounts[ObjectType]++;
			PlayerScript.MoneyLeft -= Price;

			// Finds the money label again if the cached reference has been destroyed.
			if(!MoneyText)
				MoneyText = GameObject.Find("MoneyText").GetComponent<Text>();
			MoneyText.text = "$" + PlayerScript.MoneyLeft + " remaining.";
			UpdateQuantityText(ObjectType);
	
			// The first sticker bomb bought during tutorial state 1 moves the guide from Arrow1 to
			// a new Arrow2 on the play button.
			if (TutorialState == 1 && Main.CurrentLevel == 1 && ObjectType == (int)ObjectTypes.StickerBomb &&
				PlayerScript.ObjectCounts[ObjectType] == 1)
			{
				GameObject Arrow1 = GameObject.Find("Arrow1");
				// The purchase has already gone through, so a missing arrow only skips the arrow
				// swap.
				if (!Arrow1)
					 return;
				
                AnimatedArrow Arrow1Script = Arrow1.GetComponent<AnimatedArrow>();
				Arrow1Script.End();
				
				Transform TmpCanvas = transform.Find("UI Camera");
				Camera InventoryCamera = TmpCanvas.GetComponent<Camera>();

				// Same screen-space conversion as StartTutorial, aimed at the play button.
				TmpCanvas = transform.Find("Inventory Canvas/Window/PlayButton");
				Vector3 ScreenSpacePlayButton = InventoryCamera.WorldToScreenPoint(TmpCanvas.position);

				Main.MainScript.CreateArrow("Arrow2", ScreenSpacePlayButton.x, ScreenSpacePlayButton.y, false);
			}
        }
        else
        {
            Main.MainScript.PlayErrorSound();
        }
    }
	
	public void DownQuantity(int ObjectType) // Update the quantity of a wanted object
	{
		// The click plays even when there is nothing to sell.
		WoodClicks[1].Play();

		// Only items in hand can be sold; objects already placed are not refunded here.
		if (PlayerScript.ObjectCounts[ObjectType] > 0)
		{
			PlayerScript.ObjectCounts[ObjectType]--;

			if(!MoneyText)
				MoneyText = GameObject.Find("MoneyText").GetComponent<Text>();
			// Refunds the full price, so buying and selling back costs nothing.
			PlayerScript.MoneyLeft += new SafeInt(GetPrice((ObjectTypes) ObjectType));
			MoneyText.text = "$" + PlayerScript.MoneyLeft + " remaining.";
			UpdateQuantityText(ObjectType);
		}
	}
	
	void UpdateQuantityText(int ObjectType) // Update the text of Quantity* object with the new quantity.
	{
        // Labels are named "QuantityText" plus the numeric ID; a missing label or Text component
        // is skipped silently.
        GameObject QuantityTextObject = GameObject.Find("QuantityText" + ObjectType);
        if (!QuantityTextObject)
            return;
        Text QuantityText = QuantityTextObject.GetComponent<Text>();
        if (!QuantityText)
        {
			return;
        }

        // Branch order matters, since the first match wins: on level 7 a line turret shows "0/0"
        // even though level 7 also has a bomb limit.
        if (ObjectType == (int)ObjectTypes.Wall)
            QuantityText.text = PlayerScript.ObjectCounts[ObjectType] + "/" + GetMaximumWalls();
        else if (ObjectType == (int)ObjectTypes.MagneticBomb && Main.CurrentLevel < 22)
            QuantityText.text = PlayerScript.ObjectCounts[ObjectType] + "/1";
		else if(Main.CurrentLevel == 4 && ObjectType == (int)ObjectTypes.StickerBomb)
			QuantityText.text = "0/0";
		else if(ObjectType == (int)ObjectTypes.LineTurret && (Main.CurrentLevel == 7 || Main.CurrentLevel == 12 ||
            Main.CurrentLevel == 17 || Main.CurrentLevel == 19 || Main.CurrentLevel == 22 || Main.CurrentLevel == 24))
			QuantityText.text = "0/0";
        else if (ObjectType == (int)ObjectTypes.LineTurret && Main.CurrentLevel > 20)
            QuantityText.text = PlayerScript.ObjectCounts[ObjectType] + "/1";
        else if ( // Limit StickerBomb + TimerBomb bomb count on levels with a bomb limit.
                (ObjectType == (int)ObjectTypes.StickerBomb || ObjectType == (int)ObjectTypes.TimerBomb) &&
                GetMaxBombs() != -1)
            QuantityText.text = PlayerScript.ObjectCounts[ObjectType] + "/" + GetMaxBombs();
		else
	        QuantityText.text = PlayerScript.ObjectCounts[ObjectType].ToString();
    }
	
    /// <summary>
    /// These prices are used for buying, refunds, save restoration and the tutorial budgets, so
    /// changing one affects all four; unlisted types cost 0.
    /// </summary>
    public int GetPrice(ObjectTypes ObjectType)
    {
        if (ObjectType == ObjectTypes.TimerBomb || ObjectType == ObjectTypes.StickerBomb)
            return 300;
        else if (ObjectType == ObjectTypes.MagneticBomb)
            return 480;
        else if (ObjectType == ObjectTypes.LineTurret)
            return 1100;
        else if (ObjectType == ObjectTypes.BlastTurret)
            return 800;
        else if (ObjectType == ObjectTypes.HammerTrap)
            return 640;
        else if (ObjectType == ObjectTypes.SwingingHammerTrap)
            return 500;
        else if (ObjectType == ObjectTypes.SpikeTrap)
            return 700;
        else if (ObjectType == ObjectTypes.SlowTrap)
            return 150;
        else if (ObjectType == ObjectTypes.Wall)
            return 200;
		else
			return 0;
    }

    /// <summary>
    /// Only levels 7 and 13 limit bombs.
    /// </summary>
    private int GetMaxBombs() // Return -1 if there is no limit for the maximum number of bombs.
    {
        switch (Main.CurrentLevel)
        {
            case 7:
                return 1;
            case 13:
                return 8;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Unlisted levels fall through to the default of 3; a result of 0 forbids walls on that level.
    /// </summary>
    private int GetMaximumWalls()
    {
        switch (Main.CurrentLevel)
        {
            case 2:
            case 5:
                {
                    return 1;
                }
            case 3:
            case 6:
                {
                    return 2;
                }
            case 10:
                {
                    return 8;
                }
            case 11:
            case 20:
            case 23:
                {
                    return 6;
                }
            case 12:
            case 16:
            case 24:
                {
                    return 0;
                }
            case 13:
            case 15:
                {
                    return 7;
                }
            case 14:
            case 18:
                {
                    return 9;
                }
            case 17:
                {
                    return 11;
                }
            case 21:
                {
                    return 15;
                }
            case 1:
            case 4:
            case 7:
            case 8:
            case 9:
            case 19:
            case 22:
            case 25:
            default:
                {
                    return 3;
                }
        }
    }
}
