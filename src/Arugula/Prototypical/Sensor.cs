using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Arugula.Prototypical
{
	/// <summary>
	/// Core class for a sensor that can detect and report <c>ISensible</c> objects via delegates. Instantiating this class directly is pointless since it does not contain information about actual detection ability. 
	/// </summary>
	public abstract class Sensor : MonoBehaviour
	{
		public delegate void SensorDelegate(Sensor sensor);

		/// <summary>
		/// Event triggered every time sensor checks for objects (<c>Check</c> method called). Note: if the check occurs (via Update function) but no objects are found + no objects are detected, this event still triggers.
		/// </summary>
		public event SensorDelegate OnChecked = (a) => { };

		public bool continuous;
		public bool drawGizmos = true;

		/// <summary>
		/// Refilled on every Check, so contents only reflect the most recent check.
		/// </summary>
		[NonSerialized] public readonly List<ISensible> DetectedObjects = new List<ISensible>();

		/// <summary>
		/// Shared by all sensors; objects must register themselves to be detectable at all.
		/// </summary>
		protected static List<ISensible> AllSensibles = new List<ISensible>();
		public LayerMask layerMask;

		protected Sensor() { }

		public static void Register(ISensible sensible)
		{
			AllSensibles.Add(sensible);
		}

		public static void Unregister(ISensible sensible)
		{
			AllSensibles.Remove(sensible);
		}

		/// <summary>
		/// Governs the logic for how each sensor detects its specific volume. Overridden by child classes.
		/// </summary>
		public virtual bool Check() { return false; }

		protected void Checked() => OnChecked(this);

		public static void DrawSensibleGizmo(ISensible sensible) { }

		/// <summary>
		/// Keeps only registered objects whose layer bit is set in layerMask; layer 8 tests bit
		/// value 256.
		/// </summary>
		public IEnumerable<ISensible> MaskedSensibles =>
			AllSensibles.Where((x) => ((1 << x.GameObject.layer) & layerMask) > 0);

		/// <summary>
		/// Non-continuous sensors detect nothing until Check is called by other code.
		/// </summary>
		protected virtual void Update()
		{
			if (continuous) Check();
		}
	}
}
