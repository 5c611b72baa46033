using UnityEngine;

namespace Arugula.Audio
{
	/// <summary>
	/// Used for choices in the editor, shows a selection of clips grouped by their group
	/// </summary>
	public class PhonicSound : PropertyAttribute
	{ }
}
