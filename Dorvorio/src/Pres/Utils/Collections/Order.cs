namespace Dorvorio.Pres.Utils.Collections
{
    /// <summary>
    /// Where an item goes when it is added to an ordered collection.
    /// </summary>
    public enum Order
    {
        First,
        Last
    }
}
