/*
 * A generic LIFO object pool built on a stack. Get reuses the most recently returned object, or
 * constructs a new one, then runs the onGet hook. Return runs onReturn and stores the object.
 * SetPrewarm grows or shrinks the stored count to exactly the requested number. Objects that have
 * been handed out are not tracked, so returning the same object twice stores it twice, which
 * HasDuplicates can report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public class Pool<T>
    {
        private readonly Action<T> _onGet;
        private readonly Action<T> _onReturn;
        private readonly Func<T> _constructor;

        private readonly Stack<T> _pool;

        /// <summary>
        /// Both hooks default to doing nothing.
        /// </summary>
        public Pool(Func<T> constructor) : this(constructor,_ => {}, _ => {}) {}
        public Pool(Func<T> constructor, Action<T> onGet, Action<T> onReturn)
        {
            _constructor = constructor;
            _pool = new Stack<T>();
            _onGet = onGet;
            _onReturn = onReturn;
        }

        public T Get()
        {
            var t = _pool.Count > 0 ? _pool.Pop() : _constructor();
            _onGet.Invoke(t);
            return t;
        }

        /// <summary>
        /// Pushes the given value to the stack.
        /// </summary>
        /// <param name="obj">The object to be returned to the pool.</param>
        public void Return(T obj)
        {
            // A null object is ignored, and onReturn is not called for it.
            if (obj == null)
                return;
            
            _onReturn(obj);
            _pool.Push(obj);
        }

        public void SetPrewarm(int count, Action<T> onDispose = null)
        {
            while (_pool.Count < count)
            {
                var instance = _constructor();
                // Prewarmed objects go through onReturn but not onGet, so they are left in the
                // same state as returned ones.
                _onReturn(instance);
                _pool.Push(instance);
            }

            while (_pool.Count > count)
            {
                // Shrinking discards the most recently stored objects first; without onDispose
                // they are simply dropped.
                var instance = _pool.Pop();
                onDispose?.Invoke(instance);
            }
        }

        public IEnumerable<T> GetAllPooled()
        {
            // This exposes the live stack rather than a copy, enumerated from the top.
            return _pool;
        }

        public bool HasDuplicates()
        {
            var totalCount = _pool.Count;
            // Duplicates are counted using the type's default equality comparer.
            var distinctCount = _pool.Distinct().Count();
            
            var hasDuplicates = totalCount != distinctCount;
            if (hasDuplicates)
                Debug.Log("Pool has duplicates");
            

            return hasDuplicates;
        }
    }
}
