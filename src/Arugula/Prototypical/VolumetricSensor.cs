/*
 * Detects registered sensibles inside a volume set around this object's transform. Check clears
 * the last result and runs the test for the selected shape over the layer-filtered
 * MaskedSensibles. It then raises the base OnChecked event and reports whether anything was found.
 * The min and max vectors hold all bounds: z is the near/far distance, y the floor and ceiling,
 * and x the side limits used by the cube.
 */
using UnityEngine;

namespace Arugula.Prototypical
{
	/// <summary>
	/// Simple class for constructing and using a sensor volume. Can be configured as a plane, sphere, cube, cone, cylinder or arc.
	/// Note: i realize this is similar to implementations of SphereCast, etc. But, i belive it is more well-suited to my needs.
	/// </summary>
	public class VolumetricSensor : Sensor
	{
		public enum Shape
		{
			Plane,
			Sphere,
			Cube,
			Cone,
			Cylinder,
			Arc
		}

		public Shape shape;
		public Vector3 axis = Vector3.forward;
		/// <summary>
		/// Full opening angle in degrees; the tests compare against half of it. Sphere and cone
		/// treat 0 as no limit, and sphere also treats 360 that way.
		/// </summary>
		[Range(0.0f, 360)] public float angle = 30;
		public float radius = 1;
		public Vector3 min = Vector3.zero;
		public Vector3 max = Vector3.one;

		static Mesh _cubeMesh, _cylinderMesh, _sphereMesh;

		static bool _gizmosReady = false;
		static Color _emptyColor = new Color(1, 1, 1, 0.25f);
		static Color _activeColor = new Color(0, 1, 1, 0.25f);

		/// <summary>
		/// Creates each primitive only to take its shared mesh, then destroys it, using
		/// DestroyImmediate outside play mode. The static flag makes this run once for all
		/// instances.
		/// </summary>
		static void InitGizmos()
		{
			if (!_gizmosReady)
			{
				GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
				_cubeMesh = go.GetComponent<MeshFilter>().sharedMesh;
				if (Application.isPlaying) Destroy(go);
				else DestroyImmediate(go);

				go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
				_cylinderMesh = go.GetComponent<MeshFilter>().sharedMesh;
				if (Application.isPlaying) Destroy(go);
				else DestroyImmediate(go);

				go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				_sphereMesh = go.GetComponent<MeshFilter>().sharedMesh;
				if (Application.isPlaying) Destroy(go);
				else DestroyImmediate(go);

				_gizmosReady = true;
			}
		}


		public float MinDistance
		{
			get => min.z;
			set => min.z = value;
		}

		public float MaxDistance
		{
			get => max.z;
			set => max.z = value;
		}

		public float Floor
		{
			get => min.y;
			set => min.y = value;
		}
		
		public float Ceiling
		{
			get => max.y;
			set => max.y = value;
		}

		private void Start()
		{
			InitGizmos();
		}

		/// <summary>
		/// Clearing here lets each shape test only append. OnChecked fires even when nothing was
		/// found.
		/// </summary>
		public override bool Check()
		{
			DetectedObjects.Clear();

			switch (shape)
			{
				case Shape.Plane:
					CheckPlane();
					break;
				case Shape.Sphere:
					CheckSphere();
					break;
				case Shape.Cone:
					CheckCone();
					break;
				case Shape.Cylinder:
					CheckCylinder();
					break;
				case Shape.Cube:
					CheckCube();
					break;
				case Shape.Arc:
					CheckArc();
					break;
			}
			
			Checked();

			return DetectedObjects.Count > 0;
		}

		bool CheckPlane()
		{
			Vector3 origin = transform.position;
			Vector3 vector = transform.TransformDirection(this.axis.normalized);

			// Only this shape normalizes axis. The plane faces along axis, min.z ahead of the
			// origin, and signed distance plus min.z is a point's depth. With min.z 1 and max.z 5,
			// a point 3 ahead gives 2 + 1 = 3 and passes; one 6 ahead fails.
			Plane plane = new Plane(vector, origin + vector * min.z);

			DetectedObjects.Clear();

			foreach (var sensible in MaskedSensibles)
			{
				if (plane.GetSide(sensible.Position) &&
				    plane.GetDistanceToPoint(sensible.Position) + min.z < max.z)
				{
					DetectedObjects.Add(sensible);
				}
			}

			return DetectedObjects.Count > 0;
		}

