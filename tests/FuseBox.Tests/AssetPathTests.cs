/*
 * Checks how AssetPath parses and prints paths, edits one part at a time, switches between file
 * and directory forms, and resolves against Application.dataPath. xUnit builds a new instance for
 * each test, so the constructor gives every test its own GUID-named folder with Assets/Tex already
 * made, and it points the static dataPath at that folder's Assets. Dispose then deletes the whole
 * folder.
 */
using System;
using System.IO;
using FuseBox.Editors;
using UnityEngine;
using Xunit;

namespace FuseBox.Tests
{
    public class AssetPathTests : IDisposable
    {
        // The folder name holds "Assets", so only dataPath's last Assets may be stripped.
        private readonly string project =
            Path.Combine(Path.GetTempPath(), "FuseBoxAssetsTests" + Guid.NewGuid().ToString("N")).Replace("\\", "/");

        public AssetPathTests()
        {
            Directory.CreateDirectory(project + "/Assets/Tex");
            Application.dataPath = project + "/Assets";
        }

        public void Dispose() => Directory.Delete(project, true);

        [Fact]
        public void ParsesAndPrintsPaths()
        {
            // Backslashes are normalized to forward slashes. The extension is stored without its
            // dot, and dir keeps no trailing slash.
            AssetPath path = new AssetPath("Assets\\Tex\\grass.png");
            Assert.Equal(("Assets/Tex", "grass", "png"), (path.dir, path.name, path.ext));
            // The implicit string conversion gives the same text as ToString.
            string text = path;
            Assert.Equal("Assets/Tex/grass.png", text);
            // An absolute path under the project is cut back to its part from Assets onward.
            // Because the folder name itself contains "Assets", this cut must happen at dataPath's
            // last Assets.
            AssetPath parsed = project + "/Assets/Tex/grass.png";
            Assert.Equal("Assets/Tex/grass.png", parsed.ToString());
            // A path with no file part prints as its directory followed by a trailing slash.
            Assert.Equal("Assets/", new AssetPath("").ToString());
            Assert.Equal("Assets/Tex/", new AssetPath("Assets/Tex/").ToString());
        }

        [Fact]
        public void WithMethodsNormalizeTheirPart()
        {
            AssetPath path = "Assets/Tex/grass.png";
            // WithDir trims the surrounding slashes, so "/Models/" becomes Models.
            Assert.Equal("Models/grass.png", path.WithDir("/Models/").ToString());
            Assert.Equal("Assets/Tex/stone.png", path.WithName("stone").ToString());
            // The leading dot passed to WithExt is dropped, giving grass.jpg rather than
            // grass..jpg.
            Assert.Equal("Assets/Tex/grass.jpg", path.WithExt(".jpg").ToString());
            Assert.Equal("Assets/Tex/grass", path.WithoutExt().ToString());
            // Each With method returns a new value and leaves the original path unchanged.
            Assert.Equal("Assets/Tex/grass.png", path.ToString());
        }

        [Fact]
        public void AsFileAndAsDirNeedTheOtherKind()
        {
            // The trailing slash is what makes this path a directory.
            AssetPath dir = "Assets/Tex/";
            Assert.True(dir.isDir);
            AssetPath file = dir.AsFile("grass", "png");
            Assert.True(file.isFile);
            Assert.Equal("Assets/Tex/grass.png", file.ToString());
            Assert.Equal("Assets/Tex/", file.AsDir().ToString());
            // AsFile works only on a directory and AsDir only on a file. Calling either on the
            // wrong kind throws.
            Assert.Throws<InvalidOperationException>(() => file.AsFile("a", "b"));
            Assert.Throws<InvalidOperationException>(() => dir.AsDir());
        }

        [Fact]
        public void ResolvesAgainstTheProjectFolder()
        {
            File.WriteAllText(project + "/Assets/Tex/grass.png", "png");
            AssetPath path = "Assets/Tex/grass.png";
            // ToSystemPath joins the project folder, which is dataPath with its last Assets
            // removed, to the relative path.
            Assert.Equal(project + "/Assets/Tex/grass.png", path.ToSystemPath());
            Assert.True(path.Exists());
            Assert.False(path.WithName("stone").Exists());
            // ToParent changes the variable in place, and its result is not used.
            path.ToParent();
            // TrimEnd lets the assertion accept the result with or without a trailing slash.
            Assert.Equal("Assets/Tex", path.ToString().TrimEnd('/'));
            AssetPath dir = "Assets/Tex/";
            dir.ToParent();
            Assert.Equal("Assets", dir.ToString().Trim('/'));
        }
    }
}
