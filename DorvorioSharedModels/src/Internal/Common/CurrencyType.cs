/*
 * Three currency choices, where the default value zero is Nok.
 */
namespace Dorvorio.Shared.Models.Internal.Common
{
    public enum CurrencyType
    {
        Nok,
        Mnok,
        Usd
    }
}
