/*
 * Covers import helpers. DocumentLoader.MakeUniqueFileName picks names that stored records do not
 * already use. ZipHelper extracts archives, and BinaryFileHelper reads and writes byte ranges
 * inside a file. Only the naming test opens a database; the others work in unique folders or files
 * under TestDatabase.Root.
 */
using System;
using System.IO;
using System.IO.Compression;
using Simulator.DataClasses;
using Simulator.Repos;
using Simulator.ServiceClasses;
using Xunit;

namespace Simulator.Tests
{
    public class ImportTests
    {
        [Fact]
        public void FileWithATakenNameGetsAUniqueName()
        {
            using (TestDatabase.Open())
            {
                // A name no record uses is returned unchanged.
                Assert.Equal("exam.vcex", DocumentLoader.MakeUniqueFileName("exam.vcex"));
                ProjectRepository.InsertAsync(new ServiceRecord { RecordId = Guid.NewGuid(), Name = "exam.vcex" }).Wait();
                // A taken name gets "(1)" inserted before the extension: "exam.vcex" becomes
                // "exam.(1).vcex".
                Assert.Equal("exam.(1).vcex", DocumentLoader.MakeUniqueFileName("exam.vcex"));
                ProjectRepository.InsertAsync(new ServiceRecord { RecordId = Guid.NewGuid(), Name = "exam.(1).vcex" }).Wait();
                // With "(1)" also taken, the counter moves on to "(2)".
                Assert.Equal("exam.(2).vcex", DocumentLoader.MakeUniqueFileName("exam.vcex"));
            }
        }

        [Fact]
        public void ArchiveEntriesAreExtracted()
        {
            string folder = Path.Combine(TestDatabase.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string archive = Path.Combine(folder, "exam.zip");
            // The archive is written with System.IO.Compression and read back by ZipHelper, whose
            // library is SharpZipLib.
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("first.dat").Open())) writer.Write("first");
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("inner/second.dat").Open())) writer.Write("second");
            }
            string target = Path.Combine(folder, "out");

            // Entry names come back in archive order with the forward slash they were stored with,
            // and the nested folder is created on disk.
            Assert.Equal(new[] { "first.dat", "inner/second.dat" }, ZipHelper.ExtractArchive(archive, target));
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "first.dat")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "inner", "second.dat")));
            // A missing archive must raise an exception rather than return an empty list.
            Assert.ThrowsAny<Exception>(() => ZipHelper.ExtractArchive(Path.Combine(folder, "missing.zip"), target));
        }

        [Fact]
        public void ByteRangesThatCannotBeReadOrWrittenAreReported()
        {
            string file = Path.Combine(TestDatabase.Root, Guid.NewGuid().ToString("N") + ".tmp");
            Directory.CreateDirectory(TestDatabase.Root);
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            // The file holds 1,2,3,4; writing 9 at offset 2 makes it 1,2,9,4.
            BinaryFileHelper.WriteBytesAt(file, 2, new byte[] { 9 });
            // Two bytes from offset 1 read as 2 and 9.
            Assert.Equal(new byte[] { 2, 9 }, BinaryFileHelper.ReadBytesAt(file, 1, 2));
            // Four bytes from offset 2 would run past the end, since only two remain, so the read
            // yields null.
            Assert.Null(BinaryFileHelper.ReadBytesAt(file, 2, 4));
            // An exclusive handle (FileShare.None) makes the write raise an IOException.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.ThrowsAny<IOException>(() => BinaryFileHelper.WriteBytesAt(file, 0, new byte[] { 0x50 }));
        }
    }
}
