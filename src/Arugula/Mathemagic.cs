/*
 * Extension helpers that derive a heading from a rotation or direction, and flatten vectors onto
 * the XZ plane.
 */
using UnityEngine;

namespace Arugula
{
	/// <summary>
	/// Collection of math extension functions.
	/// </summary>
	public static class Mathemagic
	{
		public static Vector3 GetHeading(this Quaternion q)
		{
			Vector3 dir = q * Vector3.forward;
			// Removes the roll about the forward axis first, then the pitch about the new right
			// axis, and only then reads forward.
			q = Quaternion.AngleAxis(-q.eulerAngles.z, dir) * q;
			Vector3 rt = q * Vector3.right;
			q = Quaternion.AngleAxis(-q.eulerAngles.x, rt) * q;
			return q * Vector3.forward;
		}

		public static Vector3 GetHeading(this Vector3 fwd) => GetHeading(Quaternion.LookRotation(fwd));
		public static Vector3 GetHeading(this Vector3 fwd, Vector3 up) => GetHeading(Quaternion.LookRotation(fwd, up));
		public static Vector3 GetFlattened(this Vector3 v)
		{
			v.y = 0;
			return v;
		}
	}
}
