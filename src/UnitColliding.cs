using UnityEngine;

/// <summary>
/// Forwards trigger events from a child collider to the Unit on the same root object.
/// </summary>
public class UnitColliding : MonoBehaviour {
	Transform RootTransform;
	Unit ThisUnit;
		
	void Start () {
		RootTransform = transform.root;
		ThisUnit = RootTransform.GetComponent<Unit>();
	}
	
	void OnTriggerEnter(Collider collider)
	{		
		// Collisions only count while TimeLeft is -1; any other value means the run is not in
		// play.
		if (Main.TimeLeft != -1) return;
		
		Transform HitUnit = collider.transform.root;
		
		if (HitUnit.tag == "Enemy")
		{
			Unit Script = HitUnit.GetComponent<Unit>();
			// Positions of dead units should not be considered since they are removed only after side tip is out of screen.
			if (!Script || Script.Dead == 0 || Script.IsDeadAndStill()) return;
		}
		else
		{
			// Non-enemy roots only count through ObjectInGround or ColliderEnabler colliders;
			// slimes and bombs never do.
			if (HitUnit.name.StartsWith("Slime") || HitUnit.name.Contains("Bomb") || (collider.tag != "ObjectInGround" && collider.tag != "ColliderEnabler")) return;
		}
		
		// Without this, sticky head goes through itself
		// We must still do this check after the previous because sometimes the sticky head touches itself without any collisions
		if (HitUnit.name == RootTransform.name) return;
		
		ThisUnit.EnableColliders();
	}
	
	void OnTriggerStay(Collider collider)
	{			
		if (Main.TimeLeft != -1) return;
		
		Transform HitUnit = collider.transform.root;
		
		if (HitUnit.tag != "Enemy") return;
		
		// Without this, sticky head goes through itself
		// We must still do this check after the previous because sometimes the sticky head touches itself without any collisions
		if (HitUnit.name == RootTransform.name) return;
		
		Unit Script = HitUnit.GetComponent<Unit>();
		if (Script) {
			ThisUnit.OnUnitCollision(Script);
			ThisUnit.OnUnitCollisionStay(Script);
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		if (Main.TimeLeft != -1) return; 
		
		Transform HitUnit = collider.transform.root;
		
		if (HitUnit.tag != "Enemy") return;
		
		// Without this, sticky head goes through itself
		// We must still do this check after the previous because sometimes the sticky head touches itself without any collisions
		if (HitUnit.name == RootTransform.name) return;

		// Only the name is passed, so the handler can match it even after that unit is destroyed.
		ThisUnit.OnUnitCollisionExit(HitUnit.name);	// Not sending HitUnit because Unit can be destroyed before this is executed
	}
}
