/*
 * Each frame while Main.TimeLeft is -1, strikes with a hit-scan ray along the object's forward
 * axis. A ray that also hits triggers lets an enemy enable its colliders. A second ray that
 * ignores triggers hurts the enemy through Unit.GotHitWithDelay. When that call accepts the hit,
 * it plays the sound, particles and bolt and starts a recoil of the turret head.
 */
using UnityEngine;

public class LightningAttack : MonoBehaviour
{
    public float range = 150f;
    public LayerMask strikeableMask;
    public LightningBolt lightningBolt;
    public GameObject lightningHit;
    public GameObject MovingTurretHead;

    private Transform MovingTurretHeadTransform;
    private ParticleSystem LightningHitParticles;
    private AudioSource ZapSound;
    /// <summary>
    /// Recoil state: 0 at rest, 1 sliding the head back, 2 returning it forward.
    /// </summary>
    private int TurretMoving = 0;

    private void Start()
    {
        LightningHitParticles = lightningHit.GetComponent<ParticleSystem>();
        ZapSound = GetComponent<AudioSource>();
        if (Settings.SoundsVolume == 0)
        {
            ZapSound.volume = Settings.SoundsVolume;
            ZapSound.enabled = false;
        }
        else ZapSound.volume *= Settings.SoundsVolume;

        MovingTurretHeadTransform = MovingTurretHead.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (Main.TimeLeft != -1f) return;

        switch (TurretMoving)
        {
            case 0:
                break;
            case 1:
                // The head moves along local z at one unit per second until past -0.064, then
                // returns until z reaches -0.001.
                if(MovingTurretHeadTransform.localPosition.z <= -0.064f)
                    TurretMoving = 2;
                else
                    MovingTurretHeadTransform.localPosition = new Vector3(MovingTurretHeadTransform.localPosition.x, MovingTurretHeadTransform.localPosition.y, MovingTurretHeadTransform.localPosition.z - Time.deltaTime);
                break;
            default:
                if (MovingTurretHeadTransform.localPosition.z >= -0.001f)
                    TurretMoving = 0;
                else
                    MovingTurretHeadTransform.localPosition = new Vector3(MovingTurretHeadTransform.localPosition.x, MovingTurretHeadTransform.localPosition.y, MovingTurretHeadTransform.localPosition.z + Time.deltaTime);
                break;
        }

        //COLLIDERS
        Ray ray = new Ray(transform.position, transform.forward);
        RaycastHit hit;
        // Triggers count here so the enemy's Unit can turn its colliders on before the damage ray
        // below, which ignores triggers.
        if (Physics.Raycast(ray, out hit, range, strikeableMask, QueryTriggerInteraction.Collide))
        {
            Transform root = hit.transform.root;
            if (root.tag == "Enemy")
            {
                Unit unit = root.GetComponent<Unit>();
                if (unit) unit.EnableColliders();
            }
        }
    
        //DAMAGE
        if (Physics.Raycast(ray, out hit, range, strikeableMask, QueryTriggerInteraction.Ignore))
        {
            Unit unit = null;
            Transform root = hit.transform.root;
            if (root.tag == "Enemy")
            {
                unit = root.GetComponent<Unit>();
            }
            // Effects happen only for an enemy root with a Unit whose GotHitWithDelay returns
            // true; returning ends this frame's Update.
            if (!unit || !unit.GotHitWithDelay(0.15f)) return;

            // Restarts the recoil even if the head is mid-return.
            TurretMoving = 1;
            ZapSound.Play();
            lightningHit.transform.position = hit.point;
            LightningHitParticles.Play();
            lightningBolt.EndPoint = hit.point;
            lightningBolt.gameObject.SetActive(true);

        }
    }
}
