/*
 * A plain stand-in for the Unity engine, which is a host and is not rebuilt: only the members that
 * FuseBox calls, so the library, its example and its tests build and run outside Unity.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public class Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Application
    {
        /// <summary>
        /// The project's Assets folder as an absolute path with forward slashes; by default the
        /// Assets folder under the current directory.
        /// </summary>
        public static string dataPath { get; set; } =
            Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace("\\", "/");
    }
}
