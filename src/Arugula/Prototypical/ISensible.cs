using UnityEngine;

namespace Arugula.Prototypical
{
	/// <summary>
	/// Extremely basic interface which looks after any character/entity that wants to have a 'sense' about its surroundings.
	/// </summary>
	public interface ISensible
	{
		/// <summary>
		/// FlatPosition is kept separate from Position so implementers can supply a position for
		/// checks that ignore height.
		/// </summary>
		Vector3    Position     { get; }
		Vector3    FlatPosition { get; }
		Quaternion Rotation     { get; }
		
		GameObject GameObject   { get; }
		Color      Color        { get; }
		
		void Register(ISensible sensible);
		void Unregister(ISensible sensible);
		void DrawGizmos();
	}
}
