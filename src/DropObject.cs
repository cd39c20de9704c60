/*
 * Moves a dropped object toward its target at DropSpeed units per second and, once it reaches the
 * target height, finishes the placement and appends a record of it to the player's PlacedObjects
 * string. Traps are replaced by PrefabToPlant at the target, other objects are snapped to it, and
 * each kind plays its own drop sound.
 */
using UnityEngine;

public class DropObject : MonoBehaviour {
	public GameObject DroppingObject;
	public GameObject PrefabToPlant;
	public ObjectTypes ObjectInHandType;
	
	public float DropSpeed = 2;
	public Vector3 TargetPosition;
	
	// Update is called once per frame
	void Update () {
		if (DroppingObject)
		{
			DroppingObject.transform.position = Vector3.MoveTowards(DroppingObject.transform.position, TargetPosition, DropSpeed * Time.deltaTime);
			// Only height is compared, so an object starting at or below TargetPosition.y lands on
			// the first frame.
			if (DroppingObject.transform.position.y <= TargetPosition.y)
			{
				ObjectLanded();
			}
		}
	}
	
	void ObjectLanded()
	{
		PlayerController Player = GameObject.Find("Player").GetComponent<PlayerController>();
		
		Vector3 TheRotation = new Vector3();
		
		switch (ObjectInHandType)
		{
			case ObjectTypes.SpikeTrap:
			case ObjectTypes.SlowTrap:
				if (ObjectInHandType == ObjectTypes.SpikeTrap) Main.MainScript.PlayMetallicDropSound();
				else if (Inventory.TutorialState == 4) Dialog.Script.Create("Good. Now click Ready or press R.", 340, 100);
				
				// Spike prefab is different so we can only implement movement here: https://forum.unity.com/threads/where-does-instantiate-spawn-the-gameobject.171392/
				Destroy(DroppingObject);
				GameObject NewObject = Instantiate(PrefabToPlant, TargetPosition, PrefabToPlant.transform.rotation);
				TheRotation = NewObject.transform.localEulerAngles;
				
				// Avoid names duplication at the end screen (parentheses means we're overwriting a sibling name)
				NewObject.name += Player.ObjectCounts[(int) ObjectInHandType];
				Player.LastPlantedName = NewObject.name;
				break;
				
			case ObjectTypes.MagneticBomb:
				DroppingObject.transform.position = TargetPosition;
				TheRotation = DroppingObject.transform.localEulerAngles;
				Main.MainScript.PlayMetallicDropSound();
				break;
			
			default:
				DroppingObject.transform.position = TargetPosition;
				TheRotation = DroppingObject.transform.localEulerAngles;
				Main.MainScript.PlayLightDropSound();
				break;
		}

		// Save this info 
		Player.PlacedObjects += ((int) ObjectInHandType) + "!" + ConvertType.Vector3ToSavedString(TheRotation) + "!" + ConvertType.Vector3ToSavedString(TargetPosition);
		if (ObjectInHandType == ObjectTypes.TimerBomb) Player.PlacedObjects += "!" + Player.FuseTime;
		Player.PlacedObjects += '*';
		
		// Clearing the reference stops Update from moving or landing it again.
		DroppingObject = null;
	}
}
