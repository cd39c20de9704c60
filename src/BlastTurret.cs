/*
 * Fires a bullet and spawns a shell every 1.6 seconds while Main.TimeLeft equals -1, and after
 * each shot moves the turret up and then down on its local y axis. Start caches the sound and the
 * spawn points, which must be child 0 for bullets and child 1 for shells.
 */
using UnityEngine;

public class BlastTurret : MonoBehaviour {
	const float Interval = 1.6f;
	float IntervalTimeLeft;
	
	public GameObject ShellPrefab;
	public GameObject BulletPrefab;
	
	AudioSource ShootSound;
	
	Transform _transform;
	Transform BulletSpawnPoint;
	Transform ShellSpawnPoint;
	Quaternion BulletRotation;
	
	int TurretMoving;
	
	void Start () {
		// Starting at zero makes the first shot happen on the first frame the turret is active.
		IntervalTimeLeft = 0;
		
		ShootSound = GetComponent<AudioSource>();
		if (Settings.SoundsVolume == 0)
		{
			ShootSound.volume = Settings.SoundsVolume;
			ShootSound.enabled = false;
		}
		else ShootSound.volume *= Settings.SoundsVolume;
		
		_transform = transform;
		BulletSpawnPoint = _transform.GetChild(0);
		ShellSpawnPoint = _transform.GetChild(1);
		// Only the spawn point's yaw is kept, so bullets and shells spawn level whatever its pitch
		// or roll.
		BulletRotation = Quaternion.Euler(0, BulletSpawnPoint.eulerAngles.y , 0);
	}
	
	void Update () {
		if (Main.TimeLeft != -1) return;
		
		IntervalTimeLeft -= Time.deltaTime;
		if (IntervalTimeLeft <= 0)
		{
			ShootSound.Play();
			IntervalTimeLeft = Interval;
			
			Instantiate(BulletPrefab, BulletSpawnPoint.position, BulletRotation);
			
			// Motion states: 1 rises at one unit per second until y reaches 0.08, 2 sinks until y
			// is at or below -0.0111, and 0 stops.
			TurretMoving = 1;
			
			// Shell prefab doesn't have scripts, we can safely add implement this here. If we implement more things in prefabs, we do that in another script of the prefab as explained here: https://answers.unity.com/questions/840682/how-to-add-script-component-to-instantiated-gameob.html
			GameObject TheShell = Instantiate(ShellPrefab, ShellSpawnPoint.position, BulletRotation);
			Destroy(TheShell, 14);
		}
		
		if (TurretMoving != 0)
		{
			if (TurretMoving == 1)
			{
				if (_transform.localPosition.y >= 0.08f) TurretMoving = 2;
				else _transform.localPosition = new Vector3(_transform.localPosition.x, _transform.localPosition.y + Time.deltaTime, _transform.localPosition.z);
			}
			else
			{
				if (_transform.localPosition.y <= -0.0111f) TurretMoving = 0;
				else _transform.localPosition = new Vector3(_transform.localPosition.x, _transform.localPosition.y - Time.deltaTime, _transform.localPosition.z);
			}			
		}
	}
}
