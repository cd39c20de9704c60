/*
 * Swings the hammer while Main.TimeLeft is -1 and knocks back enemies it hits. The swing lerps
 * between pitches 270 and 90 on a yaw turned 180 from the object's. It uses (sin(t*Speed)+1)/2, so
 * one cycle takes 2π/Speed, about 2.1 s at Speed 3.
 */
using UnityEngine;

public class SwingingHammerTrap : MonoBehaviour
{
    public float Speed = 3.0f;

    private float angle = 90;
    private Quaternion qEnd;
    private Quaternion qStart;
    private AudioSource SmashSound;
    private float startTime;

    private void Start()
    {
        SmashSound = GetComponent<AudioSource>();

        var z = transform.rotation.eulerAngles.y + 180;
        qStart = Quaternion.Euler(180 + angle, z, 0);
        qEnd = Quaternion.Euler(180 - angle, z, 0);
    }

    private void Update()
    {
        if (Main.TimeLeft == -1)
        {
            startTime += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(qStart, qEnd, (Mathf.Sin(startTime*Speed) + 1.0f)/2.0f);
        }
    }

    private void OnCollisionEnter(Collision theCollision)
    {
        if (theCollision.collider.isTrigger || theCollision.collider.transform.root.tag != "Enemy")
            return;

        var enemy = theCollision.collider.transform.root.GetComponent<Unit>();

        // Sound plays only when GotHit returns true. Any enemy hit gets a velocity boost two fixed
        // steps later: 2 if its name contains yclop, 6 otherwise.
        if (enemy && enemy.GotHit(4) == true)
        {
            SmashSound.Play();
        }
        if (enemy) enemy.MultiplyVelocityWithDelay(enemy.name.Contains("yclop") ? 2f : 6f, Time.fixedDeltaTime*2f);
    }
}
