using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up used to confirm placing the object in hand. For timers and turrets it shows a slider that
/// sets fuse time or rotation.
/// </summary>
public class PlacementDialog : MonoBehaviour
{
    // Slider and its label shown in the dialog.
    private bool SliderDeactivated;
    private GameObject SliderObject;
    public static Slider TheSlider;
    private Text SliderText;

    // Resolution width the placement dialog is currently adapted to.
    private int AdaptedResolutionWidth;
    private float DialogOriginalHeight;
    private float ReducedDialogHeight;



    // Use this for initialization
    private void Start ()
    {
        TheSlider = null;


        // No need to re-initiate at enable as we have reset to these values before disabling the object, at Close call.
        SliderDeactivated = false;


        // Width the dialog was originally designed for.
        AdaptedResolutionWidth = 1920;

        // Base dialog window height.
        DialogOriginalHeight = 66f;
        ReducedDialogHeight = 40f;
    }



    public void Close(bool YesClicked = false)
    {
        // Briefly blocks player movement so the key or click that closed the dialog doesn't also
        // move the player.
        PlayerController.MovementDisabledSecs = 0.15f;

        // Set that planting dialog is closed so the player and camera are released from focus point lock.
        IsOpen = false;


        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(false);


        GameObject Player = GameObject.Find("Player");
        if (!Player)
            return;

        PlayerController Script = Player.GetComponent<PlayerController>();
        if (Script)
        {
            // Count the object kinds held, stopping at two.
            int PlantedObjects = 0;
            // Counting stops at two because only "more than one kind" matters below.
            if (Script.ObjectInHandType != ObjectTypes.Nothing)
                foreach (int Counter in Script.ObjectCounts)
                    if (Counter != 0)
                    {
                        ++PlantedObjects;
                        if (PlantedObjects == 2) break;
                    }


            // Show the text on top again when more than one object kind is held.
            if (PlantedObjects > 1)
            {
                GameObject FireTimeLeftTextGO = GameObject.Find("TextOnTop");
                if (FireTimeLeftTextGO)
                {
                    FireTimeLeftTextGO.transform.GetChild(0).gameObject.SetActive(true);
                }
            }


            Main.MainScript.PlayClickSound();


            // On Yes the object is kept for planting instead of being dropped on the ground.
            if (YesClicked)
                return;
                    


            // Drop the object on the ground.
            Script.CheckDestroyTemporaryObjectOnGround();
        }
    }

    public void OnYesClick()
    {
        GameObject player = GameObject.Find("Player");
        if (!player)
            return;

        // Close runs before planting, so the dialog is already hidden and IsOpen is false when
        // PlantObjectInHand runs.
        Close(true);

        // Plant the object in hand.
        PlayerController Script = player.GetComponent<PlayerController>();
        if (Script)
            Script.PlantObjectInHand();
    }

