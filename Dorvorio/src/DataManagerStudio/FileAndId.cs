/*
 * Pairs a content id with a local file path, both set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace Dorvorio.DataManagerStudio
{
    public class FileAndId
    {
        public Guid Id { get; }
        public string FilePath { get; }

        public FileAndId(Guid id, string filePath)
        {
            this.Id = id;
            this.FilePath = filePath;
        }
    }
}
