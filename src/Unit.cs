using UnityEngine;
using System.Collections;

/// <summary>
/// Drives one character through its states: waiting out StartDelay, asking for a path, walking it,
/// pausing on unit collisions, jumping traps, attacking at the path end, and ragdolling when hit.
/// With no target set it acts as a player-side unit that only idles and refreshes its label.
/// </summary>
public class Unit : MonoBehaviour {

	public Transform target;
	public float speed = 4;
	public float StartDelay;
	public int PathToNodesAwayFromTarget = 8;
	[HideInInspector] public bool PathRequested;
	/// <summary>
	/// Static, so it is shared by every unit in the scene; only a targetless unit's Start resets
	/// it, together with BlockedTargets.
	/// </summary>
	private static bool ProtectedHarmed;

	public string MoveAnimationName;
	public string IdleAnimationName;
	const int TargetSurroundedCheckRange = 50;

	Vector3[] path;
	int targetIndex;
	public GameObject TextOnTop;

	[HideInInspector] public Animation anim;

	[HideInInspector] public int Dead = 0;
	// Possible values for Dead:
	// 0 = alive.
	// 1 = dead, flying around.
	// 2 = physics are off (kinematic rigid bodies), will not move/fly anymore of its own, can be passed through, but will harm protected if reached to it.
	// 3 = GotHitWithDelay is not triggered, once StartDelay is 0 then stop
	System.Collections.Generic.List<string> NamesOfWhoStopped;

	/// <summary>
	/// While above zero, OnUnitCollision ignores other units, so a unit that was just released is
	/// not stopped again by the same crowd.
	/// </summary>
	float UnstoppableByUnitsTimeLeft;
	float UnitCollisionsExpiring;
	bool StartedByCollisionExpired;
	bool StoppedByConnect;
	/// <summary>
	/// Static cache shared by all units, filled once per level by CheckIfTargetIsBlocked. Slots for
	/// reachable targets stay null.
	/// </summary>
	static string[] BlockedTargets;
	/// <summary>
	/// Names of targets this unit has already given up on; ChangeTarget sizes it to the Protected
	/// count on first use.
	/// </summary>
	string[] TargetsTried;
	AudioSource[] AudioClips;
	/// <summary>
	/// -1 means no settling countdown is running; GotHit sets it to the seconds left before the
	/// ragdoll is frozen.
	/// </summary>
	float BeStillDelay;
	/// <summary>
	/// -1 means no velocity scaling is pending; any other value is applied to the ragdoll bodies
	/// once StartDelay runs out.
	/// </summary>
	float VelocityMultiplyFactor;
	/// <summary>
	/// Height the Champion is rising toward while it jumps; 0 means it is not jumping.
	/// </summary>
	float JumpingYdirection;
	bool BodyPartSwingingStopped;
	[HideInInspector] public string AffectedBySlowName;

	Transform _transform;
	bool CollidersEnabled;

	void Awake ()
	{
		_transform = transform;
		// Detaching on Awake keeps a later Find by relative path working from this transform.
		_transform.parent = null; // For cases when moving pack containing units... moving Unit parent (like Agent type: WallOrTurret units) won't move the unit if it's a child of another object already...
	}

	void Start ()
	{
		UnstoppableByUnitsTimeLeft = 0;
		UnitCollisionsExpiring = 0;
		CollidersEnabled = false;
		TargetsTried = null;
		Dead = 0;
		JumpingYdirection = 0;
		// -1 means no factor is pending, the only time MultiplyVelocityWithDelay sets one.
		VelocityMultiplyFactor = -1;
		BeStillDelay = -1;
		PathRequested = false;
		anim = GetComponent<Animation> ();

		if (!target) {
			ProtectedHarmed = false; // Starting new level
			BlockedTargets = null;

			TextOnTop = GameObject.Find ("TextOnTop"); // BlockedText
			if (TextOnTop)
				MoveTextOnTop ();
		} else {
			AudioClips = GetComponents<AudioSource> ();
			// Each unit gets one random pitch for all its sources; Cyclops and Zombie names get a
			// lower upper bound of 1.4 instead of 1.7.
			float Fpitch = Random.Range (1f, name.Contains("yclop") || name.StartsWith("Zombie")? 1.4f : 1.7f);
			foreach (AudioSource asrc in AudioClips) {
				// With the sound volume at zero the sources are turned off rather than only muted.
				if (Settings.SoundsVolume == 0) {
					asrc.volume = Settings.SoundsVolume;
					asrc.enabled = false;
				} else {
					asrc.volume *= Settings.SoundsVolume;
					asrc.pitch = Fpitch;
				}
			}

			if (Main.CurrentLevel == 12 || name.StartsWith("Zombie"))
				_transform.LookAt (new Vector3 (target.position.x, _transform.position.y, target.position.z));


			// Level 12 or 17 or 22 so the Grid will not be accessed in the next few frames
			// without that, not much impact (just slower processing), since the list only gets drawn in the Editor
			if (Main.CurrentLevel == 12 || Main.CurrentLevel == 17 || Main.CurrentLevel == 22)
				PathToNodesAwayFromTarget /= 2;


			// Killing boss units are placed far away and have a StartDelay, cloning the WaitText prefab for them...
			if (StartDelay > 0 && !Mainmenu.On && TextOnTop) {
				// The shared label is cloned per waiting unit, so each one shows its own
				// countdown, such as "Waits 5 seconds." for a StartDelay of 4.6.
				TextOnTop = Instantiate (TextOnTop, GameObject.Find ("Units UI Canvas").transform, true) as GameObject;
				TextOnTop.name = "WaitText" + name;
				UnityEngine.UI.Text Atext = TextOnTop.GetComponent<UnityEngine.UI.Text> ();
				Atext.rectTransform.localScale = Vector3.one;
				Atext.rectTransform.localPosition = Vector3.zero;
				Atext.text = "Waits " + Mathf.RoundToInt (StartDelay).ToString () + " seconds.";
				MoveTextOnTop ();
			}
		}


		// Castle level minions:
		if (name.StartsWith("Zombie")) {
			// Range(-2, 7) gives -2 to 6. Only 4, 5 or 6 play, so about three in nine Zombies make
			// a sound at start and the walking clips 0 to 2 are never chosen here.
			int chance = UnityEngine.Random.Range(-2, 7);
			if (chance > 3) // 0,1,2 are walking sounds
				AudioClips[chance].Play();

			anim["walk"].speed = 2; // zombie animation needs adjusting (it's originally downloaded from Mixamo with Unity3.x.) and cannot be edited in Inspector
			anim["idle"].speed = 0.2f;
		} else if (name.Contains("yclop")) {
			anim["attack_2"].speed = 1.64f;
			anim["run"].speed = 1.1f;
			anim["walk"].speed = 1.1f;
		}
	}

