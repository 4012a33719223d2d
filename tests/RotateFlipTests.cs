/*
 * Tests Form1.RotateFlip on a small fixture photo. Each test first copies photo.jpg into a fresh
 * temp folder, so its in-place rewrites never reach the fixture or another test. It then passes an
 * EXIF orientation code as a string and compares the file's bytes. Codes 6 and 8 must change a
 * file that still decodes. Code 1 must leave the bytes and the folder as they were. Code 5 must
 * differ from code 2, and a missing file must throw.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace rotateImage.Tests
{
    public class RotateFlipTests
    {
        // A copy of photo.jpg (60x40, EXIF Orientation 6) in a folder of its own.
        static string CopyOfPhoto()
        {
            // A new GUID folder for each call keeps the theory's cases from sharing one file.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "photo.jpg");
            // The fixture is read from the test run's base directory, so photo.jpg must be there
            // when the tests run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "photo.jpg"), path);
            return path;
        }

        [Theory]
        [InlineData("6")]
        [InlineData("8")]
        public void TurnCodeRewritesThePhotoInPlace(string code)
        {
            string path = CopyOfPhoto();
            byte[] before = File.ReadAllBytes(path);

            Form1.RotateFlip(path, code);

            Assert.NotEqual(before, File.ReadAllBytes(path));
            // Image.FromFile holds the file open until it is disposed, hence the using.
            using (Image img = Image.FromFile(path))
                Assert.True(img.Width > 0);
            // ChangeExtension maps photo.jpg to photo.tmp.jpg; no file by that name may remain.
            Assert.False(File.Exists(Path.ChangeExtension(path, ".tmp.jpg")));
        }

        // Code 5 turns as well as mirrors, so its result is not the mirror alone (code 2).
        [Fact]
        public void TurnAndMirrorCodeKeepsTheTurn()
        {
            string mirrored = CopyOfPhoto(), path = CopyOfPhoto();
            Form1.RotateFlip(mirrored, "2");

            Form1.RotateFlip(path, "5");

            Assert.NotEqual(File.ReadAllBytes(mirrored), File.ReadAllBytes(path));
        }

        [Fact]
        public void NoChangeCodeLeavesThePhotoAsItWas()
        {
            string path = CopyOfPhoto();
            byte[] before = File.ReadAllBytes(path);

            Form1.RotateFlip(path, "1");

            Assert.Equal(before, File.ReadAllBytes(path));
            // The folder must hold only the photo, so code 1 leaves no extra file behind.
            Assert.Equal(new[] { path }, Directory.GetFiles(Path.GetDirectoryName(path)));
        }

        [Fact]
        public void MissingPhotoThrows()
        {
            // The folder exists, so only the file itself is missing.
            string path = Path.Combine(Path.GetDirectoryName(CopyOfPhoto()), "missing.jpg");

            Assert.Throws<FileNotFoundException>(() => Form1.RotateFlip(path, "6"));
        }
    }
}
