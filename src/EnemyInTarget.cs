/*
 * Uses a static flag, reset in Start, to react only to the first enemy that enters this trigger,
 * showing a success text above that unit: a new one from SuccessTextOnTop under the Units UI
 * Canvas if it has none, otherwise its existing text is changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInTarget : MonoBehaviour {
	public GameObject SuccessTextOnTop;
	public static bool EnemyHasTouchedTarget = false;
	
	void Start()
	{
		EnemyHasTouchedTarget = false;
	}
	
	void OnTriggerEnter (Collider collider) {
		if (EnemyHasTouchedTarget) return;
		
		if (collider.transform.root.tag != "Enemy") return;
		
		// The flag is set even when the root has no Unit, so later enemies are still ignored.
		EnemyHasTouchedTarget = true;
		
		Unit Script = collider.transform.root.GetComponent<Unit>();
		if (!Script) return;
		
		if (!Script.TextOnTop) {
			Script.TextOnTop = (GameObject) Instantiate(SuccessTextOnTop, GameObject.Find("Units UI Canvas").transform, true);
			Script.TextOnTop.name = "WaitText" + name;
			Text MyText = Script.TextOnTop.GetComponent<Text>();
			MyText.rectTransform.localScale = Vector3.one;
			MyText.rectTransform.localPosition = Vector3.zero;
			Script.MoveTextOnTop();
		}
		else {
			Text MyText = Script.TextOnTop.GetComponent<Text>();
			MyText.text = "Success!";
		}
	}
}