	public void MoveTextOnTop()
	{
		if (!TextOnTop)
			return;
		
		Vector3 pos = Main.MainCamera.WorldToScreenPoint (_transform.position);
		RectTransform rt = TextOnTop.GetComponent<RectTransform>();

		// Centres the label over the unit, then puts it two label heights above that point; the
		// clamps below keep it fully on screen.
		float left = Mathf.RoundToInt (pos.x - rt.sizeDelta.x * 0.5f);
		float top = Mathf.RoundToInt (rt.sizeDelta.y * 2 + pos.y);

		if (left < 0)
			left = 0;
		else if (left + rt.sizeDelta.x > Screen.width)
			left = Screen.width - rt.sizeDelta.x;

		if (top < 0)
			top = 0;
		else if (top + rt.sizeDelta.y > Screen.height)
			top = Screen.height - rt.sizeDelta.y;

		// Anchors are set already. Now simply move the Temp text element to the desired possition.
		rt.anchoredPosition = new Vector2 (left, top);

		if (!target) {
			// if move command not done, check if it's possible to do it now
			PlayerController pctemp = gameObject.GetComponent<PlayerController> ();
			if (pctemp)
				pctemp.CheckPlayerButtons ();
		}
	}

	/// <summary>
	/// True only after a hit (Dead 1 or 2) and once the settling countdown has ended.
	/// </summary>
	public bool IsDeadAndStill()
	{
		if ((Dead == 1 || Dead == 2) && BeStillDelay == -1)
			return true;

		return false;
	}

	void StopRigidBody(Transform theTransform)
	{
		Rigidbody theRb = theTransform.GetComponent<Rigidbody> ();
		// A lower max angular velocity keeps the part from swinging any further after it wakes up.
		theRb.Sleep ();
		theRb.maxAngularVelocity = 0.1f;
	}

	public void EnableColliders()
	{
		// The flag makes repeated calls cost nothing. Disable then has to go through the same
		// flag, or the two would fall out of step.
		if (CollidersEnabled)
			return;

		if (IsDeadAndStill()) {
			// in cases when both sword and arrow hit a targetless warrior  at the same time...
			return;
		}

		CollidersEnabled = true;

		Transform HipTransform = GetHipTransform ();
		// The true argument also collects colliders on inactive children.
		Collider[] cols = HipTransform.GetComponentsInChildren<Collider> (true);
		foreach (Collider col in cols)
			col.enabled = true;
	}

	public void DisableColliders()
	{
		if (!CollidersEnabled)
			return;

		CollidersEnabled = false;

		Transform HipTransform = GetHipTransform ();
		Collider[] cols = HipTransform.GetComponentsInChildren<Collider> ();
		foreach (Collider col in cols)
			col.enabled = false;
	}

	/// <summary>
	/// Root bone of each rig, found by the name prefix of the unit. Any unrecognised name falls
	/// back to the Cyclops-style armature path.
	/// </summary>
	Transform GetHipTransform()
	{
		Transform HipTransform;
		if (name.StartsWith ("Goblin"))
			HipTransform = _transform.Find ("Goblin_armature/Hips_ctrl");
		else if (name.StartsWith ("Champion"))
			HipTransform = _transform.Find ("CATRigHub001");
		else if (name.StartsWith ("Zombie"))
			HipTransform = _transform.Find ("Bip01/Bip01 Pelvis");
		else
			HipTransform = _transform.Find ("Armature/initial_bone/body_motion/hip_motion/hip");

		return HipTransform;
	}


