/*
 * Shared settings for colliders that push a particle position: which side to keep it on, which
 * local axis to use and a local centre. The base Collide leaves the position unchanged.
 */
using UnityEngine;

public class DynamicBoneColliderBase : MonoBehaviour
{
    public enum Bound
    {
        Outside,
        Inside
    }

    public enum Direction
    {
        X,
        Y,
        Z
    }

    public Bound m_Bound = Bound.Outside;
    public Direction m_Direction = Direction.Y;
    public Vector3 m_Center = Vector3.zero;

    public virtual void Collide(ref Vector3 particlePosition, float particleRadius)
    {
    }
}
