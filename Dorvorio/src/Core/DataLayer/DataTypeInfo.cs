/*
 * Mutable record pairing a data type and data kind with a content-type string, which
 * SubLayer.GetContentType returns.
 */
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.DataLayer
{
    public class DataTypeInfo
    {
        public DataType Type;
        public DataKind Kind;
        public string ContentType;

        public DataTypeInfo(DataType type, DataKind kind, string contentType)
        {
            Type = type;
            Kind = kind;
            ContentType = contentType;
        }
    }
}