	void Update()
	{
		// Nothing runs while the level timer is active (not -1), after a body is fully frozen
		// (Dead 2), or once the level is lost.
		if (Main.TimeLeft != -1f || Dead == 2 || Main.BlockedPathLoss)
			return;

		
		if (target) {
			if (Dead == 1) {
				// Settling after a hit: 0 to 3 s left stops the limbs from swinging, under 1 s
				// damps velocity, and at 0 all ragdoll bodies turn kinematic.
				if (BeStillDelay > -1f) {
					BeStillDelay -= Time.deltaTime;
					if (BeStillDelay <= 0) {
						BeStillDelay = -1f;

						Transform HipTransform = GetHipTransform ();
						Rigidbody[] rbs = HipTransform.GetComponentsInChildren<Rigidbody> ();
						foreach (Rigidbody rb in rbs) {
							rb.Sleep ();
							// Bodies go to sleep before they become kinematic, so no leftover
							// motion is carried into the frozen pose.
							rb.isKinematic = true;
						}
						// Colliders are turned off last, once the body is frozen, so other units
						// can walk through the corpse.
						DisableColliders ();
					} else if (BeStillDelay < 1f) {
						// make it a bit less smooth... smoothen out the final stop.
						VelocityMultiplyFactor = 0.9f;
					} else if (BeStillDelay <= 3f && !BodyPartSwingingStopped) {
						// The flag makes this pose trim run once per hit.
						BodyPartSwingingStopped = true;
						// Used only as a probe for the Goblin rig. The limb paths below are looked
						// up unchecked once it exists.
						Transform Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Neck/Head");
						if (Atrans) {
							StopRigidBody(Atrans);

							Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.L/Upper_arm.L");
							StopRigidBody(Atrans);

							Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.L/Upper_arm.L/Bottom_arm.L");
							StopRigidBody(Atrans);

							Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.R/Upper_arm.R");
							StopRigidBody(Atrans);

							Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.R/Upper_arm.R/Bottom_arm.R");
							StopRigidBody(Atrans);
						} else if (name.StartsWith ("Champion")) {
							// Champion's head is stop flying at the same time as the rest of the body so that
							// it won't be snapping on the body at different timing.

							Atrans = _transform.Find ("CATRigHub001/CATRigSpine1/CATRigSpine2/CATRigHub002/CATRigSpine/CATRigHub003");
							if (Atrans) {
								StopRigidBody(Atrans);
							}
						} else if (name.StartsWith ("Zombie")) {
							Atrans = _transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 Head");
							if (Atrans) {
								StopRigidBody(Atrans);
							}
						} else {
							Atrans = _transform.Find ("Armature/initial_bone/body_motion/hip_motion/hip/spine/chest/shoulder_L/upperarm_L/forearm_L");
							if (Atrans) {
								StopRigidBody(Atrans);

								Atrans = _transform.Find ("Armature/initial_bone/body_motion/hip_motion/hip/spine/chest/shoulder_R/upperarm_R/forearm_R");
								StopRigidBody(Atrans);
							}
						}
					}

					// BlastTurret
					if (VelocityMultiplyFactor != -1f) {
						// After a hit StartDelay acts as the delay before the velocity factor is
						// applied.
						StartDelay -= Time.deltaTime;
						if (StartDelay <= 0) {
							
							Transform HipTransform = GetHipTransform ();
							Rigidbody[] rbs = HipTransform.GetComponentsInChildren<Rigidbody> ();
							foreach (Rigidbody rb in rbs) {
								// Resting bodies are skipped, so a sleeping ragdoll part is not
								// woken up.
								if (rb.velocity == Vector3.zero && rb.angularVelocity == Vector3.zero)
									continue;

								rb.velocity = new Vector3 (rb.velocity.x, rb.velocity.y, rb.velocity.z) * VelocityMultiplyFactor;
								rb.angularVelocity = new Vector3 (rb.angularVelocity.x, rb.angularVelocity.y, rb.angularVelocity.z) * VelocityMultiplyFactor;
							}

							VelocityMultiplyFactor = -1f;
						}
					}
				}
			} else if (!PathRequested && Dead == 0) {
				StartDelay -= Time.deltaTime;
				if (StartDelay <= 0) {
					// Height is set to zero before pathing, since the walking code only moves the
					// unit while y is exactly 0.
					_transform.position = new Vector3(_transform.position.x, 0, _transform.position.z);

					// Set before the target checks, so a failed check is not retried every frame.
					PathRequested = true;
					if (TextOnTop) {
						Destroy (TextOnTop);
						TextOnTop = null;
					}

					bool TargetIsBlocked;
					// Keeps switching targets until one is not cached as blocked. It returns when
					// ChangeTarget finds none, and TargetBlocked has run by then.
					for (;;) {
						TargetIsBlocked = CheckIfTargetIsBlocked();
						if (!TargetIsBlocked)
							break;
						else if (!ChangeTarget(false))
							return;
					}

					if (TargetIsBlocked)
						return;

					PathRequestManager.RequestPath (_transform.position, target.position, PathToNodesAwayFromTarget, OnPathFound);
				}
			} else {
				// The collision release timer below runs only while units are stopped and no
				// Protected has been harmed yet.
				if (UnstoppableByUnitsTimeLeft > 0)
					UnstoppableByUnitsTimeLeft -= Time.deltaTime;


				// AKA if the unit just ran into someone and now continuing, because:
				// if (UnitCollisionsExpiring > 0) - it was just stopping for too long
				if (UnitCollisionsExpiring > 0 && NamesOfWhoStopped != null && !ProtectedHarmed) {
					// These units would block the protected forever if they kept stopping to one another
					UnitCollisionsExpiring -= Time.deltaTime;
					if (UnitCollisionsExpiring <= 0) {
						// The boolean variable allows one that's stuck to continue its way even if it has decided
						// to move backwards by OnPathFound - as this method is being called before the below IF block
						// and can change the outcome...
						// Other units hearing this would just think the unit continues to move forward since they
						// are checking this variable first:
						StartedByCollisionExpired = true;

						// Starting to re-try to move... but it does not guarantee that the unit wouldn't be stuck again,
						// that's why the above logic gets used.
						NamesOfWhoStopped = null;
						// A short random wait staggers the restarts of units that were stuck
						// together.
						if (StartDelay <= 0)
							StartDelay = Random.Range(0.2f, 0.4f);

						// If this is not done below, another unit would stop it immediately... so these start off with a 'free run'.
						UnstoppableByUnitsTimeLeft = StartDelay + Random.Range(0.08f, 0.12f);
					}
				}

				// If a unit is about to start from its last (or first) position because:
				if (StartDelay > 0) {
					StartDelay -= Time.deltaTime;
					if (StartDelay <= 0) {
						// GotHitWithDelay triggered
						if (Dead == 3) {
							Dead = 0;
							GotHit(4);
						// If this wasn't initial start but continuing to move again
						} else if (Dead == 0 && NamesOfWhoStopped == null && path != null && path.Length != 0 && !StoppedByConnect) {
							// After a Protected is harmed, a unit released by the timeout stays
							// put instead of resuming.
							if (!ProtectedHarmed || !StartedByCollisionExpired) {
								if (!Main.BlockedPathLoss) {
									StartedByCollisionExpired = false;

									// Because it might have stopped (turned IDLE) due to colliding when being really slow
									anim.CrossFade (MoveAnimationName, 0.14f);

									// Continuing along the path list
									StartCoroutine("FollowPath");
								}
							}
						}
					}
				}
			}
		} else if (PathRequested) {
			// The target was removed while a path was active, so the walk is cancelled and the
			// unit idles.
			PathRequested = false;
			StopCoroutine ("FollowPath");
			targetIndex = 0;
			path = new Vector3[0];
			anim.CrossFade (IdleAnimationName, 0.2f);
		}
	}

