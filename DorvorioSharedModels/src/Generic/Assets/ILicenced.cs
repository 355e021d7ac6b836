/*
 * Contract for anything that exposes a list of licensees.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Generic.Assets
{
	public interface ILicenced
	{
		List<ILicensee> Licensees { get; }
	}
}
