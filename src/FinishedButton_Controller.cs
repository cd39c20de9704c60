/*
 * Handlers for the level's UI buttons: finishing the turn, saving and loading level state through
 * PlayerPrefs, showing the inventory and exiting after a confirmation dialog. SaveGame writes a
 * '*'-separated string under the key "Level" plus the level number, and LoadGame reloads the level
 * scene with Inventory.LoadGameAfterStarted set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishedButton_Controller : MonoBehaviour {
	public void OnClick()
	{
		if (PlacementDialog.IsOpen) return;
		// A TimeLeft below 1, including -1, makes the click do nothing.
		if (Main.TimeLeft < 1) return;
		if (!Main.InventoryOn) {
			PlayerController.MovementDisabledSecs = 1;
			// Without the inventory the remaining time is cut to 0.1 seconds and movement is
			// blocked for one second.
			Main.TimeLeft = 0.1f;
		} else {
			GameObject InventoryObj = GameObject.Find("Inventory");
			if (InventoryObj) {
				Inventory Script = InventoryObj.GetComponent<Inventory>();
				Script.Play();
			}
		}
	}
	
	public void SaveGame(){
		string NewPref;
		
		GameObject PlayerObj = GameObject.Find("Player");
		if (!PlayerObj) return;
		
		PlayerController Player = PlayerObj.GetComponent<PlayerController>();
		if (!Player) return;
		
		NewPref = ConvertType.Vector3ToSavedString(Player.gameObject.transform.localPosition) + '*';
		NewPref += ConvertType.Vector3ToSavedString(Main.MainCameraTransform.localEulerAngles) + '*';
		NewPref += ConvertType.Vector3ToSavedString(Main.MainCameraTransform.localPosition) + '*';

		// Counts for indexes 1 to 10 are saved, each followed by '*', then the placement records,
		// which already end in '*'.
		for (int i = 1; i < 11; i++) {
			NewPref += Player.ObjectCounts[i] + "*";
		}
		
		NewPref += Player.PlacedObjects;
		
		PlayerPrefs.SetString("Level" + Main.CurrentLevel, NewPref);
		PlayerPrefs.Save();
		
		Inventory.AskToLoadGame = true;
	}
	
	public void MaximizeInventory() {
		Main.MainScript.PlayClickSound();
		GameObject InventoryObj = GameObject.Find("Inventory");
		if (InventoryObj) {
			Main.InventoryOn = true;
			for (int i = 0; i < InventoryObj.transform.childCount; i++) {
				InventoryObj.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		// Child 5 of the 2D Canvas is hidden once the inventory children are shown.
		GameObject.Find("2D Canvas").transform.GetChild(5).gameObject.SetActive(false);
	}
	
	public void LoadGame(){
		if (!PlayerPrefs.HasKey("Level" + Main.CurrentLevel)) return;
		
		SceneFading FadeScript = SceneFading.instance;
		if (FadeScript)
        {
			Inventory.LoadGameAfterStarted = true;
			FadeScript.LoadScene(Main.CurrentLevel);
        }
	}
	
	/// <summary>
	/// Used only as the yes callback of the confirmation dialog that Exit creates.
	/// </summary>
	void ExitToMainMenu() {
		// Prevent arrow from staying in the screen while loading the scene
		GameObject Arrow = GameObject.Find("TextOnTop");
		if (Arrow)
		{
			Arrow.GetComponent<Text>().enabled = false;
			for (int i = 0; i < Arrow.transform.childCount; i++)
			{
				Arrow.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		PlayerController.MovementDisabledSecs = 1;

		SceneFading FadeScript = SceneFading.instance;
		if (FadeScript) FadeScript.LoadScene("LoadingScreen");
	}
	
	public void Exit()
	{
		if (PlacementDialog.IsOpen) return;
		
		if (Main.InventoryOn)
		{
			GameObject InventoryObj = GameObject.Find("Inventory");
			if (InventoryObj)
			{
				Inventory Script = InventoryObj.GetComponent<Inventory>();
				if (Script)
				{
					Script.Exit();
					return;
				}
			}
		}
		
		if (Main.CurrentLevel == 1 && Inventory.TutorialState == 2)
		{
			Main.MainScript.DestroyArrow("Arrow1");
		}
		
		Dialog.Script.Create("Exit? This level will reset if you do.", 380, 90, false, CrossFadeTypes.InAndOut, ExitToMainMenu);
	}
}
