/*
 * Contract for a named attribute value with its type name and a unit symbol used for plotting.
 */
namespace Dorvorio.Shared.Models.Generic.Plotting
{
	public interface IPlottableAttributeValue
	{
		string AttributeName { get; }
		string AttributeValueType { get; }
		object AttributeValue { get; }

		string GetUnitSymbol();
	}
}
