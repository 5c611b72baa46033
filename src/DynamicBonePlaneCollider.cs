/*
 * Keeps a particle on one side of a plane through the world-space centre. The plane's normal is
 * this transform's right, up or forward axis, chosen by m_Direction. When the object is selected,
 * that normal is drawn as a gizmo line.
 */
using UnityEngine;

[AddComponentMenu("Dynamic Bone/Dynamic Bone Plane Collider")]
public class DynamicBonePlaneCollider : DynamicBoneColliderBase
{
    void OnValidate()
    {
    }

    public override void Collide(ref Vector3 particlePosition, float particleRadius)
    {
        var direction = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X:
                direction = transform.right;
                break;
            case Direction.Y:
                direction = transform.up;
                break;
            case Direction.Z:
                direction = transform.forward;
                break;
        }

        var center = transform.TransformPoint(m_Center);
        var plane = new Plane(direction, center);

        // The distance is signed: positive on the side the normal points to and negative behind
        // it.
        var distance = plane.GetDistanceToPoint(particlePosition);
        // Outside keeps particles on the normal side. A distance of -0.3 moves the particle 0.3
        // along the normal, which puts it back onto the plane.
        if (m_Bound == Bound.Outside)
        {
            if (distance < 0)
                particlePosition = particlePosition - direction * distance;
        }
        else
        {
            // Inside mirrors the Outside case: particles in front of the plane are projected back
            // onto it.
            if (distance > 0)
                particlePosition = particlePosition - direction * distance;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (!enabled)
            return;

        if (m_Bound == Bound.Outside)
            Gizmos.color = Color.yellow;
        else
            Gizmos.color = Color.magenta;

        var direction = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X:
                direction = transform.right;
                break;
            case Direction.Y:
                direction = transform.up;
                break;
            case Direction.Z:
                direction = transform.forward;
                break;
        }

        var center = transform.TransformPoint(m_Center);
        // Transform axes are unit length, so the line is one world unit long, pointing along the
        // plane normal.
        Gizmos.DrawLine(center, center + direction);
    }
}
