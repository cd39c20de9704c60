/*
 * Runs the player during the planting phase. It sets the level's starting money from the level and
 * difficulty, keeps a count of each placeable object type, and turns keyboard, mouse and button
 * input into movement, object selection, previews, rotation and fuse changes, planting and undo.
 * Update is the hub: each frame it reads input and calls DisplayObjectOnGround to build a preview
 * named "TempObjectInGround", ChangeObjectParameter to rotate it or change the fuse, and
 * PlantObjectInHand to spend one count and create the real object. Other scripts share state
 * through scene objects found by name or tag, such as "ObjectInHand", "TextOnTop", "A*" and
 * "PlacementDialog", and through the static fields DisplayingObjectOnGround, MovementDisabledSecs
 * and PlantedRotation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{

	/// <summary>
	/// Start copies this into the playback speed of the "Walk" animation clip.
	/// </summary>
	public float WalkAnimSpeed;

	/// <summary>
	/// The level budget after Start has applied the difficulty adjustment.
	/// </summary>
	public SafeInt MoneyLeft;
	/// <summary>
	/// The per-level amount before any difficulty adjustment, copied from MoneyLeft in Start.
	/// </summary>
	public SafeInt UnadjustedStartingMoney;

	/// <summary>
	/// Objects of each type still available, indexed by (int)ObjectTypes and allocated in Awake. A
	/// type with a count of zero is skipped when switching and cannot be previewed or planted.
	/// </summary>
	public int[] ObjectCounts;
	public ObjectTypes ObjectInHandType;
	/// <summary>
	/// SwitchObjectInHand treats this value as one past the last type and wraps from it to Nothing,
	/// so it must match the ObjectTypes enum.
	/// </summary>
	public const int ObjectTypesCount = 11;

	/// <summary>
	/// Degrees per rotation step. A scroll delta or slider unit is multiplied by it, so one notch
	/// is 15 degrees and slider value 6 is 90 degrees.
	/// </summary>
	public const float MinRotationChange = 15f;

	Transform _transform;
	Text ItemText;
	/// <summary>
	/// Found on the "A*" object only when first needed, in MoveOutOfTheWay and Update.
	/// </summary>
	Grid grid;

	/// <summary>
	/// Layers checked within 0.8 units of the player, triggers included, before a slime may be
	/// planted.
	/// </summary>
	public LayerMask SlowTrapMask;

	public GameObject TimerBombPrefab;
	public GameObject MagneticBombPrefab;
	public GameObject StickerBombPrefab;
	public GameObject HammerinHandPrefab;
	public GameObject HammerPrefab;
	public GameObject UnplacedHammerPrefab;
	public GameObject LineTurretinHandPrefab;
	public GameObject LineTurretPrefab;
	public GameObject UnplacedLineTurretPrefab;
	public GameObject BlastTurretinHandPrefab;
	public GameObject BlastTurretPrefab;
	public GameObject UnplacedBlastTurretPrefab;
	/// <summary>
	/// Swapped onto the blast turret preview while its placement is blocked.
	/// </summary>
	public Material UnplaceableBlastTurretMaterial;
	/// <summary>
	/// Captured in Start from the preview prefab's shared material, so the blocked look can be
	/// undone.
	/// </summary>
	private Material UnplacedBlastTurretMaterial;
	public GameObject SwingingHammerinHandPrefab;
	public GameObject SwingingHammerPrefab;
	public GameObject UnplacedSwingingHammerPrefab;
	public GameObject SpikeTrapPrefab;
	public GameObject SpikeTrapUnplacedPrefab;
	public GameObject SpikeTrapinHandPrefab;
	public GameObject SlimePrefab;
	public GameObject SlimeUnplacedPrefab;
	public GameObject SlimeinHandPrefab;
	public GameObject WallPrefab;
	public GameObject WallinHandPrefab;

	/// <summary>
	/// 0 means no blast turret preview, 1 means the preview shows as placeable and -1 means it
	/// shows as blocked. CheckSwitchBlastTurretMaterial reads it so the material changes only when
	/// the state changes.
	/// </summary>
	int BlastTurretPlacementState;

	/// <summary>
	/// Holds the screen position of the last left click, which is then replaced by the ground hit
	/// point or the nearest walkable node.
	/// </summary>
	Vector3 ClickPosition;
	/// <summary>
	/// The player's starting height, reused as the height of click targets.
	/// </summary>
	float yPos;
	int GroundLayerMask;

	Animation anim;
	Unit theUnit;
	/// <summary>
	/// Seconds given to the next timer bomb. The wheel and keys keep it between 1 and 30 in steps
	/// of 0.25, and the slider sets it rounded to one decimal.
	/// </summary>
	public float FuseTime;
	/// <summary>
	/// Yaw in degrees applied to previews and planted objects. ChangeObjectParameter wraps it into
	/// [0, 360), and SetupObjectInHand resets it to 0 whenever the held object changes.
	/// </summary>
	public static float PlantedRotation;

	DropObject DropScript;

	/// <summary>
	/// True while a "TempObjectInGround" preview exists; DisplayObjectOnGround returns early while
	/// it is set, so only one preview is built at a time.
	/// </summary>
	public static bool DisplayingObjectOnGround;
	/// <summary>
	/// Countdown in seconds during which left-click movement is ignored. Switching and undo raise
	/// it to at least 0.15.
	/// </summary>
	public static float MovementDisabledSecs;
	/// <summary>
	/// Set only when CheckPlayerButtons hid the button, so it re-shows only the buttons it hid
	/// itself.
	/// </summary>
	bool NextButtonHiddenByCamera;
	bool UndoButtonHiddenByCamera;

	/// <summary>
	/// One entry per recorded placement, in the form type!angles!position*. Undo removes the last
	/// entry.
	/// </summary>
	public string PlacedObjects;
	/// <summary>
	/// Seconds the undo button stays visible after a plant. Start sets -10 so the countdown in
	/// Update, which runs only at 0 or above, stays idle until the first plant.
	/// </summary>
	float UndoEnabledSeconds;
	/// <summary>
	/// The name and type of the one object Undo can remove. Undo clears them afterwards, so a
	/// second undo in a row does nothing.
	/// </summary>
	public string LastPlantedName;
	ObjectTypes LastPlantedType;



	void Awake()
	{
		// Allocated here rather than in Start, so the array exists before any Start method runs.
		ObjectCounts = new int[ObjectTypesCount];
		_transform = transform;
		yPos = _transform.position.y;
		ObjectInHandType = ObjectTypes.Nothing;
	}

	void Start()
	{
		// Example for level 3, base 700: Easy gives 1400, Normal gives 700*13/10 + 200 = 1110,
		// Hard gives 700 - 200 = 500, and Nightmare sets a fixed 400.
		switch( Main.CurrentLevel )
		{
		case 1:
			MoneyLeft = new SafeInt( 1000 );
			break;
		case 2:
			MoneyLeft = new SafeInt( 500 );
			break;
		case 3:
			MoneyLeft = new SafeInt( 700 );
			break;
		case 4:
			MoneyLeft = new SafeInt( 650 );
			break;
		case 5:
			MoneyLeft = new SafeInt( 650 );
			break;
		case 6:
			MoneyLeft = new SafeInt( 700 );
			break;
		case 7:
			MoneyLeft = new SafeInt( 1250 );
			break;
		case 8:
			MoneyLeft = new SafeInt( 1050 );
			break;
		case 9:
			MoneyLeft = new SafeInt( 1250 );
			break;
		case 10:
			MoneyLeft = new SafeInt( 3200 );
			break;
		case 11:
			MoneyLeft = new SafeInt( 1800 );
			break;
		case 12:
			MoneyLeft = new SafeInt( 3200 );
			break;
		case 13:
			MoneyLeft = new SafeInt( 2800 );
			break;
		case 14:
			MoneyLeft = new SafeInt( 4000 );
			break;
		case 15:
			MoneyLeft = new SafeInt( 2000 );
			break;
		case 16:
			MoneyLeft = new SafeInt( 800 );
			break;
		case 17:
			MoneyLeft = new SafeInt( 4000 );
			break;
		case 18:
			MoneyLeft = new SafeInt( 2900 );
			break;
		case 19:
			MoneyLeft = new SafeInt( 1850 );
			break;
		case 20:
			MoneyLeft = new SafeInt( 5300 );
			break;
		case 21:
			MoneyLeft = new SafeInt( 11500 );
			break;
		case 22:
			MoneyLeft = new SafeInt( 4400 );
			break;
		case 23:
			MoneyLeft = new SafeInt( 6700 );
			break;
		case 24:
			MoneyLeft = new SafeInt( 99000 );
			break;
		default:
			MoneyLeft = new SafeInt( 6600 );
			break;
		}

		UnadjustedStartingMoney = new SafeInt( MoneyLeft.GetValue() );

		// A difficulty value that matches none of these cases leaves the base amount unchanged.
		switch( Settings.Difficulty )
		{
		case ( (int)Difficulty.Easy ):
			MoneyLeft = new SafeInt( MoneyLeft.GetValue() * 2 );
			break;
		case ( (int)Difficulty.Normal ):
			// The integer product is divided as a float and then truncated. For example, 1850*13 =
			// 24050, divided by 10 gives 2405, plus 200 gives 2605.
			float f = ( MoneyLeft.GetValue() * 13 / 10f );
			MoneyLeft = new SafeInt( 200 + (int)f );
			break;
		case ( (int)Difficulty.Hard ):
			// Hard either sets a fixed amount or subtracts from the base. Levels 4 and 5 keep the
			// base, and levels without their own case lose 150.
			switch( Main.CurrentLevel )
			{
			case 1:
				MoneyLeft = new SafeInt( 480 );
				break;
			case 2:
			case 3:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 200 );
				break;
			case 4:
			case 5:
				break;
			case 6:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 100 );
				break;
			case 7:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 200 );
				break;
			case 8:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 50 );
				break;
			case 9:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 150 );
				break;
			case 10:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 300 );
				break;
			case 12:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 200 );
				break;
			case 15:
			case 18:
			case 19:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 100 );
				break;
			case 24:
				MoneyLeft = new SafeInt( 14990 );
				break;
			default:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 150 );
				break;
			}
			break;
		case ( (int)Difficulty.Nightmare ):
			// Nightmare replaces the budget outright on levels 1-4, 7-9 and 24, and subtracts from
			// the base elsewhere, 300 by default.
			switch( Main.CurrentLevel )
			{
			case 1:
				MoneyLeft = new SafeInt( 300 );
				break;
			case 2:
				MoneyLeft = new SafeInt( 200 );
				break;
			case 3:
				MoneyLeft = new SafeInt( 400 );
				break;
			case 4:
				MoneyLeft = new SafeInt( 600 );
				break;
			case 5:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 150 );
				break;
			case 6:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 300 );
				break;
			case 7:
				MoneyLeft = new SafeInt( 800 );
				break;
			case 8:
				MoneyLeft = new SafeInt( 900 );
				break;
			case 9:
				MoneyLeft = new SafeInt( 950 );
				break;
			case 10:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 650 );
				break;
			case 12:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 350 );
				break;
			case 15:
			case 18:
			case 19:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 150 );
				break;
			case 24:
				MoneyLeft = new SafeInt( 14000 );
				break;
			default:
				MoneyLeft = new SafeInt( MoneyLeft.GetValue() - 300 );
				break;
			}
			break;
		}

		BlastTurretPlacementState = 0;
		UnplacedBlastTurretMaterial = UnplacedBlastTurretPrefab.GetComponent<Renderer>().sharedMaterial;

		MovementDisabledSecs = 0f;

		theUnit = GetComponent<Unit>();
		DropScript = GetComponent<DropObject>();

		anim = GetComponent<Animation>();
		anim[ "Walk" ].speed = WalkAnimSpeed;
		anim[ "Plant" ].speed = 9f;

		DisplayingObjectOnGround = false;
		NextButtonHiddenByCamera = false;
		UndoButtonHiddenByCamera = false;
		// A negative value keeps the undo countdown in Update idle until the first plant sets it
		// to 30.
		UndoEnabledSeconds = - 10f;
		LastPlantedName = string.Empty;
		LastPlantedType = ObjectTypes.Nothing;

		GroundLayerMask = LayerMask.GetMask( new string[] { "Ground" } );

		FuseTime = 3f;
		PlantedRotation = 0f;

		// The Inventory scene is loaded additively the first time; if its object already exists,
		// it is re-enabled instead.
		if( !Mainmenu.On )
		{
			GameObject inv = GameObject.Find( "Inventory" );
			if( !inv )
			{
				SceneManager.LoadScene( "Inventory", LoadSceneMode.Additive ); // Start Inventory
			}
			else
			{
				Inventory i = inv.GetComponent<Inventory>();
				if( i )
				{
					i.Enable( true ); // Start Inventory
				}
			}
		}

		// Child 0 of "TextOnTop" is the next-object button and child 1 is the undo button; the
		// other methods use these indexes too.
		GameObject textOnTop = GameObject.Find( "TextOnTop" );
		if( textOnTop )
		{
			ItemText = textOnTop.GetComponent<Text>();
			ItemText.text = "No objects.";

			// Next Weapon Button
			Button butt = textOnTop.transform.GetChild( 0 ).gameObject.GetComponent<Button>();
			// Old listeners are removed first, so each click calls this controller's handler only
			// once.
			butt.onClick.RemoveAllListeners();
			butt.onClick.AddListener( SwitchObjectInHand );

			// Undo Button
			butt = textOnTop.transform.GetChild( 1 ).gameObject.GetComponent<Button>();
			butt.onClick.RemoveAllListeners();
			butt.onClick.AddListener( Undo );
		}
	}

	void OpenPlacementDialog()
	{
		GameObject pd = GameObject.Find( "PlacementDialog" );
		if( pd )
		{
			PlacementDialog d = pd.GetComponent<PlacementDialog>();
			if( d )
			{
				// The preview is shown together with the dialog so the slider's changes are
				// visible on the ground.
				d.Open();
				DisplayObjectOnGround();
			}
		}
	}

	public void SwitchObjectInHand()
	{
		// Any preview of the previous object is removed before the held type changes.
		CheckDestroyTemporaryObjectOnGround();

		// Briefly blocks click movement after the button press.
		if( MovementDisabledSecs < 0.15f )
		{
			MovementDisabledSecs = 0.15f;
		}

		// Clears the UI selection so the clicked button no longer stays selected.
		EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject( null );

		// Steps forward through the types, skipping those with a count of zero and wrapping from
		// the last type to Nothing. For example, with counts only for types 3 and 7 while holding
		// 3, it tries 4 to 6 and stops at 7. If it comes back to the starting type, the loop ends,
		// and a zero count there leaves Nothing in hand.
		ObjectTypes oldType = ObjectInHandType;
		do
		{
			ObjectInHandType += 1;
			if( ObjectInHandType == (ObjectTypes)ObjectTypesCount )
			{
				ObjectInHandType = ObjectTypes.Nothing;
			}
		}
		while( ( ObjectCounts[ ( (int)ObjectInHandType ) ] == 0 ) && ( ObjectInHandType != oldType ) );

		if( ObjectCounts[ ( (int)ObjectInHandType ) ] == 0 ) 
		{
			ObjectInHandType = ObjectTypes.Nothing;
		}

		SetupObjectInHand();
	}

	public void Undo()
	{
		// Hides the undo window at once; the button itself is shown or hidden by other methods.
		UndoEnabledSeconds = 0f;

		if( MovementDisabledSecs < 0.15f )
		{
			MovementDisabledSecs = 0.15f;
		}

		EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject( null );

		if( LastPlantedType == ObjectTypes.Nothing )
		{
			return;
		}

		// The object is found by the unique name that planting gave it. If it is already gone,
		// nothing is refunded.
		GameObject o = GameObject.Find( LastPlantedName );
		if( !o )
		{
			return;
		}

		Main.MainScript.PlayClickSound();

		Destroy( o );

		// Hammer children were detached and renamed by UnparentHammerChildren with these suffixes,
		// so they must be found by name and destroyed separately.
		if( ( LastPlantedType == ObjectTypes.SwingingHammerTrap ) || ( LastPlantedType == ObjectTypes.HammerTrap ) )
		{
			o = GameObject.Find( LastPlantedName + " unwalkablebox" );
			if( o != null )
			{
				Destroy( o );
			}

			o = GameObject.Find( LastPlantedName + " MetalPole" );
			if( o != null )
			{
				Destroy( o );
			}
		}

		LastPlantedName = string.Empty;
		// Returns the undone object to the available count.
		ObjectCounts[ ( (int)LastPlantedType ) ] += 1;

		// Last Placed Object is removed from the PlacedObjects string
		int ii = PlacedObjects.Length - 2;
		// Scans back from the second-to-last character, because the last one is the '*' that
		// closes the newest entry. It keeps everything up to the previous '*'. For example,
		// "3!a!p*5!b!q*" becomes "3!a!p*". If no earlier '*' is found, or it sits before index 2,
		// the string is cleared.
		for( ; ii > -1; ii-- )
		{
			if( PlacedObjects[ ii ] == '*' )
			{
				PlacedObjects = PlacedObjects.Substring( 0, ii + 1 );
				break;
			}
		}

		if( ii < 2 )
		{
			PlacedObjects = string.Empty;
		}

		// Counts types with a nonzero count, stopping at two. The next-object button is shown
		// again when two or more types are available, because SetupObjectInHand hides it when
		// fewer remain.
		int counter = 0;
		foreach( int i in ObjectCounts )
		{
			if( i != 0 )
			{
				counter++;

				if( counter == 2 )
				{
					break;
				}
			}
		}
		if( counter > 1 )
		{
			GameObject to = GameObject.Find( "TextOnTop" );
			if( to )
			{
				to.transform.GetChild( 0 ).gameObject.SetActive( true );
			}
		}

		// The undone type goes back into the hand, with its in-hand model rebuilt.
		ObjectInHandType = LastPlantedType;
		LastPlantedType = ObjectTypes.Nothing;
		SetupObjectInHand();
	}

	void SetupObjectInHand()
	{
		// The new model is placed under the same slot as the current held object, or under
		// "WeaponSlot" if nothing is held. It is created with worldPositionStays false, so it
		// takes the prefab's local pose.
		GameObject objectInHand = GameObject.FindWithTag( "ObjectInHand" );
		Transform weaponSlot;
		if( objectInHand )
		{
			weaponSlot = objectInHand.transform.parent;
		}
		else
		{
			weaponSlot = GameObject.Find( "WeaponSlot" ).transform;
		}

		// Resetting here keeps the "0 degrees" texts below accurate.
		PlantedRotation = 0f;

		switch( ObjectInHandType )
		{
		case ObjectTypes.TimerBomb:
			Instantiate( TimerBombPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Timer: " + FuseTime + " seconds.";
			}
			break;
		case ObjectTypes.MagneticBomb:
			Instantiate( MagneticBombPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Explodes when clicked.";
			}
			break;
		case ObjectTypes.StickerBomb:
			Instantiate( StickerBombPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Explodes if stepped on.";
			}
			break;
		case ObjectTypes.LineTurret:
			Instantiate( LineTurretinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Line Turret. Rotation: 0 degrees.";
			}
			break;
		case ObjectTypes.BlastTurret:
			Instantiate( BlastTurretinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Blast Turret. Rotation: 0 degrees.";
			}
			break;
		case ObjectTypes.HammerTrap:
			Instantiate( HammerinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Rotation: 0 degrees.";
			}
			break;
		case ObjectTypes.SwingingHammerTrap:
			Instantiate( SwingingHammerinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Rotation: 0 degrees.";
			}
			break;
		case ObjectTypes.Wall:
			Instantiate( WallinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Wall. Rotation: 0 degrees.";
			}
			break;
		case ObjectTypes.SpikeTrap:
			Instantiate( SpikeTrapinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Kills if stepped on.";
			}
			break;
		case ObjectTypes.SlowTrap:
			Instantiate( SlimeinHandPrefab, weaponSlot, false );
			if( ItemText )
			{
				ItemText.text = "Slows anything on it.";
			}
			break;
		default:
			if( ItemText )
			{
				ItemText.text = "No objects.";
			}
			break;
		}

		// When Nothing is held, the counter stays at 0, so the next-object button is always
		// hidden.
		int counter = 0;
		if( ObjectInHandType != ObjectTypes.Nothing )
		{
			foreach( int i in ObjectCounts )
			{
				if( i != 0 )
				{
					counter++;

					if( counter == 2 )
					{
						break;
					}
				}
			}
		}
		if( counter < 2 )
		{
			GameObject to = GameObject.Find( "TextOnTop" );
			if( to )
			{
				to.transform.GetChild( 0 ).gameObject.SetActive( false );
			}
		}

		// The old held object is destroyed only after the new one has been created.
		if( objectInHand )
		{
			Destroy( objectInHand );
		}
	}

	public void CheckDestroyTemporaryObjectOnGround()
	{
		if( !DisplayingObjectOnGround )
		{
			return;
		}

		// The flag and blast turret state are cleared even when no preview object can be found.
		DisplayingObjectOnGround = false;
		BlastTurretPlacementState = 0;

		GameObject o = GameObject.Find( "TempObjectInGround" );
		if( !o )
		{
			return;
		}

		Destroy( o );
	}

	public void CheckPlayerButtons()
	{
		// Returns early when both buttons are inactive and neither was hidden by this method,
		// since there is nothing to hide or restore.
		GameObject textOnTop = GameObject.Find( "TextOnTop" );

		if( textOnTop )
		{
			if( ( !textOnTop.transform.GetChild( 0 ).gameObject.activeInHierarchy ) && 
				( !NextButtonHiddenByCamera ) &&
				( !textOnTop.transform.GetChild( 1 ).gameObject.activeInHierarchy ) &&
				( !UndoButtonHiddenByCamera ) ) 
			{
				return;
			}
		}
		else
		{
			return;
		}

		RaycastHit hit;
		// Casts a ray from the camera through the player's on-screen position. If the first hit is
		// not the player or the held object, something lies between them, so the buttons are
		// hidden.
		Ray ray = Main.MainCamera.ViewportPointToRay( Main.MainCamera.WorldToViewportPoint( _transform.position ) );
		if( !Physics.Raycast( ray, out hit ) || ( ( hit.collider.tag != "Player" ) && ( hit.collider.tag != "ObjectInHand" ) ) )
		{
			if( ( !NextButtonHiddenByCamera ) && ( textOnTop.transform.GetChild( 0 ).gameObject.activeInHierarchy ) )
			{
				textOnTop.transform.GetChild( 0 ).gameObject.SetActive( false );
				NextButtonHiddenByCamera = true;
			}

			if( ( !UndoButtonHiddenByCamera ) && ( textOnTop.transform.GetChild( 1 ).gameObject.activeInHierarchy ) )
			{
				textOnTop.transform.GetChild( 1 ).gameObject.SetActive( false );
				UndoButtonHiddenByCamera = true;
			}
		}
		else
		{
			// Buttons are restored only when this method hid them; buttons hidden for other
			// reasons stay hidden.
			if( NextButtonHiddenByCamera )
			{
				textOnTop.transform.GetChild( 0 ).gameObject.SetActive( true );
				NextButtonHiddenByCamera = false;
			}

			if( UndoButtonHiddenByCamera )
			{
				textOnTop.transform.GetChild( 1 ).gameObject.SetActive( true );
				UndoButtonHiddenByCamera = false;
			}
		}
	}

	void ChangeObjectParameter( float theChange )
	{
		// For timer bombs, each call changes the fuse by 0.25 in the direction of theChange,
		// whatever its size. For example, scrolling down at 1.25 gives 1.0, and at 1.0 nothing
		// changes.
		if( ObjectInHandType == ObjectTypes.TimerBomb )
		{
			if( theChange > 0f )
			{
				if( FuseTime < 30f )
				{
					FuseTime += 0.25f;

					if( PlacementDialog.IsOpen )
					{
						PlacementDialog.TheSlider.value += 0.25f;
					}
				}
			}
			else
			{
				if( FuseTime > 1f )
				{
					FuseTime -= 0.25f;

					if( PlacementDialog.IsOpen )
					{
						PlacementDialog.TheSlider.value -= 0.25f;
					}

					if( FuseTime < 1f )
					{
						FuseTime = 1f;

						if( PlacementDialog.IsOpen )
						{
							PlacementDialog.TheSlider.value = 1f;
						}
					}
				}
			}

			// The timer text is updated on every call, even when the fuse stayed at a limit.
			ItemText.text = "Timer: " + FuseTime + " seconds.";
		}
		else if( ( ObjectInHandType != ObjectTypes.SlowTrap ) &&
			( ObjectInHandType != ObjectTypes.SpikeTrap ) &&
			( ObjectInHandType != ObjectTypes.MagneticBomb ) &&
			( ObjectInHandType != ObjectTypes.StickerBomb ) )
		{
			// The change is added in degrees and then wrapped. For example, 345 + 15 = 360 becomes
			// 0 and the slider drops by 23, while 0 - 15 = -15 becomes 345 and the slider rises by
			// 23.
			float turn360 = 360f;
			float theChange360 = MinRotationChange * theChange;
			PlantedRotation += theChange360;

			if( PlacementDialog.IsOpen )
			{
				PlacementDialog.TheSlider.value += theChange;
			}

			if( theChange > 0f )
			{
				if( PlantedRotation >= turn360 )
				{
					PlantedRotation -= turn360;

					if( PlacementDialog.IsOpen )
					{
						PlacementDialog.TheSlider.value -= 23;
					}
				}
			}
			else
			{
				if( PlantedRotation < 0f )
				{
					PlantedRotation += turn360;

					if( PlacementDialog.IsOpen )
					{
						PlacementDialog.TheSlider.value += 23;
					}
				}
			}

			// The unwrapped change is passed on; a relative rotation by it gives the same facing
			// as the wrapped value.
			ChangePlantedRotation( theChange360 );
		}
	}

	public void SliderAdjustObjectParameter( float theSliderValue )
	{
		if( ObjectInHandType == ObjectTypes.TimerBomb )
		{
			// The slider value is used directly as seconds, rounded to one decimal; for example,
			// 3.14 becomes 3.1.
			FuseTime = (float)Math.Round( theSliderValue, 1 );
			ItemText.text = "Timer: " + FuseTime + " seconds.";
		}
		else if( ( ObjectInHandType != ObjectTypes.SlowTrap ) &&
			( ObjectInHandType != ObjectTypes.SpikeTrap ) &&
			( ObjectInHandType != ObjectTypes.MagneticBomb ) &&
			( ObjectInHandType != ObjectTypes.StickerBomb ) )
		{
			// The slider works in steps. Passing the difference from the current angle lets the
			// relative rotation in ChangePlantedRotation land on the new angle. For example, going
			// from 30 degrees to slider value 6 rotates by 60.
			theSliderValue *= MinRotationChange;
			float difference = theSliderValue - PlantedRotation;
			PlantedRotation = theSliderValue;
			ChangePlantedRotation( difference );
		}
	}

	void ChangePlantedRotation( float theRotation )
	{
		if( ItemText )
		{
			// The rotation text is updated even when no preview is shown.
			ItemText.text = "Rotation: " + PlantedRotation + " degrees.";
		}

		if( !DisplayingObjectOnGround )
		{
			return;
		}

		GameObject o = GameObject.Find( "TempObjectInGround" );
		if( !o )
		{
			return;
		}

		// The blast turret gets an absolute yaw and its placement is checked again. Other previews
		// are rotated by the change, and the swinging hammer turns about the down axis, as it does
		// when planted.
		if( ObjectInHandType == ObjectTypes.BlastTurret )
		{
			Transform objTran = o.transform;
			objTran.eulerAngles = new Vector3( objTran.eulerAngles.x, PlantedRotation, objTran.eulerAngles.z );
			CheckSwitchBlastTurretMaterial( objTran );
		}
		else
		{
			o.transform.Rotate( ( ( ObjectInHandType == ObjectTypes.SwingingHammerTrap ) ? Vector3.down : Vector3.up ) * theRotation );
		}
	}

	public void DisplayObjectOnGround()
	{
		// Requires at least one object of the held type and no existing preview.
		if( ObjectCounts[ ( (int)ObjectInHandType ) ] < 1 || DisplayingObjectOnGround )
		{
			return;
		}

		DisplayingObjectOnGround = true;
		BlastTurretPlacementState = 0;

		switch( ObjectInHandType )
		{
		case ObjectTypes.TimerBomb:
		case ObjectTypes.MagneticBomb:
		case ObjectTypes.StickerBomb:
			// For bombs, the held object itself becomes the preview. A clone stays in the hand
			// slot, and because the preview is detached, renamed and untagged, later lookups of
			// "ObjectInHand" find the clone.
			GameObject ob = GameObject.FindWithTag( "ObjectInHand" );

			Instantiate( ob, ob.transform.parent, true );
			ob.transform.parent = null;

			ob.name = "TempObjectInGround";
			ob.tag = "Untagged";

			if( ObjectInHandType == ObjectTypes.MagneticBomb )
			{
				ob.transform.position = new Vector3( ob.transform.position.x, 0f, ob.transform.position.z );
				ob.transform.rotation = Quaternion.identity;
			}
			else if( ObjectInHandType == ObjectTypes.StickerBomb )
			{
				ob.transform.position = new Vector3( ob.transform.position.x, 0f, ob.transform.position.z );
				ob.transform.rotation = transform.rotation;
			}
			else
			{
				ob.transform.rotation = transform.rotation;
				ob.transform.Rotate( new Vector3( -90f, -180f, 0f ) );
				ob.transform.position = new Vector3( ob.transform.position.x, 0.088f, ob.transform.position.z );
			}
			break;
		case ObjectTypes.LineTurret:
			// Other types are built from their unplaced prefab at the player's x and z, using the
			// prefab's own height and rotation, and then turned by the current PlantedRotation.
			GameObject go = Instantiate( UnplacedLineTurretPrefab, new Vector3( _transform.position.x, UnplacedLineTurretPrefab.transform.position.y, _transform.position.z ), UnplacedLineTurretPrefab.transform.rotation );
			go.name = "TempObjectInGround";
			if( PlantedRotation != 0f )
			{
				go.transform.Rotate( Vector3.up * PlantedRotation );
			}
			break;
		case ObjectTypes.BlastTurret:
			GameObject gb = Instantiate( UnplacedBlastTurretPrefab, new Vector3( _transform.position.x, UnplacedBlastTurretPrefab.transform.position.y, _transform.position.z ), UnplacedBlastTurretPrefab.transform.rotation );
			gb.name = "TempObjectInGround";
			if( PlantedRotation != 0f )
			{
				gb.transform.eulerAngles = new Vector3( gb.transform.eulerAngles.x, PlantedRotation, gb.transform.eulerAngles.z );
			}
			// The state is set to 1 first because CheckSwitchBlastTurretMaterial returns at once
			// when it is 0.
			BlastTurretPlacementState = 1;
			CheckSwitchBlastTurretMaterial( gb.transform );
			break;
		case ObjectTypes.HammerTrap:
			GameObject goa = Instantiate( UnplacedHammerPrefab, new Vector3( _transform.position.x, UnplacedHammerPrefab.transform.position.y, _transform.position.z ), UnplacedHammerPrefab.transform.rotation );
			goa.name = "TempObjectInGround";
			if( PlantedRotation != 0f )
			{
				goa.transform.Rotate( Vector3.up * PlantedRotation );
			}
			break;
		case ObjectTypes.SwingingHammerTrap:
			GameObject gog = Instantiate( UnplacedSwingingHammerPrefab, new Vector3( _transform.position.x, UnplacedSwingingHammerPrefab.transform.position.y, _transform.position.z ), UnplacedSwingingHammerPrefab.transform.rotation );
			gog.name = "TempObjectInGround";
			if( PlantedRotation != 0f )
			{
				gog.transform.Rotate( Vector3.down * PlantedRotation );
			}
			break;
		case ObjectTypes.SpikeTrap:
			// Rotating does not have any use
			GameObject oa = Instantiate( SpikeTrapUnplacedPrefab, new Vector3( _transform.position.x, SpikeTrapUnplacedPrefab.transform.position.y, _transform.position.z ), SpikeTrapUnplacedPrefab.transform.rotation );
			// Always placed with the prefab's rotation; PlantedRotation is not applied.
			oa.name = "TempObjectInGround";
			break;
		case ObjectTypes.SlowTrap:
			// Rotating does not have any use
			GameObject og = Instantiate( SlimeUnplacedPrefab, new Vector3( _transform.position.x, SlimeUnplacedPrefab.transform.position.y, _transform.position.z ), SlimeUnplacedPrefab.transform.rotation );
			og.name = "TempObjectInGround";
			break;
		case ObjectTypes.Wall:
			// The wall preview uses the real wall prefab. Its tag, layer and collider are removed
			// so that raycasts and sphere checks do not hit it.
			GameObject obj = Instantiate( WallPrefab, new Vector3( _transform.position.x, WallPrefab.transform.position.y, _transform.position.z ), WallPrefab.transform.rotation );
			obj.tag = "Untagged";
			obj.layer = 0;

			Collider co = obj.GetComponent<Collider>();
			Destroy( co );

			if( PlantedRotation != 0f )
			{
				obj.transform.Rotate( Vector3.up * PlantedRotation );
			}
			obj.name = "TempObjectInGround";

			Renderer re = obj.GetComponent<Renderer>();
			if( re )
			{
				// Setting alpha to 180 of 255 makes the preview partly see-through. Reading
				// re.material gives this renderer its own material copy, so other walls keep their
				// colour.
				Color32 c = re.material.color;
				c.a = 180;
				re.material.SetColor( "_Color", c );
			}
			break;
		default:
			break;
		}
	}

	public void CheckSwitchBlastTurretMaterial( Transform theBlastTurretTransform )
	{
		if( BlastTurretPlacementState == 0 )
		{
			return;
		}

		// A placement is blocked if child 0 is within 0.5 units of an Unwalkable collider or the
		// turret centre is within 0.7 units of one. PlantObjectInHand repeats these same tests.
		Transform sphereTransform = theBlastTurretTransform.GetChild( 0 );
		int layerMask = 1 << LayerMask.NameToLayer( "Unwalkable" );

		if( Physics.CheckSphere( sphereTransform.position, 0.5f, layerMask, QueryTriggerInteraction.Ignore ) ||
			Physics.CheckSphere( theBlastTurretTransform.position, 0.7f, layerMask, QueryTriggerInteraction.Ignore ) )
		{
			// Already shown as blocked, so the material is left as it is.
			if( BlastTurretPlacementState == -1 )
			{
				return;
			}

			Renderer rend = theBlastTurretTransform.GetComponent<Renderer>();
			rend.material = UnplaceableBlastTurretMaterial;
			BlastTurretPlacementState = -1;
			return;
		}

		// A placement is also blocked if child 1's forward ray, over the Default and Unwalkable
		// layers, first hits a collider tagged "PlayerWall".
		sphereTransform = theBlastTurretTransform.GetChild( 1 );
		Ray ray = new Ray( sphereTransform.position, sphereTransform.forward );
		RaycastHit hit;
		int layerMask2 = LayerMask.GetMask( new string[] { "Default", "Unwalkable" } );
		if( BlastTurretPlacementState == 1 )
		{
			if( ( Physics.Raycast( ray, out hit, Mathf.Infinity, layerMask2, QueryTriggerInteraction.Ignore ) ) && ( hit.collider.tag == "PlayerWall" ) )
			{
				Renderer rend = theBlastTurretTransform.GetComponent<Renderer>();
				rend.material = UnplaceableBlastTurretMaterial;
				BlastTurretPlacementState = -1;
			}
		}
		else
		{
			// From the blocked state, the normal material returns only when the ray no longer hits
			// a "PlayerWall".
			if( !Physics.Raycast( ray, out hit, Mathf.Infinity, layerMask2, QueryTriggerInteraction.Ignore ) || ( hit.collider.tag != "PlayerWall" ) )
			{
				Renderer rend = theBlastTurretTransform.GetComponent<Renderer>();
				rend.material = UnplacedBlastTurretMaterial;
				BlastTurretPlacementState = 1;
			}
		}
	}

	public void StopWalking()
	{
		// Cross-fades to idle only while walking, so other animations such as planting are not cut
		// off.
		if( anim.IsPlaying( "Walk" ) )
		{
			anim.CrossFade( theUnit.IdleAnimationName, 0.2f );
		}
	}

	public void PlantObjectInHand()
	{
		if( ObjectInHandType == ObjectTypes.SlowTrap )
		{
			// A failed check removes the preview and shows a message; no count is spent.
			if( Physics.CheckSphere( _transform.position, 0.8f, SlowTrapMask, QueryTriggerInteraction.Collide ) )
			{
				CheckDestroyTemporaryObjectOnGround();

				Dialog.Script.Create( "You cannot stack slimes or place one too close to another slime.",
					370, 86, false, CrossFadeTypes.InAndOut, null, null );
				return;
			}
		}
		else if( ObjectInHandType == ObjectTypes.BlastTurret )
		{
			// These checks run only while a preview exists; without one, the turret is planted
			// unchecked.
			GameObject o = GameObject.Find( "TempObjectInGround" );
			if( o )
			{
				Transform objTran = o.transform;
				Transform sphereTransform = objTran.GetChild( 0 );
				int layerMask = 1 << LayerMask.NameToLayer( "Unwalkable" );

				if( Physics.CheckSphere( sphereTransform.position, 0.5f, layerMask, QueryTriggerInteraction.Ignore ) ||
					Physics.CheckSphere( objTran.position, 0.7f, layerMask, QueryTriggerInteraction.Ignore ) )
				{
					CheckDestroyTemporaryObjectOnGround();

					Dialog.Script.Create( "You cannot place the turret so close to an obstacle.",
						370, 86, false, CrossFadeTypes.InAndOut, null, null );
					return;
				}

				sphereTransform = objTran.GetChild( 1 );
				RaycastHit hit;
				int layerMask2 = LayerMask.GetMask( new string[] { "Default", "Unwalkable" } );
				if( ( Physics.Raycast( sphereTransform.position, sphereTransform.forward, out hit, Mathf.Infinity, layerMask2, QueryTriggerInteraction.Ignore ) ) && ( hit.collider.tag == "PlayerWall" ) )
				{
					CheckDestroyTemporaryObjectOnGround();

					Dialog.Script.Create( "You cannot point the turret towards an unobstructed red border.",
						376, 100, false, CrossFadeTypes.InAndOut, null, null );
					return;
				}
			}
		}

		CheckDestroyTemporaryObjectOnGround();

		// The plant animation plays even when the count check below then returns without planting
		// anything.
		anim.Stop();
		anim.Play( "Plant" );
		anim.PlayQueued( "Idle" );

		if( ObjectCounts[ ( (int)ObjectInHandType ) ] < 1 )
		{
			return;
		}

		// The count drops before naming, so each planted object gets the remaining count as a
		// suffix. For example, with 3 walls the suffixes are 2, 1 and 0.
		ObjectCounts[ ( (int)ObjectInHandType ) ]--;
		// Opens a 30-second undo window and shows the undo button.
		UndoEnabledSeconds = 30f;

		GameObject textOnTop = GameObject.Find( "TextOnTop" );
		if( textOnTop )
		{
			textOnTop.transform.GetChild( 1 ).gameObject.SetActive( true );
		}

		GameObject newObject = null;

		switch( ObjectInHandType )
		{
		case ObjectTypes.TimerBomb:
		case ObjectTypes.MagneticBomb:
		case ObjectTypes.StickerBomb:
			// The held bomb becomes the planted one, and a copy stays in the hand only if more
			// remain. DropObject then moves it to TargetPosition.
			newObject = GameObject.FindWithTag( "ObjectInHand" );

			if( ObjectCounts[ ( (int)ObjectInHandType ) ] > 0 )
			{
				Instantiate( newObject, newObject.transform.parent, true );
			}

			newObject.transform.parent = null;
			newObject.tag = "ObjectInGround";
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();

			if( ObjectInHandType == ObjectTypes.MagneticBomb )
			{
				newObject.transform.rotation = Quaternion.identity;
				DropScript.TargetPosition = new Vector3( newObject.transform.position.x, 0f, newObject.transform.position.z );

				// Remote Bomb Dialog
				if( ( Inventory.TutorialState == 5 ) && ( Main.CurrentLevel == 1 ) )
				{
					Dialog.Script.Create( "Good. Get ready to click the Remote Bomb on the ground when the goblin is near it. Click Ready or press R.",
						400, 160, false, CrossFadeTypes.InAndOut,
						null, null );
				}
			}
			else if( ObjectInHandType == ObjectTypes.StickerBomb )
			{
				newObject.transform.rotation = transform.rotation;
				DropScript.TargetPosition = new Vector3( newObject.transform.position.x, 0f, newObject.transform.position.z );

				// Sticker Bomb Dialog
				if( ( Inventory.TutorialState == 2 ) && ( Main.CurrentLevel == 1 ) )
				{
					Dialog.Script.Create( "Good. Let's hope that the goblin will walk right on it. It will not explode unless it is well placed. Click Ready or press R.",
						400, 160, false, CrossFadeTypes.InAndOut,
						null, null );

					// Sticker Bomb Placement Dialog Arrow
					Main.MainScript.CreateArrow( "Arrow1", 110f, ( Screen.height - 50 ), true );
				}
			}
			else
			{
				newObject.transform.rotation = _transform.rotation;
				newObject.transform.Rotate( new Vector3( -90f, -180f, 0f ) );

				DropScript.TargetPosition = new Vector3( newObject.transform.position.x, 0.088f, newObject.transform.position.z );
				// The bomb gets the fuse chosen at the moment of planting.
				newObject.GetComponent<Timerbomb>().FuseTimeLeft = FuseTime;
			}

			LastPlantedName = newObject.name;
			DropScript.ObjectInHandType = ObjectInHandType;
			DropScript.DroppingObject = newObject;
			break;
		case ObjectTypes.LineTurret:
			// Turrets, hammers and walls are created in place. MoveOutOfTheWay then walks the
			// player off the spot, 0.7 units for this turret and 0.9 for the blast turret.
			newObject = Instantiate( LineTurretPrefab, new Vector3( _transform.position.x, LineTurretPrefab.transform.position.y, _transform.position.z ), LineTurretPrefab.transform.rotation );
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();
			LastPlantedName = newObject.name;
			Main.MainScript.PlayHeavyDropSound();
			if( PlantedRotation != 0f )
			{
				newObject.transform.Rotate( Vector3.up * PlantedRotation );
			}
			MoveOutOfTheWay( 0.7f );
			break;
		case ObjectTypes.BlastTurret:
			newObject = Instantiate( BlastTurretPrefab, new Vector3( _transform.position.x, BlastTurretPrefab.transform.position.y, _transform.position.z ), BlastTurretPrefab.transform.rotation );
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();
			LastPlantedName = newObject.name;
			Main.MainScript.PlayHeavyDropSound();
			if( PlantedRotation != 0f )
			{
				newObject.transform.eulerAngles = new Vector3( newObject.transform.eulerAngles.x, PlantedRotation, newObject.transform.eulerAngles.z );
			}
			MoveOutOfTheWay( 0.9f );
			break;
		case ObjectTypes.HammerTrap:
			newObject = Instantiate( HammerPrefab, new Vector3( _transform.position.x, HammerPrefab.transform.position.y, _transform.position.z ), HammerPrefab.transform.rotation );
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();
			LastPlantedName = newObject.name;
			Main.MainScript.PlayHeavyDropSound();
			if( PlantedRotation != 0f )
			{
				newObject.transform.Rotate( Vector3.up * PlantedRotation );
			}
			// Must run after LastPlantedName is set, because the children's new names are built
			// from it.
			UnparentHammerChildren( newObject.transform );
			MoveOutOfTheWay();
			break;
		case ObjectTypes.SwingingHammerTrap:
			newObject = Instantiate( SwingingHammerPrefab, new Vector3( _transform.position.x, SwingingHammerPrefab.transform.position.y, _transform.position.z ), SwingingHammerPrefab.transform.rotation );
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();
			LastPlantedName = newObject.name;
			Main.MainScript.PlayHeavyDropSound();
			if( PlantedRotation != 0f )
			{
				newObject.transform.Rotate( Vector3.down * PlantedRotation );
			}
			UnparentHammerChildren( newObject.transform );
			MoveOutOfTheWay();

			// Swinging Maul Using Dialog
			if( ( Inventory.TutorialState == 3 ) && ( Main.CurrentLevel == 1 ) )
			{
				Inventory.TutorialState++;
				Dialog.Script.Create( "Good. Now place the slowing slime in front of the swinging maul's hitting side.",
					420, 110, false, CrossFadeTypes.InAndOut, null, null );
			}
			break;
		case ObjectTypes.SpikeTrap:
		case ObjectTypes.SlowTrap:
			// The held spike or slime is dropped through DropObject, which is given the final
			// prefab and a target at that prefab's height. LastPlantedName is not updated here.
			newObject = GameObject.FindWithTag( "ObjectInHand" );

			if( ObjectCounts[ ( (int)ObjectInHandType ) ] > 0 )
			{
				Instantiate( newObject, newObject.transform.parent, true );
			}

			newObject.transform.parent = null;
			newObject.tag = "ObjectInGround";
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();

			DropScript.ObjectInHandType = ObjectInHandType;
			DropScript.DroppingObject = newObject;

			if( ObjectInHandType == ObjectTypes.SpikeTrap )
			{
				DropScript.PrefabToPlant = SpikeTrapPrefab;
				DropScript.TargetPosition = new Vector3( _transform.position.x, SpikeTrapPrefab.transform.position.y, _transform.position.z );
			}
			else // SlowTrap
			{
				DropScript.PrefabToPlant = SlimePrefab;
				DropScript.TargetPosition = new Vector3( _transform.position.x, SlimePrefab.transform.position.y, _transform.position.z );
			}
			break;
		case ObjectTypes.Wall:
			newObject = Instantiate( WallPrefab, new Vector3( _transform.position.x, WallPrefab.transform.position.y, _transform.position.z ), WallPrefab.transform.rotation );

			Main.MainScript.PlayHeavyDropSound();
			newObject.name = newObject.name + ObjectCounts[ ( (int)ObjectInHandType ) ].ToString();
			LastPlantedName = newObject.name;
			if( PlantedRotation != 0f )
			{
				// Rotates the new wall by the current PlantedRotation.
				GameObject o = GameObject.Find( newObject.name );
				o.transform.Rotate( Vector3.up * PlantedRotation );
			}

			// Wall Placement Dialog
			if( ( Inventory.TutorialState == 6 ) && ( ObjectCounts[ ( (int)ObjectInHandType ) ] == 2 ) && ( Main.CurrentLevel == 1 ) )
			{
				Dialog.Script.Create( "Good. Now place the rest of the walls and click Ready.",
					380, 100, false, CrossFadeTypes.InAndOut, null, null );
			}
			break;
		}

		LastPlantedType = ObjectInHandType;

		// The record step runs only when DropObject has no object in flight; the bomb, spike and
		// slime branches set one just before this check.
		if( DropScript.DroppingObject == null )
		{
			PlacedObjects += ( (int)ObjectInHandType ).ToString() + '!' +
				ConvertType.Vector3ToSavedString( newObject.transform.localEulerAngles ) + '!' +
				ConvertType.Vector3ToSavedString( newObject.transform.position ) + '*';
		}

		// Using the last object of a type moves the hand on to the next available type.
		if( ObjectCounts[ ( (int)ObjectInHandType ) ] == 0 )
		{
			SwitchObjectInHand();
		}
	}

	void MoveOutOfTheWay( float AmountToMove = 0.75f )
	{
		bool success = false;
		Vector3 targetPos;
		// Looks up the grid the first time it is needed.
		if( grid == null )
		{
			GameObject gird = GameObject.Find( "A*" );
			grid = gird.GetComponent<Grid>();
		}

		// Determine axis of rotation
		if( ( PlantedRotation < 110f ) && ( PlantedRotation > 70f ) )
		{
			// For rotations between 70 and 110 degrees (exclusive), the z offsets are tried first
			// (-z, then +z), then +x and -x. Otherwise the x offsets come first. The first
			// walkable point is used; IsWorldPointWalkable takes it by ref, so it may adjust the
			// target.
			targetPos = new Vector3( _transform.position.x, 0f, _transform.position.z - AmountToMove );
			success = grid.IsWorldPointWalkable( ref targetPos );
			if( !success )
			{
				targetPos = new Vector3( _transform.position.x, 0f, _transform.position.z + AmountToMove );
				success = grid.IsWorldPointWalkable( ref targetPos );
				if( !success )
				{
					targetPos = new Vector3( _transform.position.x + AmountToMove, 0f, _transform.position.z );
					success = grid.IsWorldPointWalkable( ref targetPos );
					if( !success )
					{
						targetPos = new Vector3( _transform.position.x - AmountToMove, 0f, _transform.position.z );
						success = grid.IsWorldPointWalkable( ref targetPos );
					}
				}
			}
		}
		else
		{
			targetPos = new Vector3( _transform.position.x + AmountToMove, 0f, _transform.position.z );
			success = grid.IsWorldPointWalkable( ref targetPos );
			if( !success )
			{
				targetPos = new Vector3( _transform.position.x - AmountToMove, 0f, _transform.position.z );
				success = grid.IsWorldPointWalkable( ref targetPos );
				if( !success )
				{
					targetPos = new Vector3( _transform.position.x, 0f, _transform.position.z - AmountToMove );
					success = grid.IsWorldPointWalkable( ref targetPos );
					if( !success )
					{
						targetPos = new Vector3( _transform.position.x, 0f, _transform.position.z + AmountToMove );
						success = grid.IsWorldPointWalkable( ref targetPos );
					}
				}
			}
		}

		// If no offset is walkable, the player stays where it is.
		if( success )
		{
			theUnit.RequestPathToTarget( ref targetPos );

			// On level 16, Update lets this value fall to 60 or below, about 0.7 s later, then
			// sets it to 0 and rebuilds the grid.
			if( Main.CurrentLevel == 16 )
			{
				MovementDisabledSecs = 60.7f; 
			}
		}
	}

	public void UnparentHammerChildren( Transform theHammerTransform )
	{
		// Expects children named "unwalkablebox" and "MetalPole". They are detached so they remain
		// separate objects, and renamed from LastPlantedName, not from the hammer's own name, so
		// Undo can find them.
		Transform childTransform = theHammerTransform.Find( "unwalkablebox" );
		childTransform.parent = null;
		childTransform.name = LastPlantedName + " unwalkablebox";

		childTransform = theHammerTransform.Find( "MetalPole" );
		childTransform.name = LastPlantedName + " MetalPole";
		childTransform.parent = null;
	}

	public void InstantiateObject( ObjectTypes theObjectType, Vector3 thelocalEulerAngles, Vector3 thePosition, float theParameter = 0f )
	{
		// Builds a finished object directly at the given pose, with no preview, drop or count
		// change. theParameter is used only as the timer bomb's fuse. An unknown type returns
		// without creating anything.
		GameObject ob;
		switch( theObjectType )
		{
		case ObjectTypes.TimerBomb:
			ob = Instantiate( TimerBombPrefab );
			ob.tag = "ObjectInGround";
			ob.GetComponent<Timerbomb>().FuseTimeLeft = theParameter;
			break;
		case ObjectTypes.MagneticBomb:
			ob = Instantiate( MagneticBombPrefab );
			ob.tag = "ObjectInGround";
			break;
		case ObjectTypes.StickerBomb:
			ob = Instantiate( StickerBombPrefab );
			ob.tag = "ObjectInGround";
			break;
		case ObjectTypes.LineTurret:
			ob = Instantiate( LineTurretPrefab );
			break;
		case ObjectTypes.BlastTurret:
			ob = Instantiate( BlastTurretPrefab );
			break;
		case ObjectTypes.HammerTrap:
			ob = Instantiate( HammerPrefab );
			break;
		case ObjectTypes.SwingingHammerTrap:
			ob = Instantiate( SwingingHammerPrefab );
			break;
		case ObjectTypes.SpikeTrap:
			ob = Instantiate( SpikeTrapPrefab );
			ob.tag = "ObjectInGround";
			break;
		case ObjectTypes.SlowTrap:
			ob = Instantiate( SlimePrefab );
			ob.tag = "ObjectInGround";
			break;
		case ObjectTypes.Wall:
			ob = Instantiate( WallPrefab );
			break;
		default:
			return;
		}

		// Adds the first four characters of x and z to the name. For example, x = 12.345 and z =
		// -3.5 add "12.3--3.5".
		string xString = thePosition.x.ToString();
		if( xString.Length > 4 )
		{
			xString = xString.Substring( 0, 4 );
		}
		ob.name += xString + '-';

		string zString = thePosition.z.ToString();
		if( zString.Length > 4 )
		{
			zString = zString.Substring( 0, 4 );
		}
		ob.name += zString;

		ob.transform.localEulerAngles = thelocalEulerAngles;
		ob.transform.position = thePosition;

		// Hammer children are detached as they are when planting by hand.
		if( ( theObjectType == ObjectTypes.SwingingHammerTrap ) || ( theObjectType == ObjectTypes.HammerTrap ) )
		{
			UnparentHammerChildren( ob.transform );
		}
	}

	void Update()
	{
		// Input is handled only while the level timer is not -1 and no main menu, inventory or
		// scene load is active.
		if( ( Main.TimeLeft != -1f ) &&
		    ( !Mainmenu.On ) &&
			// Loading Inventory
		    ( !Main.InventoryOn ) &&
			// Loading WinMenu
		    ( !SceneFading.LoadingScene ) )
		{
			// Disable player movement time before the phoenix puts us out of the cage at the start (and other times like when the remote bomb is moved)
			if( MovementDisabledSecs > 0f )
			{
				// Level 16 gets a one-time grid rebuild when the 60.7 s countdown set in
				// MoveOutOfTheWay falls into the range above 40 and up to 60.
				MovementDisabledSecs -= Time.deltaTime;

				if( ( Main.CurrentLevel == 16 ) && ( MovementDisabledSecs > 40f ) && ( MovementDisabledSecs <= 60f ) )
				{
					MovementDisabledSecs = 0f;
					grid.CreateGrid(false);
				}
			}

			// Hides the undo button once, when its window runs out.
			if( UndoEnabledSeconds >= 0f )
			{
				UndoEnabledSeconds -= Time.deltaTime;
				if( UndoEnabledSeconds <= 0f )
				{
					GameObject textOnTop = GameObject.Find( "TextOnTop" );
					if( textOnTop )
					{
						textOnTop.transform.GetChild( 1 ).gameObject.SetActive( false );
					}
				}
			}


			// Pressing space shows the preview and releasing it plants. A right click opens the
			// placement dialog with a preview. All three need the dialog to be closed.
			if( !PlacementDialog.IsOpen )
			{
				if( Input.GetKeyUp( "space" ) )
				{
					PlantObjectInHand();
				}
				else if( Input.GetKeyDown( "space" ) )
				{
					DisplayObjectOnGround();
				}
				else if( ( Input.GetMouseButtonDown( 1 ) ) && ( ObjectInHandType != ObjectTypes.Nothing ) )
				{
					GameObject pd = GameObject.Find( "PlacementDialog" );
					if( pd )
					{
						PlacementDialog d = pd.GetComponent<PlacementDialog>();
						if( d )
						{
							d.Open();
							DisplayObjectOnGround();
						}
					}
				}
			}

			// Adjust Rotation for the object for Rotatable objects/Adjust Time for timer bombs
			if( ( ObjectInHandType != ObjectTypes.Nothing ) &&
				( ( ( Input.mouseScrollDelta.y != 0 ) && ( !Input.GetKey( KeyCode.LeftShift ) ) ) ||
				( Input.GetKeyDown( KeyCode.Alpha1 ) ) ||
				( Input.GetKeyDown( KeyCode.Alpha2 ) ) ||
				( Input.GetKeyDown( KeyCode.Q ) ) ||
				( Input.GetKeyDown( KeyCode.E ) ) ) )
			{
				// The else-if chain runs one action per frame, in this order: parameter change,
				// switching, undo, click movement, then keyboard movement. Scroll passes its
				// delta; 1 or Q passes +1, and 2 or E passes -1. Scrolling with left Shift held is
				// not handled here.
				if( Input.mouseScrollDelta.y != 0 )
				{
					ChangeObjectParameter( Input.mouseScrollDelta.y );
				}
				else
				{
					if( ( Input.GetKeyDown( KeyCode.Alpha1 ) ) || ( Input.GetKeyDown( KeyCode.Q ) ) )
					{
						ChangeObjectParameter( 1 );
					}
					else
					{
						ChangeObjectParameter( -1 );
					}
				}

				// Rotatable types get a preview after the change; if one already exists, this call
				// does nothing.
				if( ( ObjectInHandType == ObjectTypes.LineTurret ) ||
					( ObjectInHandType == ObjectTypes.BlastTurret ) ||
					( ObjectInHandType == ObjectTypes.HammerTrap ) ||
					( ObjectInHandType == ObjectTypes.SwingingHammerTrap ) ||
					( ObjectInHandType == ObjectTypes.Wall ) )
				{
					DisplayObjectOnGround();
				}
			}
			else if( Input.GetMouseButtonDown( 2 ) ||
					 Input.GetKeyUp( KeyCode.Tab ) ||
					 Input.GetKeyUp( KeyCode.Menu ) )
			{
				// Switching and undo are both blocked while the placement dialog is open.
				if( !PlacementDialog.IsOpen )
				{
					SwitchObjectInHand();
				}
			}
			else if( Input.GetKeyUp( KeyCode.Delete ) ||
					 Input.GetKeyUp( KeyCode.U ) ||
					 ( ( Input.GetKey( KeyCode.LeftControl ) ) && ( Input.GetKeyUp( KeyCode.Z ) ) ) )
			{
				if( !PlacementDialog.IsOpen )
				{
					Undo();
				}
			}
			else if( ( MovementDisabledSecs <= 0f ) && !EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown( 0 ) ) // clicked
			{
				// A left click moves the player only when the pointer is not over the UI and
				// movement is not disabled.
				ClickPosition = Input.mousePosition;

				RaycastHit hit;
				Ray ray = Main.MainCamera.ScreenPointToRay( ClickPosition );
				if( Physics.Raycast( ray, out hit, Mathf.Infinity, GroundLayerMask ) )
				{
					// The ground hit is kept at the player's height. An unwalkable node is
					// replaced by the closest walkable node within 30. A world position of (-1,
					// -1, -1) means none was found, so the error sound plays and the click is
					// ignored.
					ClickPosition = hit.point;
					ClickPosition.y = yPos;
					if( grid == null )
					{
						GameObject gird = GameObject.Find( "A*" );
						grid = gird.GetComponent<Grid>();
					}

					Node playerNode = grid.NodeFromWorldPoint( _transform.position );
					Node clickedNode = grid.NodeFromWorldPoint( ClickPosition );
					if( !clickedNode.walkable )
					{
						clickedNode = grid.GetClosestWalkableNode( clickedNode.gridX, clickedNode.gridY, 30 );
						ClickPosition = clickedNode.worldPosition;
						if( ClickPosition.x == -1f && ClickPosition.y == -1f && ClickPosition.z == -1f )
						{
							Main.MainScript.PlayErrorSound();
							return;
						}

						ClickPosition.y = yPos;
					}

					// A click on the player's own node opens the placement dialog instead of
					// moving.
					if( ( playerNode.gridX == clickedNode.gridX ) && ( playerNode.gridY == clickedNode.gridY ) )
					{
						if( ( ObjectInHandType != ObjectTypes.Nothing ) && ( !DisplayingObjectOnGround ) )
						{
							OpenPlacementDialog();
						}
						return;
					}

					// Walking away removes the preview, unless space is held or the dialog is
					// open.
					if( !Input.GetKey( "space" ) && !PlacementDialog.IsOpen )
					{
						CheckDestroyTemporaryObjectOnGround();
					}

					theUnit.RequestPathToTarget( ref ClickPosition );
				}
			}
			else if( !theUnit.PathRequested )
			{
				// Check if any of the arrow keys, WASD, or the direction buttons are down		
				float h = Input.GetAxis( "Horizontal" ); // X
				// Keyboard movement runs only when no path has been requested.
				float v = Input.GetAxis( "Vertical" ); // Z
				if( ( h == 0 ) && ( v == 0 ) )
				{
					StopWalking();
				}
				else
				{
					float newSpeed = theUnit.speed;
					if( ( h != 0 ) && ( v != 0 ) )
					{ // Decrease speed if the magnitude of the direction is more than 1
						// Dividing by about the square root of 2 keeps diagonal speed level. For
						// example, speed 4 gives 2.84 on each axis, which is about 4 in total.
						newSpeed /= 1.41f;
					}
					// h and v are reused here as the target x and z for this frame.
					h = _transform.position.x + ( h * newSpeed * Time.deltaTime );
					v = _transform.position.z + ( v * newSpeed * Time.deltaTime );
					Vector3 targetPos = new Vector3( h, 0f, v );

					if( grid == null )
					{
						GameObject gird = GameObject.Find( "A*" );
						grid = gird.GetComponent<Grid>();
					}

					bool success = grid.IsWorldPointWalkable( ref targetPos );

					// Check if the player is walking diagonally and it is being blocked, or is passing a blocked corner
					if( !success )
					{
						// A blocked diagonal step first tries moving along z only, then along x
						// only, so the player slides along walls and around corners. A blocked
						// straight step is not retried.
						if( h != _transform.position.x )
						{
							if( v != _transform.position.z )
							{
								// Try his Z then his X
								targetPos = new Vector3( _transform.position.x, 0f, v );

								success = grid.IsWorldPointWalkable( ref targetPos );

								if( !success )
								{
									// Try his X if his current Z was not good
									targetPos = new Vector3( h, 0f, _transform.position.z );

									success = grid.IsWorldPointWalkable( ref targetPos );
								}
							}
						}
					}

					if( success )
					{
						// Restarts the walk animation only if it is not already playing, so it
						// does not reset every frame.
						if( !anim.IsPlaying( "Walk" ) )
						{
							anim.Stop();
							anim.Play( "Walk" );
						}
						theUnit.MoveTo( ref targetPos );
					}
					else
					{
						StopWalking();
					}
				}
			}
		}
	}
}
