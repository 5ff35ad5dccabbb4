/*
 * Checks that unZipFile extracts a zip into an existing folder, overwriting a file already there
 * and placing a slash-separated entry in nested folders.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        [Fact]
        public void UpdatePackageIsUnpackedOverTheProgramFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string program = Path.Combine(dir, "program");
            Directory.CreateDirectory(program);
            // The "old" text lets the first assertion show that the file was overwritten.
            File.WriteAllText(Path.Combine(program, "RenviRo.exe.config"), "old");
            string zip = Path.Combine(dir, "update.zip");
            // Disposing the stream finishes the archive before extraction reads it.
            using (ZipOutputStream s = new ZipOutputStream(File.Create(zip)))
            {
                // Each pair is an entry name and the text it holds.
                foreach (var entry in new[] { new[] { "RenviRo.exe.config", "new" }, new[] { "Data/Image/a.txt", "image" } })
                {
                    s.PutNextEntry(new ZipEntry(entry[0]));
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(entry[1]);
                    s.Write(data, 0, data.Length);
                }
            }

            new Update.ZipHelper().unZipFile(zip, program);

            Assert.Equal("new", File.ReadAllText(Path.Combine(program, "RenviRo.exe.config")));
            Assert.Equal("image", File.ReadAllText(Path.Combine(program, "Data", "Image", "a.txt")));
        }
    }
}
