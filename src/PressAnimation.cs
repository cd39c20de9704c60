using UnityEngine;

/// <summary>
/// Slides the object along local z to PressedZPos and back to its starting z. One Press() gives one
/// in-and-out cycle. PressedZPos is assumed to be greater than the starting z.
/// </summary>
public class PressAnimation : MonoBehaviour
{
    public float PressedZPos = 0.5f;
    public float Speed = 3;

    private Transform _transform;

    private int MovingDirection;  //0 no moving, 1 moving in, 2 moving out
    private float OriginalZPos;

    /// <summary>
    /// Calling this while moving out restarts the inward leg from wherever z is now.
    /// </summary>
    public void Press()
    {
        MovingDirection = 1;
    }

    // Use this for initialization
    void Start()
    {
        MovingDirection = 0;

        _transform = transform;

        OriginalZPos = _transform.localPosition.z;
    }

    // Update is called once per frame
    void Update()
    {
        if (MovingDirection == 0)
            return;

        if (MovingDirection == 1)
        {
            // The check comes before the step, so z can end up to one deltaTime*Speed past
            // PressedZPos. The outward leg works the same way against OriginalZPos.
            if (_transform.localPosition.z >= PressedZPos)
            {
                //going in, but reached it
                MovingDirection = 2;
                return;
            }
            _transform.localPosition = new Vector3(_transform.localPosition.x, _transform.localPosition.y,
                _transform.localPosition.z + Time.deltaTime*Speed);
        }
        else  //moving out
        {
            if (_transform.localPosition.z <= OriginalZPos)
            {
                //out, but reached original point
                MovingDirection = 0;
                return;
            }
            _transform.localPosition = new Vector3(_transform.localPosition.x, _transform.localPosition.y,
                _transform.localPosition.z - Time.deltaTime*Speed);
        }
    }
}