		bool CheckSphere()
		{
			Vector3 origin = transform.position;
			Vector3 vector = transform.TransformDirection(axis);
			foreach (var sensible in MaskedSensibles)
			{
				var dist = Vector3.Distance(sensible.Position, origin);
				// Both bounds are exclusive. The angle is measured from axis, so angle 90 accepts
				// directions within 45 degrees of it.
				if (dist < max.z && dist > min.z)
				{
					float spotAngle = Vector3.Angle(sensible.Position - origin, vector);
					if (angle == 0 || angle == 360 || spotAngle <= angle / 2.0f)
						DetectedObjects.Add(sensible);
				}
			}

			return DetectedObjects.Count > 0;
		}

		bool CheckCone()
		{
			Vector3 origin = transform.position;
			Vector3 vector = transform.TransformDirection(axis);

			// Both planes face into the slab between min.z and max.z. Axis is not normalized here,
			// so its length scales these offsets.
			Plane minPlane = new Plane(vector, origin + vector * min.z);
			Plane maxPlane = new Plane(-vector, origin + vector * max.z);

			foreach (var sensible in MaskedSensibles)
			{
				if (minPlane.GetSide(sensible.Position) && maxPlane.GetSide(sensible.Position))
				{
					// The comparison is strict, and the apex stays at the transform origin even
					// when min.z is positive.
					if (angle == 0 || Vector3.Angle(vector, sensible.Position - origin) < angle / 2.0f)
						DetectedObjects.Add(sensible);
				}
			}

			return DetectedObjects.Count > 0;
		}

		bool CheckCylinder()
		{
			Vector3 origin = transform.position;
			Vector3 vector = transform.TransformDirection(axis);

			Plane minPlane = new Plane(vector, origin + vector * min.z);
			Plane maxPlane = new Plane(-vector, origin + vector * max.z);

			foreach (var sensible in MaskedSensibles)
			{
				if (minPlane.GetSide(sensible.Position) &&
				    maxPlane.GetSide(sensible.Position))
				{
					// The cross product's magnitude is the distance from the axis line times axis
					// length, so with a unit axis this is a radius test around that line.
					if (Vector3.Cross(vector, sensible.Position - origin).magnitude < radius)
						DetectedObjects.Add(sensible);
				}
			}

			return DetectedObjects.Count > 0;
		}

		bool CheckCube()
		{
			Vector3 origin = transform.position;

			Plane[] planes = new Plane[6];

			// Ignores axis and uses the transform's own directions with inward planes. Min
			// (-1,0,0) and max (1,2,5) make a box 2 wide, 2 tall and 5 deep, in unscaled world
			// units.
			planes[0] = new Plane(transform.forward, transform.position + transform.rotation * (Vector3.forward * min.z));
			planes[1] = new Plane(-transform.forward, transform.position + transform.rotation * (Vector3.forward * max.z));
			planes[2] = new Plane(transform.right, transform.position + transform.rotation * (Vector3.right * min.x));
			planes[3] = new Plane(-transform.right, transform.position + transform.rotation * (Vector3.right * max.x));
			planes[4] = new Plane(transform.up, transform.position + transform.rotation * (Vector3.up * min.y));
			planes[5] = new Plane(-transform.up, transform.position + transform.rotation * (Vector3.up * max.y));

			foreach (var sensible in MaskedSensibles)
			{
				int planesHit = 0;
				foreach (var plane in planes)
				{
					if (plane.GetSide(sensible.Position)) planesHit++;
					else break;
				}

				if (planesHit == 6) DetectedObjects.Add(sensible);
			}

			return DetectedObjects.Count > 0;
		}
		bool CheckArc()
		{
			Plane minPlane = new Plane(transform.up, transform.position + transform.rotation * Vector3.up * min.y);
			Plane maxPlane = new Plane(-transform.up, transform.position + transform.rotation * Vector3.up * max.y);
			foreach (var sensible in MaskedSensibles)
			{
				if (minPlane.GetSide(sensible.Position) && maxPlane.GetSide(sensible.Position))
				{
					var sPos = sensible.Position - transform.position;
					// Moves the offset into local space and drops its height, so distance and
					// angle are measured horizontally from local forward rather than from axis.
					sPos = Quaternion.Inverse(transform.rotation) * sPos;
					sPos = sPos.GetFlattened();
					if (sPos.magnitude < max.z && sPos.magnitude > min.z 
					    && Vector3.Angle(Vector3.forward, sPos) <= angle/2.0f)
					{
						DetectedObjects.Add(sensible);
					}
				}
			}

			return DetectedObjects.Count > 0;
		}
	}
}
