/*
 * Moves this object forward each physics step and, on any trigger contact, spawns Detonation at
 * its position and destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public GameObject Detonation;
    const float Speed = 30f;
    private Transform _transform;

    void Start()
    {
        _transform = transform;
    }

    void FixedUpdate()
    {
        // Moves along local forward at 30 units per second.
        _transform.Translate(Vector3.forward * Time.fixedDeltaTime * Speed);
    }

    void OnTriggerEnter(Collider collider)
    {
        Instantiate(Detonation, _transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
