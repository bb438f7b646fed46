/*
 * Supplies the current UTC time both as a DateTime and as a double, alongside an Epoch reference.
 */
using System;

namespace common.x.systemex
{
	public interface IUtcDateTimeProvider
	{
		DateTime Epoch { get; }
		DateTime UtcNow { get; }
		double UtcNowMs { get; }
	}
}
