/*
 * Queues the needle animation, after any clip already playing, each time an enemy's trigger
 * collider enters.
 */
using UnityEngine;

public class SpikeTrap : MonoBehaviour
{
    private Animation anim;

    private void Start()
    {
        anim = GetComponent<Animation>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.root.tag != "Enemy" || !collider.isTrigger)
            return;

        anim.PlayQueued("Anim_TrapNeedle_Play");
    }
}
