/*
 * Spins an object at a per-second Euler rate set by StartSpinningObject until StopSpinningObject
 * zeroes it. When a child Rigidbody exists, rotation goes through MoveRotation; otherwise the
 * transform itself is rotated in the chosen space.
 */
using UnityEngine;

public class AnchorRotation : MonoBehaviour {

	private Vector3 rotation;
	public bool startSpinning;
    public Space space;
    public Rigidbody childRB;

    void OnEnable()
    {
        childRB = GetComponentInChildren<Rigidbody>();
    }

    void Update()
	{
		if (startSpinning)
		{
            if (childRB)
            {
                // Rate times frame time: a rotation of (0, 0, 90) at 0.02 s per frame turns 1.8
                // degrees.
                Vector3 angles = rotation * Time.deltaTime;
                Quaternion deltaRotation = Quaternion.Euler(angles);
                childRB.MoveRotation(childRB.rotation * deltaRotation);
            }
            else
            {
                transform.Rotate(rotation * Time.deltaTime, space);
            }
        }
    }

	public void StartSpinningObject(Vector3 rot)
	{
		this.rotation = rot;
		startSpinning = true;
	}

	public void StopSpinningObject()
	{
		rotation = new Vector3 (0f, 0f, 0f);
		startSpinning = false;
	}
}
