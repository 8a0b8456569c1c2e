/*
 * Types that the tests scan and map; every scan is limited to this assembly.
 */
using System;
using FuseBox.Internal;
using UnityEngine;

namespace FuseBox.Tests
{
    /// <summary>
    /// PluginBase is the abstract root of the class fixtures. Its private secret field is found
    /// through GetMemberRecurse from PluginLeaf.
    /// </summary>
    public abstract class PluginBase
    {
        private int secret;
    }

    public class PluginA : PluginBase
    {
    }

    /// <summary>
    /// PluginMid is an abstract middle layer: class scans skip it but still report PluginLeaf
    /// beneath it.
    /// </summary>
    public abstract class PluginMid : PluginBase
    {
    }

    public class PluginLeaf : PluginMid
    {
    }

    public interface IPlugin
    {
    }

    public class ImplA : IPlugin
    {
    }

    /// <summary>
    /// Interface scans keep this abstract implementer, although class scans would skip an abstract
    /// type.
    /// </summary>
    public abstract class AbstractImpl : IPlugin
    {
    }

    /// <summary>
    /// An interface extending IPlugin is itself reported as having that contract.
    /// </summary>
    public interface IDerivedPlugin : IPlugin
    {
    }

    /// <summary>
    /// With two type arguments, generic scans fill two tuple slots and leave the third null.
    /// </summary>
    public class Handler<TIn, TOut>
    {
    }

    public class IntHandler : Handler<int, string>
    {
    }

    /// <summary>
    /// SubIntHandler reaches Handler&lt;int, string&gt; only through IntHandler, which tests the
    /// walk up the base chain.
    /// </summary>
    public class SubIntHandler : IntHandler
    {
    }

    public interface IHandler<T>
    {
    }

    public class StringHandler : IHandler<string>
    {
    }

    public interface IStringHandler : IHandler<string>
    {
    }

    /// <summary>
    /// Inherited = true is why ByAttribute also reports TaggedChild. The Field target lets marked
    /// carry the attribute for the map tests.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, Inherited = true)]
    public class TagAttribute : Attribute
    {
        public readonly string name;
        public TagAttribute(string name) => this.name = name;
    }

    [Tag("tagged")]
    public class Tagged
    {
        [Tag("field")] public int marked;
        public int plain;
    }

    public class TaggedChild : Tagged
    {
    }

    /// <summary>
    /// AllowMultiple lets TwiceTagged carry the attribute twice, and it is still reported once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MultiTagAttribute : Attribute
    {
    }

    [MultiTag, MultiTag]
    public class TwiceTagged
    {
    }

    /// <summary>
    /// Serialized holds one field for each case the Unity map decides: public, SerializeField,
    /// private, static, readonly, const and NonSerialized.
    /// </summary>
    public class Serialized
    {
        public int visible;
        [SerializeField] private int kept;
        private int hidden;
        public static int shared;
        public readonly int fixedValue;
        public const int constant = 1;
        [NonSerialized] public int skipped;
    }

    public interface IItem
    {
    }

    /// <summary>
    /// UnityItem derives from UnityEngine.Object so the list tests hold a Unity object beside
    /// PlainItem.
    /// </summary>
    public class UnityItem : UnityEngine.Object, IItem
    {
    }

    public class PlainItem : IItem
    {
    }

    public class ItemProxy : IProxy<IItem, ItemProxy>
    {
    }
}
