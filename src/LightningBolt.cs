using UnityEngine;

// The line turret's bolt: while its object is active it reaches from its own position to EndPoint,
// then switches its object off after a short flash.
public class LightningBolt : MonoBehaviour
{
    public Vector3 EndPoint;

    private const float FlashTime = 0.1f;
    private float FlashTimeLeft;

    private void OnEnable()
    {
        FlashTimeLeft = FlashTime;
    }

    void Update()
    {
        // Pointed at the end point and stretched along its local z to reach it.
        transform.LookAt(EndPoint);
        Vector3 Scale = transform.localScale;
        transform.localScale = new Vector3(Scale.x, Scale.y, Vector3.Distance(transform.position, EndPoint));

        FlashTimeLeft -= Time.deltaTime;
        if (FlashTimeLeft <= 0f)
            gameObject.SetActive(false);
    }
}
