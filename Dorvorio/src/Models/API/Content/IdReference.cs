using System;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Body that names one item by id, such as the notification to mark read.
    /// </summary>
    public class IdReference
    {
        public Guid Id { get; }

        public IdReference(Guid id)
        {
            Id = id;
        }
    }
}