	public void OnUnitCollision(Unit theCollidingUnit)
	{
		// Reaching the goal spreads through contact: a unit touching one that has arrived also
		// counts as arrived and will not resume walking.
		if (theCollidingUnit.StoppedByConnect)
			StoppedByConnect = true;
		
		// Already dead? Can pass through
		if (Dead != 0 || UnstoppableByUnitsTimeLeft > 0 || theCollidingUnit.Dead != 0)
			return;
		
		// Attacking enemies should not be stopped by any collision (while they attack)
		if (anim.IsPlaying ("attack") || anim.IsPlaying("attack1") || anim.IsPlaying("attack2") || anim.IsPlaying("attack_2") || anim.IsPlaying("attack(1)") || anim.IsPlaying("attack(2)") || anim.IsPlaying("attack(4)"))
			return;

		// If the colliding object is behind, continue moving. It could always separate and appear back in the path that it still needs to go.
		Vector3 Fforward = _transform.TransformDirection (Vector3.forward);
		Vector3 FtoOther = theCollidingUnit.transform.position - _transform.position;
		// A negative dot means the other unit is behind, so it cannot block the way ahead.
		if (Vector3.Dot (Fforward, FtoOther) < 0) // front, facing -> 1, exactly behind -> 0, turned 180 degrees, facing each other -> -1
			return;

		// The first blocker stops the walk and, before any Protected is harmed, starts the 0.55 s
		// release timer. Later blockers are only added to the list.
		if (NamesOfWhoStopped == null) {
			NamesOfWhoStopped = new System.Collections.Generic.List<string>(2);
			if (!ProtectedHarmed) // should not stop forever if the protected is already harmed and it would just stop on the road...
				UnitCollisionsExpiring = 0.55f;
			
			StopCoroutine ("FollowPath");
			anim.CrossFade (IdleAnimationName, 0.15f);
		} else if (NamesOfWhoStopped.Contains (theCollidingUnit.name))
			return;  // if the same person just collides more (sword and arrow at the same time)

		// Names are the keys here, so two units with the same name count as one blocker.
		NamesOfWhoStopped.Add (theCollidingUnit.name);
	}

	public void OnUnitCollisionStay(Unit theCollidingUnit)
	{
		// Not need to check for dearly expiring, null or idle
		if (NamesOfWhoStopped == null || theCollidingUnit.Dead == 0)
			return;

		if (NamesOfWhoStopped.Remove (theCollidingUnit.name)) {
			// not sure if this is solving a problem, keeping it just in case...
			// - collision only called once when the unit gets HIT... thats when it should remove it
			// - looks like collision still called few times during being hit
			// - this removes it if it did not get removed... the unit lost it's collision...for the previous unit who wanted to go around it.
			// - Like the one behind starts moving but the one in front might stop for unknown reason until it's killed. Than these stop at OnCollisionExpiring. Some were not....
			if (NamesOfWhoStopped.Count == 0) {
				// Finished staying... can keep moving on the path
				NamesOfWhoStopped = null;
				if (StartDelay <= 0)
					StartDelay = Random.Range(0.2f, 0.4f);
			}
		}
	}

	public void OnUnitCollisionExit(string theCollidersName)
	{
		if (NamesOfWhoStopped == null || Dead != 0)
			return;

		if (NamesOfWhoStopped.Remove (theCollidersName)) {
			if (NamesOfWhoStopped.Count == 0) {
				// Finished staying... can keep moving on the path
				NamesOfWhoStopped = null;
				if (StartDelay <= 0)
					StartDelay = Random.Range(0.2f, 0.4f);
			}
		}
	}

	/// <summary>
	/// Paths with a 0 node margin and marks the request as pending. Callers in the player code give
	/// an explicit point.
	/// </summary>
	public void RequestPathToTarget(ref Vector3 theTarget)
	{
		PathRequestManager.RequestPath (_transform.position, theTarget, 0, OnPathFound);
		PathRequested = true;
	}

