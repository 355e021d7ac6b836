/*
 * Scale labels for monetary amounts, from hundreds up to billions, or plain dollars.
 */
namespace Dorvorio.Shared.Models.Generic.Currency
{
    public enum CurrencyUnit
    {
        Hundreds,
        Thousands,
        Millions,
        Billions,
        Dollar
    }
}
