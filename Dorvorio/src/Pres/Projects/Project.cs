/*
 * Holds a project's id, guid, name, description and user list. Rename, AddUser and RemoveUser go
 * through MarkModified, which updates AuditInfo when it is set and then calls Save;
 * EditDescription only assigns the description.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.Presentations;
using Dorvorio.Shared.Models.Generic.AuditInfo;

namespace Dorvorio.Pres.Projects
{
    // No watchables cuz there isn't such a great need. 
    public class Project : IProject, IAuditable
    {
        private readonly List<string> _userList = new List<string>();

        public int Id { get; }
        public Guid Guid { get; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Exposes the backing list itself, so later additions and removals show through an
        /// enumerable a caller holds.
        /// </summary>
        public IEnumerable<string> Users => _userList;

        public AuditInfo AuditInfo { get; }

        public Project(int id, Guid guid, string name, string description)
        {
            Id = id;
            Guid = guid;
            Name = name;
            Description = description;
        }

        void Save()
        {
        }

        public void Rename(string newName)
        {
            Name = newName;
            MarkModified();
        }

        public void AddUser(string user)
        {
            _userList.Add(user);
            MarkModified();
        }

        public void RemoveUser(string user)
        {
            // Removes the first matching entry; an absent user changes nothing but still reaches
            // MarkModified.
            _userList.Remove(user);
            MarkModified();
        }

        public void EditDescription(string description)
        {
            Description = description;
        }

        private void MarkModified()
        {
            AuditInfo?.MarkModified();
            Save();
        }
    }
}