	/// <summary>
	/// Runs only for a living unit; returns false when it is already dead or delayed. It frees the
	/// feet so the body falls, and counts one enemy gone.
	/// </summary>
	public bool GotHit(float theBeStillDelay = 4)
	{
		if (Dead == 0)
			Dead = 1;
		else
			return false;

		// Clips 0 to 2 are the hit sounds; a unit with 2 or fewer sources plays none.
		if (AudioClips.Length > 2)
			AudioClips [Random.Range (0, 3)].Play ();
		
		StopCoroutine ("FollowPath");
		// Stopping the clip outright hands the bones to physics, since blending with an empty
		// animation still drives the transform.
		anim.Stop (); // Blend with an empty animation would not affect the transform because of Weight and being faster than idle animation (1 or 0)
		
		Rigidbody r;
		if (name.Contains ("yclop")) {
			r = _transform.Find ("Armature/initial_bone/body_motion/hip_motion/hip/thigh_L/shin_L/foot_L/toes_L").GetComponent<Rigidbody> ();
			r.isKinematic = false;

			r = _transform.Find ("Armature/initial_bone/body_motion/hip_motion/hip/thigh_R/shin_R/foot_R/toes_R").GetComponent<Rigidbody> ();
		} else if (name.StartsWith ("Champion")) {
			// The Champion drops its weapon by detaching it from the hand.
			_transform.Find ("CATRigHub001/CATRigSpine1/CATRigSpine2/CATRigHub002/CATRigRArmCollarbone/CATRigRArm1/CATRigRArm21/CATRigRArm22/CATRigRArmPalm/Low_weapons").parent = null;

			r = _transform.Find ("CATRigHub001/CATRigLLeg1/CATRigLLeg2/CATRigLLegAnkle/CATRigLLegDigit11").GetComponent<Rigidbody> ();
			r.isKinematic = false;

			r = _transform.Find ("CATRigHub001/CATRigRLeg1/CATRigRLeg2/CATRigRLegAnkle/CATRigRLegDigit11").GetComponent<Rigidbody> ();
		} else if (name.StartsWith ("Zombie")) {
			r = _transform.Find ("Bip01/Bip01 Pelvis").GetComponent<Rigidbody> ();
			r.isKinematic = false;

			r = _transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 L Thigh/Bip01 L Calf/Bip01 L Foot/Bip01 L Toe0/LFootCollider").GetComponent<Rigidbody> ();
			r.isKinematic = false;

			r = _transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 R Thigh/Bip01 R Calf/Bip01 R Foot/Bip01 R Toe0/RFootCollider").GetComponent<Rigidbody> ();
		} else {
			r = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/Upper_leg.L/Bottom_leg.L/Foot.L/Toe.L").GetComponent<Rigidbody> ();
			r.isKinematic = false;

			r = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/Upper_leg.R/Bottom_leg.R/Foot.R/Toe.R").GetComponent<Rigidbody> ();
		}
		
		// Frees the second foot picked in each branch above.
		r.isKinematic = false;
		
		if (TextOnTop) {
			Destroy (TextOnTop);
			TextOnTop = null;
		}

		// Also ends the Dead 1 wait in IsDeadAndStill until the countdown finishes.
		BeStillDelay = theBeStillDelay;

		Main.EnemiesLeft--;
		BodyPartSwingingStopped = false;
		return true;
	}

	/// <summary>
	/// Marks the unit as hit and slows it by 30%; the ragdoll starts when StartDelay runs out in
	/// Update. Returns false if it was not alive.
	/// </summary>
	public bool GotHitWithDelay(float theDelay)
	{
		if (Dead == 0)
			Dead = 3;
		else
			return false;

		speed *= 0.7f;
		StartDelay = theDelay;
		return true;
	}

	/// <summary>
	/// Has no effect while a factor is pending, including the last settling second after a hit,
	/// when Update sets 0.9.
	/// </summary>
	public void MultiplyVelocityWithDelay(float theFactor, float theDelay)
	{
		if (VelocityMultiplyFactor != -1)
			return;
		
		VelocityMultiplyFactor = theFactor;
		StartDelay = theDelay;
	}

	/// <summary>
	/// Snaps the run cycle to a foot-down frame first, so the jump starts from a planted foot.
	/// </summary>
	void Jump(float theJumpPower)
	{
		MakeFootTouchGround ();
		JumpingYdirection = theJumpPower;

		// File the jumping gap
		anim ["run"].speed = 0.3f;
	}

	/// <summary>
	/// When no grid exists the jump is always allowed. Otherwise the landing node, half a unit
	/// short of the jump distance, must be in a straight walkable line from here.
	/// </summary>
	bool CheckIfCanJump(float theJumpPower)
	{
		GameObject obj = GameObject.Find ("A*");
		if (!obj)
			return true;
		
		Grid grid = obj.GetComponent<Grid> ();
		Pathfinding pf = obj.GetComponent<Pathfinding> ();

		Node nodeNow = grid.NodeFromWorldPoint (_transform.position);
		// Lands slightly short of the full jump power, so the end point stays inside the jump.
		Node nodeHurdle = grid.NodeFromWorldPoint (_transform.position + _transform.forward * (theJumpPower - 0.5f));

		if (pf.IsLineWalkable (nodeNow.gridX, nodeNow.gridY, nodeHurdle.gridX, nodeHurdle.gridY))
			return true;
		
		return false;
	}

	bool CheckIfShouldJump(string theBodyPartTransformPathToCheckFrom) {
		
			Transform chest = _transform.Find (theBodyPartTransformPathToCheckFrom);
			// The ray is cast at ground height from under the given foot, so only things in the
			// ground are hit.
			Vector3 rayOrigin = new Vector3 (chest.position.x, 0, chest.position.z);
			Ray ray = new Ray (rayOrigin, _transform.forward);
			RaycastHit hit;

			if (Physics.Raycast (ray, out hit, 0.5f, Main.JumpOverTrapMask, QueryTriggerInteraction.Collide) && hit.collider.tag == "ObjectInGround") {
				// Spikes need a higher jump (3) than other ground objects (2.6).
				float jumpPower = hit.collider.name.StartsWith ("Spike") ? 3f : 2.6f;
				if (CheckIfCanJump (jumpPower)) {
					Jump (jumpPower);
					return true;
				}
			}

		return false;
	}

	void MakeFootTouchGround ()
	{
		// Only the run clip has the foot timing tuned below.
		if (MoveAnimationName != "run")
			return;
		
		// Start the animation if backwards from beginning.
		float currentTime = anim [MoveAnimationName].normalizedTime;
		// These normalized-time windows are the frames where a foot is on the ground, and the clip
		// is left as it is inside them.
		if ((currentTime >= 0.06f && currentTime <= 0.14f) || (currentTime >= 0.295f && currentTime <= 0.35f) || (currentTime >= 0.52f && currentTime <= 0.615f) || (currentTime >= 0.8f && currentTime <= 0.875f))
			return;

		// These double values are subject to animation start + increase and having a breakpoint checked at certain CPU load
		// - 0.738 green was still on the floor and in moment overlapped - feet got jammed strangely
		if (currentTime > 0.875f || currentTime < 0.06f)
			anim [MoveAnimationName].normalizedTime = 0.06f;
		else if (currentTime > 0.14f && currentTime < 0.295f)
			anim [MoveAnimationName].normalizedTime = 0.295f; // start right foot - continue with the rest - left/right feet are interchangeable in the air then
		else if (currentTime > 0.35f && currentTime < 0.52f)
			anim [MoveAnimationName].normalizedTime = 0.52f; // start left foot then
		else
			anim [MoveAnimationName].normalizedTime = 0.8f; // start right foot then
	}

