/*
 * Holds one shared timing value: a loading-ring rotation lasts five seconds.
 */
using System;

namespace Altatia.Frontend
{
	internal static class Durations
	{
		internal static TimeSpan LoadingRingRotation
		{
			get;
		} = TimeSpan.FromSeconds(5);
	}
}
