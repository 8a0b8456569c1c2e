/*
 * Serializable wrappers that store interface-typed items as a list of container objects, each
 * holding one item in its value member. IProxyInnerList keeps the containers in a serialized
 * List<TContainer> and presents them as IList<TInterface>, wrapping items on insert and unwrapping
 * them on read, while its enumerator walks the same backing list without copying it.
 * IProxyInternal holds a serialized Unity object reference and a flag that is not serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FuseBox.Internal
{
    // for unity behaviour, POCO (Plain Old C# Object)
    [Serializable]
    public abstract class IProxyInternal

    {
        [SerializeField] protected Object unityBackend;
        /// <summary>
        /// Neither public nor marked SerializeField, so Unity does not serialize it and it takes
        /// its default after deserialization.
        /// </summary>
        protected bool isPocoBacked;
    }

    /// <summary>
    /// Holds one item in value: a UnityEngine.Object goes to the serialized unityBackend, any other
    /// item to a field Unity does not serialize.
    /// </summary>
    [Serializable]
    public abstract class IProxy<TInterface, TContainer> : IProxyInternal
        where TInterface : class
        where TContainer : IProxy<TInterface, TContainer>, new()
    {
        [NonSerialized] private TInterface pocoBackend;

        public TInterface value
        {
            get => isPocoBacked ? pocoBackend : unityBackend as TInterface;
            set
            {
                isPocoBacked = !(value is Object);
                unityBackend = value as Object;
                pocoBackend = isPocoBacked ? value : null;
            }
        }
    }

    /// <summary>
    /// Every member except GetEnumerator is an explicit interface implementation, so adding,
    /// removing or indexing needs an IList&lt;TInterface&gt; or ICollection&lt;TInterface&gt;
    /// reference.
    /// </summary>
    [Serializable]
    public class IProxyInnerList<TInterface, TContainer> : IList<TInterface>
        where TInterface : class
        where TContainer : IProxy<TInterface, TContainer>, new()

    {
        /// <summary>
        /// Created empty here; Unity's serializer replaces it with the stored list.
        /// </summary>
        [SerializeField] protected List<TContainer> iProxyInnerContainer = new List<TContainer>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TInterface> GetEnumerator()
        {
            return new INonAllocEnumerator<TInterface, TContainer>(iProxyInnerContainer);
        }


        void ICollection<TInterface>.Add(TInterface item)
        {
            // Each add makes a fresh container, so the same item added twice takes two slots.
            iProxyInnerContainer.Add(new TContainer {value = item});
        }

        void ICollection<TInterface>.Clear()
        {
            iProxyInnerContainer.Clear();
        }

        bool ICollection<TInterface>.Contains(TInterface item)
        {
            return ((IList<TInterface>) this).IndexOf(item) != -1;
        }

        void ICollection<TInterface>.CopyTo(TInterface[] array, int arrayIndex)
        {
            // via ICollection .net impl
            if (array == null) throw new ArgumentNullException(nameof(array), "array is null");
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than 0");
            // Example: three items, an array of length 5 and arrayIndex 3 leave two slots, so this
            // throws before anything is copied.
            if (iProxyInnerContainer.Count > array.Length - arrayIndex)
                throw new ArgumentException(
                    "The number of elements in the source ICollection<T> is greater than the available space from arrayIndex to the end of the destination array");
            for (int i = 0; i < iProxyInnerContainer.Count; i++) array[arrayIndex + i] = iProxyInnerContainer[i].value;
        }

        bool ICollection<TInterface>.Remove(TInterface item)
        {
            int i = ((IList<TInterface>) this).IndexOf(item);
            if (i < 0) return false;
            // Only the first occurrence is removed, at the index IndexOf found.
            iProxyInnerContainer.RemoveAt(i);
            return true;
        }

        int ICollection<TInterface>.Count => iProxyInnerContainer.Count;

        bool ICollection<TInterface>.IsReadOnly => false;

        int IList<TInterface>.IndexOf(TInterface item)
        {
            for (int i = 0; i < iProxyInnerContainer.Count; i++)
            {
                // TInterface is constrained to class, so == compares references and an Equals
                // override on the item is not used; the first matching index is returned.
                if (iProxyInnerContainer[i].value == item)
                    return i;
            }

            return -1;
        }

        void IList<TInterface>.Insert(int index, TInterface item)
        {
            iProxyInnerContainer.Insert(index, new TContainer {value = item});
        }

        void IList<TInterface>.RemoveAt(int index)
        {
            iProxyInnerContainer.RemoveAt(index);
        }

        TInterface IList<TInterface>.this[int index]
        {
            get => iProxyInnerContainer[index].value;
            // Setting replaces the item inside the existing container rather than making a new
            // one.
            set => iProxyInnerContainer[index].value = value;
        }

        public IProxyInnerList()
        {
        }
    }

    /// <summary>
    /// Reads list[index].value on each step and copies nothing; returning it as
    /// IEnumerator&lt;TInterface&gt; boxes the struct.
    /// </summary>
    public struct INonAllocEnumerator<TInner, TOuter> : IEnumerator<TInner>
        where TInner : class
        where TOuter : IProxy<TInner, TOuter>, new()
    {
        private readonly IList<TOuter> list;
        private int index;
        private TInner current;

        internal INonAllocEnumerator(IList<TOuter> list)
        {
            this.list = list;
            index = 0;
            current = null;
        }

        public void Dispose()
        {
        }


        public bool MoveNext()
        {
            // The uint cast also sends a negative index to the end case. With two items, the calls
            // move index 0 to 1, 1 to 2, and the third parks it at Count + 1, which is 3, and
            // returns false.
            if ((uint) index >= (uint) list.Count)
                return MoveNextRare();
            current = list[index].value;
            ++index;
            return true;
        }

        private bool MoveNextRare()
        {
            index = list.Count + 1;
            current = default;
            return false;
        }

        public TInner Current => current;

        object IEnumerator.Current
        {
            get
            {
                // Count + 1 marks a finished enumeration, so only the non-generic Current throws
                // there; the generic Current returns null instead.
                if (index == list.Count + 1)
                    throw new InvalidOperationException();
                return Current;
            }
        }

        void IEnumerator.Reset()
        {
            index = 0;
            current = null;
        }
    }
}
