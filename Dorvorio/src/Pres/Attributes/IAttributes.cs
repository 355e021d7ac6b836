namespace Dorvorio.Pres.Attributes
{
    /// <summary>
    /// The attributes an owner type can be coloured by, one of them active at a time.
    /// </summary>
    public interface IAttributes<TOwner>
    {
        IVisualizableAttribute<TOwner>[] All { get; }
        IActiveVisualizableAttribute<TOwner> Active { get; }
        void Activate(string attributeName, string[] attributeParams);
        void Refresh();
    }
}