	/// <summary>
	/// Returns true when this unit's target is in the cached list of Protected objects that no
	/// straight walkable line of TargetSurroundedCheckRange nodes can reach. Some levels skip the
	/// check.
	/// </summary>
	bool CheckIfTargetIsBlocked()
	{
		// AKA protected cannot be attacked by the foe
		// AKA protected is well surrounded that it cannot be reached by the foe
		// NOTE: for L22 the pathfinding fails continually since there are a lot of ponds that turned into "if (!walkable) avoidBelow += penalty" (in Grid class), it's part of L22
		if (Main.CurrentLevel == 9 || Main.CurrentLevel == 7 || Main.CurrentLevel == 12 || Main.CurrentLevel == 22) // 7: slow water
			return false;
		
		// Computed only once per level for all units, because the scan is costly: every cell at
		// exactly 50 nodes away from each Protected.
		if (BlockedTargets == null) {
			GameObject obj = GameObject.Find ("A*");
			if (!obj)
				return false;
			
			Grid grid = obj.GetComponent<Grid> ();
			Pathfinding pf = obj.GetComponent<Pathfinding> ();
			GameObject[] potentialTargets = GameObject.FindGameObjectsWithTag ("Protected");

			for (int i = 0; i < potentialTargets.Length; i++) {
				Node nodeNow = grid.NodeFromWorldPoint (potentialTargets [i].transform.position);

				// A* CUSTOM
				// If a wall is found, don't extend it, just break
				bool isWalkable = false;

				// Search height by width square that has the result length for a walkable edge/start
				int xMax = nodeNow.gridX + TargetSurroundedCheckRange;
				int yMax = nodeNow.gridY + TargetSurroundedCheckRange;
				int yMin = nodeNow.gridY - TargetSurroundedCheckRange;

				for (int x = nodeNow.gridX - TargetSurroundedCheckRange; x <= xMax; x++) {
					for (int y = yMin; y <= yMax; y++) {
						// Don't calculate Walkable unwaned points like a triangle, ball or oval
						if (Pathfinding.GetDistance(nodeNow.gridX, nodeNow.gridY, x, y) != TargetSurroundedCheckRange)
							continue;
						
						if (pf.IsLineWalkable (nodeNow.gridX, nodeNow.gridY, x, y)) {
							isWalkable = true;
							break; // if true, stop searching and break this circle, target will be changed/request and blocked-test is done again in update()
						}
					}
					if (isWalkable)
						break;
				}

				// Only unreachable targets get a slot; the array is created on the first one
				// found.
				if (!isWalkable) {
					// Every time it's Blocked, else would re-allocate the same array for each target found...
					if (BlockedTargets == null)
						BlockedTargets = new string[potentialTargets.Length];

					BlockedTargets[i] = potentialTargets [i].name;
				}
			}
		}

		if (BlockedTargets == null)
			return false;

		foreach (var item in BlockedTargets) {
			if (item == target.name)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the first Protected not yet tried. The current target is recorded before picking, so
	/// it is skipped. With only one Protected, nothing changes and the unit is blocked.
	/// </summary>
	private bool ChangeTarget(bool CalledByOnPathFound)
	{
		Debug.Log (name + " wants to change target.");

		// If level is having a toooooo small nodeRadius (0.06>) that 1000+ (!) holes are created on the way starting from the target position...
		// -> need to re-create for this unit.
		if (Main.CurrentLevel == 12) {
			GameObject obj = GameObject.Find ("A*");
			if (obj) {
				Grid grid = obj.GetComponent<Grid> ();
				// Level 12 gets a finer grid, rebuilt once, the first time any unit needs to
				// switch target.
				if (grid.nodeRadius > 0.06f) {
					// The "+=" could cause NPE at Awake()
					grid.nodeRadius = 0.05f;
					grid.Awake ();
					Debug.Log ("Grid re-created for: " + name);
				}
			}
		}

		// Try to change target to another Protected/Player
		bool HasChangedTarget = false;
		GameObject[] potentialTargets = GameObject.FindGameObjectsWithTag ("Protected");
		if (potentialTargets.Length != 1) { // Should never be 0 at this stage (see calls for this algorithm)
			
			// If there was no TargetsTried array created yet
			if (TargetsTried == null)
				TargetsTried = new string[potentialTargets.Length];

			// If this is a FIRST run, add the target to the array once (since not done earlier).
			for (int ii = 0; ii < potentialTargets.Length; ii++) {
				// Add from very beginning
				if (TargetsTried [ii] == null) {
					// Adds the current target into the first free slot, so each call records one
					// more tried target.
					TargetsTried [ii] = target.name;
					break;
				}
			}

			for (int i = 0; i < potentialTargets.Length; i++) {
				bool IsItPreviouslyTriedTarget = false;
				for (int ii = 0; ii < potentialTargets.Length; ii++) {
					if (TargetsTried [ii] == potentialTargets [i].name) {
						IsItPreviouslyTriedTarget = true;
						break;
					}
				}

				if (!IsItPreviouslyTriedTarget) {
					target = potentialTargets [i].transform;
					HasChangedTarget = true;

					// Pathfound ALL players has been checked...(so they cannot be changed anymore!), or normal unit... it's a first time run, and BlockedTargets is needed to be calc until these may not change again on this level
					if (CalledByOnPathFound)
						PathRequested = false;
					
					break;
				}
			}
		}

		if (!HasChangedTarget) {
			TargetBlocked ();
		}

		return HasChangedTarget;
	}

	/// <summary>
	/// Shows the Blocked label. On levels 12, 16 and 20 the level is lost; elsewhere the unit just
	/// stops counting as an enemy.
	/// </summary>
	void TargetBlocked()
	{
		if (!TextOnTop) {
			TextOnTop = Instantiate (Main.MainScript.BlockedTextPrefab, GameObject.Find ("Units UI Canvas").transform, true) as GameObject;
			TextOnTop.name = "WaitText" + name;
			UnityEngine.UI.Text Atext = TextOnTop.GetComponent<UnityEngine.UI.Text> ();
			Atext.rectTransform.localScale = Vector3.one;
			Atext.rectTransform.localPosition = Vector3.zero;
			MoveTextOnTop ();
		} else {
			UnityEngine.UI.Text Atext = TextOnTop.GetComponent<UnityEngine.UI.Text> ();
			Atext.text = "Blocked.";
		}
		
		if (Main.CurrentLevel == 12 || Main.CurrentLevel == 16 || Main.CurrentLevel == 20) // These warriors are killed by the pushed barrel until pit or endless walk
			Main.BlockedPathLoss = true;
		else
			Main.EnemiesLeft--;
	}

	/// <summary>
	/// On failure an enemy with a target switches target, while a targetless player unit plays an
	/// error and idles.
	/// </summary>
	public void OnPathFound (Vector3[] newPath, bool pathSuccessful)
	{
		if (pathSuccessful) {
			path = newPath;
			targetIndex = 0;
			// Any walk still running is stopped before the new path starts from waypoint 0.
			StopCoroutine ("FollowPath");
			
			if (Dead == 0) {
				// If path not found, need to play IDLE animation, but not in either combinations of stop-start, while being on the move
				anim.CrossFade (MoveAnimationName, 0.2f);
				StartCoroutine ("FollowPath");
			}
		} else if (anim) { // anim is not destroyed by Main level
			if (target) {
				ChangeTarget(true);
			} else {
				Main.MainScript.PlayErrorSound ();
				PathRequested = false;
				anim.CrossFade (IdleAnimationName, 0.2f);

				// Only if Dialog class is not destroyed yet (meaning there is an active player in the level)
				if (Dialog.Script)
					Dialog.Script.Create ("Can't move there. You cannot cross the red lines.", 340, 100, true, CrossFadeTypes.InAndOut, null, null);
			}
		}
	}

	/// <summary>
	/// Walks the waypoints one frame at a time. At the last one an Enemy with a target turns to it,
	/// marks the goal reached and attacks. Champions also handle jumps in here.
	/// </summary>
	System.Collections.IEnumerator FollowPath ()
	{
		if (path == null || path.Length == 0)
			yield break; // Separating walls could be removed while unit goes near it.
		
		Vector3 currentWaypoint = path [targetIndex];
		while (true) {
			// The exact match works because MoveTowards lands exactly on the waypoint once it is
			// within one step.
			if (_transform.position == currentWaypoint) {
				targetIndex++;
				if (targetIndex >= path.Length) {
					// Fully reached, clear path data and make idle animation
					path = new Vector3[0];

					// Setting target can remove anim still
					if (anim) {

						if (tag == "Enemy") {
							if (target) {
								// To really finish its last path values
								_transform.LookAt (new Vector3 (target.position.x, _transform.position.y, target.position.z));
								// Both flags are set before the attack; StoppedByConnect keeps the
								// unit from resuming, and ProtectedHarmed stops the timed
								// collision releases for every unit.
								StoppedByConnect = true;
								ProtectedHarmed = true;
							
								// This is just attacking, harming script is called from animation event
								if (target.CompareTag ("Protected")) {
									KittenController kc = target.GetComponent<KittenController> ();
									// The weapon is armed only when OnHurt returns true; otherwise
									// the unit just idles.
									if (kc && kc.OnHurt()) {

										// Attack by InPlace = 0, sword and bow is OFF, so enable now
										if (!CollidersEnabled) {
											Transform Atrans;
											Collider[] cols;
											if (name.StartsWith ("Goblin")) {
												Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.L/Upper_arm.L/Bottom_arm.L/Hand.L/Weapon_bone.L/WeaponCollider");
												cols = Atrans.GetComponents<Collider> (); // with index [0] to [2], [2] does not have mesh
												foreach (Collider Acol in cols)
												    Acol.enabled = true;

												Atrans = _transform.Find ("Goblin_armature/Hips_ctrl/spine_1/spine_2/spine_3/Clavicle.R/Upper_arm.R/Bottom_arm.R/Hand.R/Weapon_bone.R/WeaponCollider");
											} else if (name.StartsWith ("Zombie")) {
												Atrans = _transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
												Collider Acol = Atrans.GetComponent<Collider> ();
												Acol.enabled = true;

												Atrans = _transform.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
											} else if (name.StartsWith ("Champion")) {
												Atrans = _transform.Find ("CATRigHub001/CATRigSpine1/CATRigSpine2/CATRigHub002/CATRigRArmCollarbone/CATRigRArm1/CATRigRArm21/CATRigRArm22/CATRigRArmPalm/Low_weapons");
											} else { // Cyclops
												Atrans = _transform.Find ("Armature/weapon");
											}
											cols = Atrans.GetComponents<Collider> ();
											foreach (Collider Acol in cols)
											    Acol.enabled = true;
										}

										if (name.StartsWith ("Zombie")) {
											// Zombies play clip 3 without checking the source
											// count.
											AudioClips [3].Play ();
											anim.CrossFade ("attack", 0.2f);
										} else {
											if (AudioClips.Length > 3)
												AudioClips [3].PlayDelayed (0.37f); // dup bit

											if (name.Contains ("yclop"))
												anim.CrossFade ("attack_2", 0.2f);
											else if (name.StartsWith ("Champion")) {
												switch (Random.Range (1, 4)) {
												case 1:
													anim.CrossFade ("attack(1)", 0.2f);
													break;
												case 2:
													anim.CrossFade ("attack(2)", 0.2f);
													break;
												case 3:
													anim.CrossFade ("attack(4)", 0.2f);
													break;
												}
											} else if (Random.Range (0, 2) == 0)
												anim.CrossFade ("attack1", 0.2f);
											else
												anim.CrossFade ("attack2", 0.2f);
										}
										if (name.StartsWith("Zombie")) {
											// The queued idle for Zombies runs at 0.2 speed, the
											// same as their idle in Start.
											AnimationState animState = anim.CrossFadeQueued (IdleAnimationName, 0.2f);
											animState.speed = 0.2f;
										} else
											anim.CrossFadeQueued (IdleAnimationName, 0.2f);
									} else
										anim.CrossFade (IdleAnimationName, 0.2f);
								} else { // Attack bomb coded
									AudioClips [3].Play ();
									anim.CrossFade ("attack", 0.2f);
								
									// Unit animation idles after finished
									if (name.StartsWith("Zombie")) {
										AnimationState animState = anim.CrossFadeQueued (IdleAnimationName, 0.2f);
										animState.speed = 0.2f;
									} else
										anim.CrossFadeQueued (IdleAnimationName, 0.2f);
								}
							}
						} else {
							PathRequested = false;
							anim.CrossFade (IdleAnimationName, 0.2f);
						}
					}
					yield break;
				}
				currentWaypoint = path [targetIndex]; // last waypoint
			}
			
			if (name.StartsWith ("Champion")) {
				if (JumpingYdirection > 0) {
					// The rise target drops 9 units per second, so a jump power of 3 lasts about
					// 0.33 s before the unit comes back down.
					JumpingYdirection -= 9 * Time.deltaTime;
					
					if (JumpingYdirection <= 0)
						JumpingYdirection = 0;
				} else if (_transform.position.y == 0) { // collider has 2.1 in Y offset... -> can only jump over the object if in air (should not jump before, in case the ally unit is just slightly over it)
					if (!CheckIfShouldJump ("CATRigHub001/CATRigLLeg1/CATRigLLeg2/CATRigLLegAnkle/CATRigLLegDigit11"))
						CheckIfShouldJump ("CATRigHub001/CATRigRLeg1/CATRigRLeg2/CATRigRLegAnkle/CATRigRLegDigit11");
				}

				if (JumpingYdirection != 0 || _transform.position.y != 0) {
					// Moves forward at 85% of speed while airborne, independent of the waypoints.
					_transform.Translate (Vector3.forward * Time.deltaTime * speed * 0.85f); // speed 0.8f + natural step pace while jumping. 5 * 0.85 = 4.25 BUT it's a little weird while "ducking" (takes more time than as Y) - this proves it's fine
					_transform.position = new Vector3 (_transform.position.x, Mathf.MoveTowards (_transform.position.y, JumpingYdirection, Time.deltaTime * speed), _transform.position.z);

					// Touching down ends the path, so a new one is requested from the landing
					// point.
					if (_transform.position.y == 0) { // something has set y to 0, or initial height is 0 before jump...
						MakeFootTouchGround ();
						anim ["run"].speed = 1f;

						path = new Vector3[0];
						PathRequested = false;
						yield break;
					}
				}
			}

			// - Normal velocity while jumping is 0 in air, so stop moving forward meantime...

			if (JumpingYdirection == 0) { // while jumping, unit cannot move forward in air
				// Ground steps happen only at height exactly 0; while jumping, only the forward
				// translate above moves the unit.
				if (_transform.position.y == 0) { // height not allowed while high tower button - BUT, for walls it's 0.5f (yes it is, set-up in grid class).
					Vector3 NewPosition = Vector3.MoveTowards (_transform.position, currentWaypoint, speed * Time.deltaTime);
					MoveTo (ref NewPosition);
				}
			}

			yield return null;
		}
	}

	public void MoveTo(ref Vector3 theNewPosition)
	{
		// Holding and moving the High Tower simultaneously
		if (tag == "Player" && PlayerController.DisplayingObjectOnGround) {
			GameObject tempObj = GameObject.Find ("TempObjectInGround");
			if (tempObj) {
				float XaxisAdd = (theNewPosition.x - _transform.position.x);
				float ZaxisAdd = (theNewPosition.z - _transform.position.z);
				Transform trans = tempObj.transform;
				trans.position = new Vector3 (trans.position.x + XaxisAdd, trans.position.y, trans.position.z + ZaxisAdd);

				GetComponent<PlayerController> ().CheckSwitchBlastTurretMaterial (trans);
			}
		}


		// Turns toward the step before taking it, so the unit faces along its path.
		_transform.LookAt (theNewPosition);
		_transform.position = theNewPosition;

		// Temp text top
		if (TextOnTop)
			MoveTextOnTop ();
	}

	public static bool ProtectedWasHarmed()
	{
		return ProtectedHarmed;
	}

	public void OnDrawGizmos() {
		// Editor-only aid: draws the remaining waypoints and a line from the unit to the next one.
		if (path != null) {
			for (int i = targetIndex; i < path.Length; i ++) {
				Gizmos.color = Color.black;
				Gizmos.DrawCube(path[i], new Vector3(.1f, .1f, .1f));

				if (i == targetIndex) {
					Gizmos.DrawLine(_transform.position, path[i]);
				}
				else {
					Gizmos.DrawLine(path[i-1],path[i]);
				}
			}
		}
	}
}
