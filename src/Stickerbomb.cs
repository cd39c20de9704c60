/*
 * While Main.TimeLeft is -1 and the bomb is tagged ObjectInGround, any entering enemy collider
 * spawns StickerDetonation 0.2 above it and removes the bomb.
 */
using UnityEngine;

public class Stickerbomb : MonoBehaviour
{
    public GameObject StickerDetonation;

    private void OnTriggerEnter(Collider collider)
    {
        if (Main.TimeLeft != -1 || tag != "ObjectInGround" || collider.transform.root.tag != "Enemy")
            return;

        Instantiate(StickerDetonation, new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z), Quaternion.identity);

        Destroy(gameObject);
    }

}
