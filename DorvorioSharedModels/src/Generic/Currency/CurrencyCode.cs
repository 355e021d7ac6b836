namespace Dorvorio.Shared.Models.Generic.Currency
{
    /// <summary>
    /// ISO 4217 code of the currency money values are given in.
    /// </summary>
    public enum CurrencyCode
    {
        NOK,
        USD
    }
}
