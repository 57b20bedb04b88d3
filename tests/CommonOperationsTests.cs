/*
 * Tests that CommonOperations.CSimpleCrypto round-trips a byte record through an encrypted file,
 * that it returns -1 when the file is missing, and that IsProjectFile recognises project names by
 * extension regardless of case.
 */
using System.IO;
using System.Linq;
using Cyrofen.GoldenGate.Share.PublishVimeo;
using Xunit;

namespace PublishVimeo.Tests
{
    public class CommonOperationsTests
    {
        [Fact]
        public void RememberMeRecordIsReadBackFromItsEncryptedFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                byte[] record = new byte[100];
                record[0] = 1;
                record[1] = 1;
                System.Text.Encoding.UTF8.GetBytes("user@example.com").CopyTo(record, 40);
                System.Text.Encoding.UTF8.GetBytes("secret").CopyTo(record, 70);
                CommonOperations.CSimpleCrypto crypto = new CommonOperations.CSimpleCrypto();

                Assert.Equal(0, crypto.EncryptTextToFile(record, path));
                // Checks that the file bytes differ from the plain record, so the data is
                // transformed rather than copied as is.
                Assert.NotEqual(record, File.ReadAllBytes(path));
                byte[] read;
                Assert.Equal(0, crypto.DecryptTextFromFile(out read, path));
                // Only the first 100 bytes are compared because the decrypted buffer may be longer
                // than the record that was written.
                Assert.Equal(record, read.Take(100));
            }
            finally
            {
                // This runs even when an assertion throws, so the temporary file is always
                // removed.
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadingAMissingRememberMeFileFails()
        {
            byte[] read;
            Assert.Equal(-1, new CommonOperations.CSimpleCrypto().DecryptTextFromFile(out read, Path.Combine(Path.GetTempPath(), "no-such-remember-me")));
        }

        /// <summary>
        /// The uppercase VSX row shows that matching ignores case.
        /// </summary>
        [Theory]
        [InlineData("a.vsp", true)]
        [InlineData("b.VSX", true)]
        [InlineData("c.vst", true)]
        [InlineData("d.mp4", false)]
        public void ProjectFilesAreKnownByTheirExtension(string name, bool isProject)
        {
            Assert.Equal(isProject, CommonOperations.IsProjectFile(name));
        }
    }
}
