/*
 * Shows one alert or confirmation dialog at a time and queues up to four more requests while one
 * is open. Create instantiates the prefab, sizes it, fades it in, wires the buttons to Close and
 * the caller's callbacks and scales it to the screen width. Close fades it out and sets a
 * countdown that Update uses to destroy it and then show the oldest queued request. Other scripts
 * reach the instance through the static Script field set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class Dialog : MonoBehaviour {
	public GameObject AlertBoxPrefab;
	public GameObject ConfirmationBoxPrefab;
	
	CrossFadeTypes CrossFadeType;
	
	const float FadeMinimumVisibility = 0.0666666675f;
	const float FadeDuration = 0.2f;
	const int AdaptedResolutionWidth = 1920;	// Needed for some animations modified w. scripts
	
	/// <summary>
	/// Queued requests are held in six parallel arrays at indexes 0 to NextInDialogQueue-1, with
	/// index 0 the oldest.
	/// </summary>
	const int DialogQueueSize = 4;
	int NextInDialogQueue;
	string [] DialogQueue_Texts;
	int [] DialogQueue_Widths;
	int [] DialogQueue_Heights;
	CrossFadeTypes [] DialogQueue_CrossFadeTypes;
	UnityAction [] DialogQueue_OnYesClickFunctions;
	UnityAction [] DialogQueue_OnNoClickFunctions;
	
	string CurrentDialogText;

	/// <summary>
	/// Seconds left before the open dialog is destroyed; any value above zero means a close is
	/// pending.
	/// </summary>
	float WaitingToDestroy;

	[HideInInspector]
	public static Dialog Script;
	public GameObject DialogInstance;
	
	void Awake () {
		WaitingToDestroy = 0;
		Script = this;
		DialogInstance = null;
		
		DialogQueue_Texts = new string[DialogQueueSize];
		DialogQueue_Widths = new int[DialogQueueSize];
		DialogQueue_Heights = new int[DialogQueueSize];
		DialogQueue_CrossFadeTypes = new CrossFadeTypes[DialogQueueSize];
		DialogQueue_OnYesClickFunctions = new UnityAction[DialogQueueSize];
		DialogQueue_OnNoClickFunctions = new UnityAction[DialogQueueSize];
		NextInDialogQueue = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (WaitingToDestroy > 0)
		{
			WaitingToDestroy -= Time.deltaTime;
			
			if (WaitingToDestroy <= 0)
			{
				Destroy(DialogInstance);
				DialogInstance = null;
				
				// Empty queue
				if (NextInDialogQueue == 0) return;
				
				// Queue contains Dialogs
				Create(DialogQueue_Texts[0], DialogQueue_Widths[0], DialogQueue_Heights[0], false, DialogQueue_CrossFadeTypes[0], DialogQueue_OnYesClickFunctions[0], DialogQueue_OnNoClickFunctions[0]);
				for (int i = 1; i < NextInDialogQueue; i++)
				{
					DialogQueue_Texts[i-1] = DialogQueue_Texts[i];
					DialogQueue_Widths[i-1] = DialogQueue_Widths[i];
					DialogQueue_Heights[i-1] = DialogQueue_Heights[i];
					DialogQueue_CrossFadeTypes[i-1] = DialogQueue_CrossFadeTypes[i];
					DialogQueue_OnYesClickFunctions[i-1] = DialogQueue_OnYesClickFunctions[i];
					DialogQueue_OnNoClickFunctions[i-1] = DialogQueue_OnNoClickFunctions[i];
				}
				NextInDialogQueue--;
			}
		}		
	}
	
	public void Close()
	{
		// Needed if we destroyed the Gameobject clicking any place else
		Main.MainScript.PlayClickSound();
		
		PlayerController.MovementDisabledSecs = 0.15f;
		
		// Any fade type other than None fades every Image and Text under the window's children to
		// the minimum alpha and waits FadeDuration before destroying; None destroys on the next
		// frame.
		if (CrossFadeType != CrossFadeTypes.None)
		{
			Transform BackWindow = DialogInstance.transform.Find("Dialog Canvas/DialogWindow");
			
			for (int i = 0; i < BackWindow.childCount; i++)
			{
				Image [] AllImages = BackWindow.GetChild(i).gameObject.GetComponentsInChildren<Image>();
				foreach (Image OneImage in AllImages)
				{
					OneImage.CrossFadeAlpha(FadeMinimumVisibility, FadeDuration, false);
				}
				
				Text [] AllText = BackWindow.GetChild(i).gameObject.GetComponentsInChildren<Text>();
				foreach (Text OneText in AllText)
				{
					OneText.CrossFadeAlpha (FadeMinimumVisibility, FadeDuration, false);
				}
			}
			
			WaitingToDestroy = FadeDuration;
		}
		else WaitingToDestroy = 0.0001f;	// Not zero or else it keeps reseting the value
		
		// This dialog is shown only once
		if (Inventory.TutorialState == 0 && Main.InventoryOn && !Mainmenu.On && Main.CurrentLevel == 1) Inventory.TutorialState = -1;
	}
	
	public void Create(string theText, int theWidth, int theHeight, bool FailIfDialogOpen = false, CrossFadeTypes theCrossFadeType = CrossFadeTypes.InAndOut, UnityAction OnYesClickFunction = null, UnityAction OnNoClickFunction = null)
	{
		if (DialogInstance)
		{
			// A request is dropped when the caller asked to fail while a dialog is open or when
			// all four slots are full; only the open dialog's text is compared for duplicates, not
			// the queued ones.
			if (FailIfDialogOpen || NextInDialogQueue >= DialogQueueSize) return;
			
			// Duplicate from the current dialog
			if (CurrentDialogText == theText) return;
			
			DialogQueue_Texts[NextInDialogQueue] = theText;
			DialogQueue_Widths[NextInDialogQueue] = theWidth;
			DialogQueue_Heights[NextInDialogQueue] = theHeight;
			DialogQueue_CrossFadeTypes[NextInDialogQueue] = theCrossFadeType;
			DialogQueue_OnYesClickFunctions[NextInDialogQueue] = OnYesClickFunction;
			DialogQueue_OnNoClickFunctions[NextInDialogQueue] = OnNoClickFunction;
			NextInDialogQueue++;
			return;
		}
		else
		{
			// A easy way to avoid horizontal scroll when there's enough height to expand
			if (theWidth > Screen.width && theHeight < Screen.height)
			{
				int LeftOverWidth = theWidth - Screen.width;
				theWidth = Screen.width;
				// Excess width becomes extra height, e.g. 2000x100 on a 1920x1080 screen becomes
				// 1920x180; the height is then capped at the screen height.
				theHeight += LeftOverWidth;
				if (theHeight > Screen.height) theHeight = Screen.height;
			}
			
			CurrentDialogText = theText;
		}
		
		DialogInstance = Instantiate(OnYesClickFunction == null ? AlertBoxPrefab : ConfirmationBoxPrefab);
		
		Transform DialogWindow;
		Transform DialogButton;
		Transform DialogText;
		
		DialogWindow = DialogInstance.transform.Find("Dialog Canvas/DialogWindow");
		
		// If the window path is missing, the instance stays without text, buttons or sizing, and
		// CrossFadeType keeps its previous value.
		if (!DialogWindow) return;
		
		CrossFadeType = theCrossFadeType;
		if (CrossFadeType == CrossFadeTypes.InAndOut)
		{
			for (int i = 0; i < DialogWindow.childCount; i++)
			{
				CanvasRenderer [] AllRenderers = DialogWindow.GetChild(i).gameObject.GetComponentsInChildren<CanvasRenderer>();
				foreach (CanvasRenderer OneRenderer in AllRenderers)
				{
					// Every renderer starts at the minimum alpha so the cross-fades to 1 below
					// give a fade-in.
					OneRenderer.SetAlpha(FadeMinimumVisibility);
				}
				
				Image [] AllImages = DialogWindow.GetChild(i).gameObject.GetComponentsInChildren<Image>();
				foreach (Image OneImage in AllImages)
				{
					OneImage.CrossFadeAlpha(1.0f, FadeDuration, false);
				}
				
				Text [] AllText = DialogWindow.GetChild(i).gameObject.GetComponentsInChildren<Text>();
				foreach (Text OneText in AllText)
				{
					OneText.CrossFadeAlpha (1.0f, FadeDuration, false);
				}
			}
		}
		
		if (OnYesClickFunction != null)
		{
			DialogButton = DialogWindow.Find("DialogYesButton");
			if (DialogButton)
			{
				Button DialogButtonScript = DialogButton.GetComponent<Button>();			
				DialogButtonScript.onClick.AddListener(Close);
				DialogButtonScript.onClick.AddListener(OnYesClickFunction);
			}
		}
		else
		{
			// The OK button of an alert and the X button of either prefab run Close and then the
			// no callback; the yes callback goes only on the yes button.
			DialogButton = DialogWindow.Find("DialogOKButton");
			if (DialogButton)
			{
				Button DialogButtonScript = DialogButton.GetComponent<Button>();
				DialogButtonScript.onClick.AddListener(Close);
				if (OnNoClickFunction != null) DialogButtonScript.onClick.AddListener(OnNoClickFunction);
			}
		}
		
		DialogButton = DialogWindow.Find("DialogXButton");
		if (DialogButton)
		{
			Button DialogButtonScript = DialogButton.GetComponent<Button>();
			DialogButtonScript.onClick.AddListener(Close);
			if (OnNoClickFunction != null) DialogButtonScript.onClick.AddListener(OnNoClickFunction);
		}

		RectTransform mSizeTransform = DialogWindow.gameObject.GetComponent<RectTransform>();
		mSizeTransform.sizeDelta = new Vector2(theWidth, theHeight);
		
		DialogText = DialogWindow.Find("Background/Dialog Text");
		if (DialogText)
		{
			Text DialogTextComponent = DialogText.gameObject.GetComponent<Text>();
			DialogTextComponent.text = theText;
			if (Main.IsGraveyardLevel) DialogTextComponent.color = Color.white;
		}
		
		// While the options menu has a pending resolution, its width is used instead of the
		// current one.
		int ScreenWidth = (Mainmenu.OptionsOn && Options.instance.UpcomingResolutionWidth != 0) ? Options.instance.UpcomingResolutionWidth : Screen.currentResolution.width;
		if (ScreenWidth != AdaptedResolutionWidth)
		{
			float ScaleFactor = ScreenWidth / (float) AdaptedResolutionWidth;
			// Scale is width/1920 with a floor of 0.5, e.g. 1280 gives 0.667 and 800 gives 0.5
			// instead of 0.417.
			if (ScaleFactor < 0.5f)	ScaleFactor = 0.5f;
			Main.MainScript.Scale2D_UI_Children(DialogInstance.transform.Find("Dialog Canvas"), ScaleFactor, true);
		}
	}
}
