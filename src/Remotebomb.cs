/*
 * Detonates a placed bomb on click, only while Main.TimeLeft is -1 and the object is tagged
 * ObjectInGround. Either mouse button casts a camera ray, triggers included, against
 * RemoteBombLayerMask. A hit on a collider with this object's name spawns Detonation 0.2 above and
 * destroys the bomb.
 */
using UnityEngine;

public class Remotebomb : MonoBehaviour
{
    public LayerMask RemoteBombLayerMask;
    public GameObject Detonation;

    private void Update()
    {
        if (Main.TimeLeft != -1 || tag != "ObjectInGround")
            return;

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            Vector3 inputCoordinates = Input.mousePosition;
            RaycastHit hit;
            Ray ray = Main.MainCamera.ScreenPointToRay(inputCoordinates);

            if ((Physics.Raycast(ray, out hit, Mathf.Infinity, RemoteBombLayerMask,
                QueryTriggerInteraction.Collide)))
            {
                if (hit.collider.name == name)
                {
                    Instantiate(Detonation, new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z), Quaternion.identity);
                    Destroy(gameObject);
                }
            }
        }
    }

}
