/*
 * Calls FuseBox as a Unity editor script would: plugin scans over this assembly, a Unity field map,
 * an asset path round trip inside a temporary project folder, and an interface-typed list holding a
 * Unity object and a plain item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FuseBox.Editors;
using FuseBox.Internal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FuseBox.Example
{
    public interface ITool
    {
        string Title { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MenuAttribute : Attribute
    {
        public readonly string path;
        public MenuAttribute(string path) => this.path = path;
    }

    /// <summary>
    /// This is the parent that ByParent&lt;Window&gt; filters on. Handler&lt;T&gt; is abstract too,
    /// so PaintWindow is the concrete descendant under the rule that PluginsTests checks.
    /// </summary>
    public abstract class Window
    {
    }

    /// <summary>
    /// This is an open generic parent. ByGenericParent(typeof(Handler&lt;&gt;)) reports PaintWindow
    /// together with Texture as its type argument.
    /// </summary>
    public abstract class Handler<T> : Window
    {
    }

    /// <summary>
    /// PaintWindow is matched by all four scans: it descends from Window, implements ITool, closes
    /// Handler&lt;&gt; and carries Menu.
    /// </summary>
    [Menu("Tools/Paint")]
    public class PaintWindow : Handler<Texture>, ITool
    {
        public string Title => "Paint";
        /// <summary>
        /// These fields give the Unity map one case each: brushSize is public and opacity has
        /// [SerializeField], so both are kept, while the private dirty is dropped.
        /// </summary>
        public int brushSize;
        [SerializeField] private float opacity;
        private bool dirty;
    }

    public class Texture : Object, ITool
    {
        public string Title => "Texture asset";
    }

    public class Note : ITool
    {
        public string Title => "Plain note";
    }

    public class ToolProxy : IProxy<ITool, ToolProxy>
    {
    }

    public static class Program
    {
        public static void Main()
        {
            Assembly assembly = typeof(Program).Assembly;

            foreach (Type type in Plugins.ByParent<Window>(assembly))
                Console.WriteLine("window: " + type.Name);
            Plugins.ByInterface<ITool>(type => Console.WriteLine("tool: " + type.Name), assembly);
            foreach ((Type type, Type arg, _, _) in Plugins.ByGenericParent(typeof(Handler<>), assembly))
                Console.WriteLine("handler: " + type.Name + " of " + arg.Name);
            Plugins.ByAttribute<MenuAttribute>((type, menu) => Console.WriteLine("menu: " + menu.path + " -> " + type.Name),
                assembly);

            Dictionary<string, FieldInfo> map = ReflectionUtils.BuildTypeMap(typeof(PaintWindow), TypeMaps.UNITY);
            Console.WriteLine("serialized fields: " + string.Join(", ", map.Keys));

            string project = Path.Combine(Path.GetTempPath(), "FuseBoxExample" + Guid.NewGuid().ToString("N"));
            string grassFile = Path.Combine(project, "Assets", "Textures", "grass.png");
            Directory.CreateDirectory(Path.GetDirectoryName(grassFile));
            Application.dataPath = Path.Combine(project, "Assets").Replace("\\", "/");
            File.WriteAllText(grassFile, "png");

            // The absolute file path is turned into the project-relative form
            // Assets/Textures/grass.png, which Exists reports as present.
            AssetPath grass = new AssetPath(grassFile);
            Console.WriteLine("asset: " + grass + " exists: " + grass.Exists());
            // WithName returns a new path. No stone file is written, so Exists reports false.
            AssetPath stone = grass.WithName("stone");
            Console.WriteLine("asset: " + stone + " exists: " + stone.Exists());
            Console.WriteLine("system path: " + grass.ToSystemPath());
            // The folder is deleted recursively once the path checks are done, and the list demo
            // below never touches the disk.
            Directory.Delete(project, true);

            // The list accepts a Unity object and a plain item alike, and enumeration returns them
            // in the order they were added.
            IList<ITool> tools = new IProxyInnerList<ITool, ToolProxy>();
            tools.Add(new Texture());
            tools.Add(new Note());
            foreach (ITool tool in tools)
                Console.WriteLine("list item: " + tool.Title);
        }
    }
}
