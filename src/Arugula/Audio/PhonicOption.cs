/*
 * Pairs one audio setting, named by the internal Type enum, with its value held as an untyped
 * object.
 */
using System;
using UnityEngine;


namespace Arugula.Audio
{
	public sealed class PhonicOption
	{
		internal enum Type
		{
			position,
			volume,
			pitch,
			stereoPan,
			spatialBlend,
			output,
			dopplerLevel,
			spread,
			rolloffMode,
			minDistance,
			maxDistance
		}

		internal Type type;
		internal object value;
		internal PhonicOption(Type type, object value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
