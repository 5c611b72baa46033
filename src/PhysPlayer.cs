/*
 * Drives a Rigidbody from pad 1's left stick: Update turns the graphics toward the stick
 * direction, and FixedUpdate sets the velocity or damps it once the stick is at rest.
 */
using Arugula.Peripherals;
using UnityEngine;

public class PhysPlayer : MonoBehaviour
{
    public float speed = 5.0f;
    public Transform graphics;

    private Rigidbody rb;
    private PadInput.Device.Stick moveStick;

    void Start()
    {
        moveStick = PadInput.GetDevice(1).LeftStick;
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if(moveStick.Value.magnitude > 0.0f)
        {
            graphics.rotation = Quaternion.LookRotation(new Vector3(moveStick.X, 0, moveStick.Y).normalized);
        }
    }

    private void FixedUpdate()
    {
        Vector3 movement = new Vector3(moveStick.X, 0, moveStick.Y);
        // Caps input at unit length, so a stick at (1,1) moves at speed rather than about 1.41
        // times it.
        if(movement.magnitude > 1)
        {
            movement.Normalize();
        }

        if (movement.magnitude > 0)
        {
            rb.velocity = speed * movement;
        }
        else
        {
            // Cuts velocity by 5% each physics step, easing to a stop.
            rb.velocity *= 0.95f;
        }

    }
}
