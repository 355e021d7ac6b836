namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools.Interfaces
{
    /// <summary>
    /// A map tool object that InputHandler can hold in edit mode: EditStart when it is set to edit,
    /// EditUpdate every frame while it is, EditEnd when the edit is finished or replaced.
    /// </summary>
    public interface IEditable
    {
        bool CanSetToEdit();
        void EditStart();
        void EditUpdate();
        void EditEnd();
    }
}
