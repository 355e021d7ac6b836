using System;
using System.Collections.Generic;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Deletes content of one kind from the cloud; onFinished gets success and a message.
    /// </summary>
    public interface IDeleteManager
    {
        void DeleteMultiple(List<Guid> ids, Action<bool, string> onFinished);
    }
}
