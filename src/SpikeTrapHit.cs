/*
 * Deals GotHit(4) to an enemy when one of its non-trigger colliders enters.
 */
using UnityEngine;

public class SpikeTrapHit : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.root.tag != "Enemy" || collider.isTrigger)
            return;

        var enemy = collider.transform.root.GetComponent<Unit>();

        if (enemy)

            enemy.GotHit(4);
    }
}
