/*
 * Lists three currency units, Nok, Mnok and Usd, numbered 0 to 2 in that order.
 */
namespace Dorvorio.Shared.Models.Generic.Currency;

public enum CurrencyType
{
    Nok,
    Mnok,
    Usd
}
