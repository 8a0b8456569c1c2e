/*
 * Interfaces for read-only asset lists, untyped or typed with a Get by string, and for enumerable
 * asset selections that have a bool indexer per asset and can be compared with another selection.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FuseBox
{
    public interface IAssetList
    {
        IReadOnlyList<Object> assets { get; }
    }

    /// <summary>
    /// Covariant in T, so an IAssetList&lt;Texture2D&gt; can be used where an
    /// IAssetList&lt;Object&gt; is expected.
    /// </summary>
    public interface IAssetList<out T> where T : class
    {
        IReadOnlyList<T> assets { get; }
        T Get(string name);
    }

    public interface IAssetSelection : IEnumerable<Object>
    {
        bool this[Object asset] { get; set; }

        
        /// <summary>
        /// Detect an intersection with the other selection; IntersectWith()
        /// </summary>
        bool Intersects(IAssetSelection other);

        /// <summary>
        /// Detect if this contains other selection; IsSupersetOf ()
        /// </summary>
        bool Contains(IAssetSelection other);

        // why not have a union method? Because it's a superset operation, as it only really courses
        // a union if there's elements not present. just use Contains then
    }
}
