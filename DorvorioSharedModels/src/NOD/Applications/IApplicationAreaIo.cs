/*
 * Contract for loading an application area from plain text or from stored raw data.
 */
namespace Dorvorio.Shared.Models.NOD.Applications
{
	public interface IApplicationAreaIo
	{
		IApplicationArea LoadFromText(string source);
		IApplicationArea LoadFromRawDataCosmos(string text);
	}
}
