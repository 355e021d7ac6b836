/*
 * Auditable project with integer and Guid ids, a name, a description and user names, plus
 * operations to rename, add or remove users and edit the description.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Presentations;

namespace Dorvorio.Pres.Projects
{
    public interface IProject : IAuditable
    {
        int Id { get; }
        Guid Guid { get; }
        string Name { get; }
        string Description { get; }
        IEnumerable<string> Users { get; }

        void Rename(string newName);
        void AddUser(string user);
        void RemoveUser(string user);
        void EditDescription(string description);
    }
}
