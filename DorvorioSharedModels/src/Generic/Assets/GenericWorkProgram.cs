/*
 * Models a work program as a settable list of items, each with a name, category, status and expiry
 * date.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Generic.Assets
{
    public class GenericWorkProgram
    {
        /// <summary>
        /// The class never creates this list, so it stays null until a caller assigns one.
        /// </summary>
        public List<GenericWorkProgramItem> GenericWorkProgramItems { get; set; }

        public Dictionary<int, List<GenericWorkProgramItem>> GetSortedWorkItems()
        {
            return new Dictionary<int, List<GenericWorkProgramItem>>();
        }
    }

    public class GenericWorkProgramItem
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Status { get; set; }
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Stores all four values as given, and the properties stay settable afterwards.
        /// </summary>
        public GenericWorkProgramItem(string name, string category, string status, DateTime expiryDate)
        {
            Name = name;
            Category = category;
            Status = status;
            ExpiryDate = expiryDate;
        }
    }
}
