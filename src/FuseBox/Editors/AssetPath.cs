/*
 * Holds a project-relative asset path as three serialized parts, directory, file name without
 * extension and extension, each normalized by its property setter so ToString can rebuild a path
 * such as Assets/Textures/grass.png. Strings convert both ways through implicit operators and
 * FromSystemPath, which strips the project root from absolute paths. A value with an empty name
 * counts as a directory.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FuseBox.Editors
{
    [Serializable]
    public struct AssetPath
    {
        // do not refer to these values directly, use accessor funcs instead as they handle management neatly
        [SerializeField] private string _dir;
        [SerializeField] private string _name;
        [SerializeField] private string _ext;

        public string dir
        {
            get => _dir;
            // Trimming leading and trailing slashes lets ToString put exactly one slash between
            // dir and name; null becomes empty.
            set => _dir = value == null ? "" : value.TrimStart('/').TrimEnd('/');
        }

        public string name
        {
            get => _name;
            set => _name = value == null ? "" : value.TrimStart('/').TrimEnd('/');
        }

        public string ext
        {
            get => _ext;
            // Leading dots are trimmed because ToString adds one back: ".png" is stored as "png".
            set => _ext = value == null ? "" : value.TrimStart('.');
        }

        public AssetPath(string path)
        {
            // A struct constructor has to assign every field before it can call an instance method
            // such as FromSystemPath.
            _dir = _name = _ext = "";
            FromSystemPath(path);
        }

        public AssetPath(string dir, string name, string ext)
        {
            // Stores the parts as given, only turning null into empty; none of the setter trimming
            // is applied.
            _dir = dir == null ? "" : dir;
            _name = name == null ? "" : name;
            _ext = ext == null ? "" : ext;
        }

        public AssetPath(AssetPath original)
        {
            _dir = _name = _ext = "";
            // Assigned through the setters, so the copy is normalized again.
            dir = original.dir;
            name = original.name;
            ext = original.ext;
        }

        public override string ToString()
        {
            // A directory path keeps a trailing slash: dir Assets/Tex with empty name and ext
            // gives Assets/Tex/.
            return dir + "/" + name + (ext == "" ? "" : ("." + ext));
        }

        public static implicit operator string(AssetPath path) => path.ToString();
        public static implicit operator AssetPath(string path) => new AssetPath(path);

        public AssetPath WithDir(string dir) => new AssetPath(this) {dir = dir};

        public AssetPath WithName(string name) => new AssetPath(this) {name = name};

        public AssetPath WithExt(string ext) => new AssetPath(this) {ext = ext};

        /// <summary>
        /// Application.dataPath is the project's Assets folder; removing its last Assets leaves the
        /// project root, so /Proj/Assets becomes /Proj/ and the relative path is appended to it.
        /// </summary>
        private static string projectRoot =>
            Application.dataPath.Remove(Application.dataPath.LastIndexOf("Assets", StringComparison.Ordinal));

        public bool Exists() => File.Exists(projectRoot + ToString());

        public AssetPath WithoutExt() => new AssetPath(this).WithExt("");

        public string ToSystemPath() => projectRoot + ToString();

        public void FromSystemPath(string path)
        {
            // An empty input resolves to the Assets folder as a directory: GetDirectoryName gives
            // Assets, and name and extension come out empty.
            if (String.IsNullOrEmpty(path)) path = "Assets/";

            // normalize path name to standard unix
            path = path.Replace("\\", "/");
            // Strips the project root so an absolute path becomes relative:
            // C:/Proj/Assets/Tex/a.png becomes /Assets/Tex/a.png, then loses its leading slash,
            // and the steps below give dir Assets/Tex, name a, ext png.
            path = path.Replace(projectRoot
                .TrimEnd('/'), "");
            if (path.Length > 1) path = path.TrimStart('/');

            // GetDirectoryName returns backslash separators on Windows, hence the replace.
            dir = Path.GetDirectoryName(path)
                .Replace("\\", "/");

            name = Path.GetFileNameWithoutExtension(path);

            ext = Path.GetExtension(path);
        }

        public bool isFile => name != "";

        public bool isDir => name == "";

        public AssetPath AsFile(string name, string ext)
        {
            // Needs a directory path; call AsDir first on a file path.
            if (!isDir)
                throw new InvalidOperationException("Asset path " + this + " is a file path, dir path required for " +
                                                    "asFile () operation");

            return new AssetPath(this)
                .WithName(name)
                .WithExt(ext);
        }

        public AssetPath AsDir()
        {
            if (!isFile)
                throw new InvalidOperationException("Asset path " + this + " is a dir path, file path required for " +
                                                    "asDir () operation");

            return new AssetPath(this)
                .WithName("")
                .WithExt("");
        }

        /// <summary>
        /// Replaces this value in place: the parent of the absolute system path, without the
        /// trailing slash a directory path has, is parsed back through FromSystemPath.
        /// </summary>
        public void ToParent() => FromSystemPath(Directory.GetParent(ToSystemPath().TrimEnd('/'))
            .FullName);
    }
}
