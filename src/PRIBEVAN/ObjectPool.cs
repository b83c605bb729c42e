/*
 * Keeps reusable T instances in a free list and a used list. Get takes one from the free list, or
 * creates a new T when it is empty, moves it to used and initialises it; Free and FreeAll release
 * objects back to the free list. The pool never shrinks, so objects created on demand stay in it
 * once freed.
 */
using System;
using System.Collections.Generic;

namespace PRIBEVAN
{
    public class ObjectPool<T> where T : class, IPooled, new()
    {
        private Boolean _preallocated = false;

        public Int32 ActiveCount
        {
            get
            {
                return _used.Count;
            }
        }

        public Int32 InactiveCount
        {
            get
            {
                return _free.Count;
            }
        }

        private List<T> _free = new List<T>();
        private List<T> _used = new List<T>();

        public ObjectPool(Int32 size = 1)
        {
            PreAllocate(size);
        }

        /// <param name="preAllocationSize"></param>
        private void PreAllocate(Int32 preAllocationSize = 1)
        {
            if (_preallocated)
            {
                throw new InvalidOperationException("Object pool was preallocated twice. This should only be called once, immediately after instantiating the pool");
            }
            // Sizes below 1, including 0 and negatives, still preallocate one object.
            if (preAllocationSize < 1)
            {
                preAllocationSize = 1;
            }
            for (int i = 0; i < preAllocationSize; i++)
            {
                _free.Add(new T());
            }
            _preallocated = true;
        }

        public T Get()
        {
            T toReturnObject = null;

            if (_free.Count == 0)
            {
                toReturnObject = new T();
            }
            else
            {
                // Taking the last element means nothing has to be shifted when it is removed.
                toReturnObject = _free[_free.Count - 1];
                _free.RemoveAt(_free.Count - 1);
            }

            _used.Add(toReturnObject);

            toReturnObject.OnInitialise();
            toReturnObject.Initialised = true;

            return toReturnObject;
        }

        /// <param name="toFreeObject"></param>
        public void Free(T toFreeObject)
        {
            toFreeObject.Release();
            toFreeObject.Initialised = false;
            _free.Add(toFreeObject);
            _used.Remove(toFreeObject);
        }

        public void FreeAll()
        {
            for (Int32 i = 0; i < _used.Count; i++)
            {
                _used[i].Release();
                _used[i].Initialised = false;
                _free.Add(_used[i]);
            }
            // Used is cleared only after the loop, so the indexes stay valid while it runs.
            _used.Clear();
        }
    }
}