    public void Open()
    {
        // Set that planting dialog is opened so the player and camera are locked to the focus point.
        IsOpen = true;


        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(true);



        if (!SliderObject)
        {
            SliderObject = GameObject.Find("Slider");
            TheSlider = SliderObject.GetComponent<Slider>();

            SliderText = GameObject.Find("SliderText").GetComponent<Text>();
        }


        GameObject player = GameObject.Find("Player");
        if (!player)
            return;



        // Adapt the Planting Dialog UI before setting its position.
        GameObject PlantingGO = GameObject.Find("PlacementWindow");
        RectTransform PlantingRect = PlantingGO.GetComponent<RectTransform>();
        if (AdaptedResolutionWidth != Screen.currentResolution.width)
        {
            GameObject Canvas = GameObject.Find("Dialog Canvas");
            // Scales from the last adapted width, e.g. going from 1920 to 1280 gives a ratio of
            // about 0.667. The reduced height is rounded to whole pixels.
            float Ratio = (float)Screen.currentResolution.width / AdaptedResolutionWidth;
            Main.MainScript.Scale2D_UI_Children(Canvas.transform, Ratio, true);

            AdaptedResolutionWidth = Screen.currentResolution.width;
            DialogOriginalHeight *= Ratio;
            // The reduced height is rescaled again at every width change, so rounding errors can
            // build up.
            ReducedDialogHeight = Mathf.RoundToInt(ReducedDialogHeight * Ratio);
        }



        // Work with the screen-space UI: find the text on top.
        GameObject TextOnTopGO = GameObject.Find("TextOnTop");


        float halfWidth = PlantingRect.sizeDelta.x * 0.5f;



        // Locate Text on top if it exists, otherwise place the dialog above the player.
        float XPos, YPos;
        if (TextOnTopGO)
        {
            TextOnTopGO.transform.GetChild(0).gameObject.SetActive(false);
            RectTransform TextRect = TextOnTopGO.GetComponent<RectTransform>();

            // Just put it above the text.
            XPos = Mathf.RoundToInt(TextRect.anchoredPosition.x + TextRect.sizeDelta.x * 0.5f - halfWidth);
            // Centres the dialog over the text, with its bottom edge one pixel above the text's
            // top edge.
            YPos = Mathf.RoundToInt(TextRect.anchoredPosition.y + TextRect.sizeDelta.y + 1f);
        }
        else
        {
            // Localize player on the screen space - use camera main defined in Main.cs (the Scene Main Camera object).
            Vector3 ScreenSpace = Main.MainCamera.WorldToScreenPoint(player.transform.position);


            XPos = Mathf.RoundToInt(ScreenSpace.x - halfWidth);
            // Places the dialog 23 pixels above the player's screen position.
            YPos = Mathf.RoundToInt(ScreenSpace.y + 23f);
        }


        // Verify that the values are within bounds, thereby reposition the dialog in case it happens to be placed outside of the window.
        if (XPos < 0f)
            XPos = 0f;
        else if (XPos + PlantingRect.sizeDelta.x > Screen.width)
            XPos = Screen.width - PlantingRect.sizeDelta.x;


        // The dialog is clamped so it stays fully on screen; if it is larger than the screen it
        // sits at position 0.
        if (YPos < 0f)
            YPos = 0f;
        else if (YPos + PlantingRect.sizeDelta.y > Screen.height)
            YPos = Screen.height - PlantingRect.sizeDelta.y;


        // Finally set the dialog's location.
        PlantingRect.anchoredPosition = new Vector2(XPos, YPos);



        PlayerController Script = player.GetComponent<PlayerController>();
        if (Script.ObjectInHandType == ObjectTypes.TimerBomb || Script.ObjectInHandType == ObjectTypes.LineTurret ||
            Script.ObjectInHandType == ObjectTypes.BlastTurret || Script.ObjectInHandType == ObjectTypes.HammerTrap || Script.ObjectInHandType == ObjectTypes.SwingingHammerTrap ||
            Script.ObjectInHandType == ObjectTypes.Wall)
        {
            // Activate the slider back.
            if (SliderDeactivated)
            {
                SliderObject.SetActive(true);
                SliderText.gameObject.SetActive(true);

                PlantingRect.sizeDelta = new Vector2(PlantingRect.sizeDelta.x, DialogOriginalHeight);
                SliderDeactivated = false;
            }


            TheSlider.onValueChanged.RemoveAllListeners(); // The listeners are removed so the value isn't changed twice.



            // Set sliding boundary limits and the label according to the object in hand.
            if (Script.ObjectInHandType == ObjectTypes.TimerBomb)
            {
                SliderText.text = "Timer:";

                TheSlider.minValue = 1f;
                TheSlider.maxValue = 30f;
                TheSlider.wholeNumbers = false;


                // Fuse time runs from 1 to 30 seconds in fractional steps.
                TheSlider.value = Script.FuseTime;
            }
            else
            {
                SliderText.text = "Rotate:";

                TheSlider.minValue = 0f;
                // Rotation is stored in degrees, so 90 degrees gives slider step 6 out of 0 to 23.
                TheSlider.maxValue = 24 - 1;
                TheSlider.wholeNumbers = true;


                // 24 positions of 15 degrees each.
                TheSlider.value = PlayerController.PlantedRotation / 15f;
            }


            // Route slider changes to the player's object parameter, once the limits and the held value are set.
            TheSlider.onValueChanged.AddListener(Script.SliderAdjustObjectParameter);
        }
        else
        {
            // Hide the slider and shrink the dialog.
            if (!SliderDeactivated)
            {
                SliderObject.SetActive(false);
                SliderText.gameObject.SetActive(false);

                PlantingRect.sizeDelta = new Vector2(PlantingRect.sizeDelta.x, ReducedDialogHeight);
                SliderDeactivated = true;
            }
        }
    }

    public void Update()
    {
        if(IsOpen)
        {
            // Keyboard support for accepting and closing the dialog.
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Y))
            {
                // Key releases are used so that the same key press doesn't also reach the player's
                // controls.
                OnYesClick();
            }
            else if (Input.GetKeyUp(KeyCode.N))
            {
                Close();
            }
        }
    }

    // Static variable.
    public static bool IsOpen = false;
}
