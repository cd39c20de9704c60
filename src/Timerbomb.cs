/*
 * Counts a fuse down while Main.TimeLeft is -1 and the bomb is tagged ObjectInGround, keeping the
 * ticking sound playing. When FuseTimeLeft reaches 0, it spawns Detonation 0.2 above and destroys
 * itself.
 */
using UnityEngine;

public class Timerbomb : MonoBehaviour
{

    public GameObject Detonation;
    public float FuseTimeLeft;

    private AudioSource TickingSound;

    private void Start()
    {
        TickingSound = GetComponent<AudioSource>();

        // Sound volume 0 disables the ticking source; any other value scales its preset volume.
        if (Settings.SoundsVolume == 0)
        {
            TickingSound.volume = Settings.SoundsVolume;
            TickingSound.enabled = false;
        }
        else
        {
            TickingSound.volume *= Settings.SoundsVolume;
        }
    }

    private void Update()
    {
        if (Main.TimeLeft != -1 || tag != "ObjectInGround")
            return;

        FuseTimeLeft -= Time.deltaTime;

        if (FuseTimeLeft <= 0)
        {
            if (TickingSound)
            {
                TickingSound.Stop();
            }
            Instantiate(Detonation, new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z), Quaternion.identity);
            Destroy(gameObject);
        }
        else if (TickingSound && !TickingSound.isPlaying)
            TickingSound.Play();
    }

}
