/*
 * Adapts a Func<bool> into an IBoolReference under a given Id; Value calls the delegate on every
 * read, so no result is cached.
 */
using System;
using Dorvorio.Pres.Layers;

namespace Dorvorio.Core.Filters
{
    public class FuncBoolReference : IBoolReference
    {
        public Id Id { get; }
        private readonly Func<bool> _func;
        public bool Value => _func.Invoke();

        public FuncBoolReference(Id id, Func<bool> func)
        {
            Id = id;
            _func = func;
        }
    }
}
