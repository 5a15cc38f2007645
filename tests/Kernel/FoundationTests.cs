/*
 * Tests for the Valdera kernel foundation classes. They cover string domains, parsing of durations
 * and SQL-quoted text, the sorted array list, the dated file log and a binary diff made and
 * applied through short-read streams. They also cover zip extraction, tolerant directory moves,
 * data binding and its binding keys, map snapshots, application settings and the serialization of
 * hashtables. Tests that touch the disk work under a new folder named by a Guid, or under a temp
 * file, in the system temp path. Tests that swap the global logger put the previous one back in a
 * finally block.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.DataBinding;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.IO;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Util;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class FoundationTests
    {
        [Fact]
        public void StringDomainRejectsATooLongValueAndComparesAsDeclared()
        {
            // This domain has a maximum length of 5 and case-insensitive comparison. CheckValue
            // gives a non-null result for the six-character "abcdef" and null for the valid "abc".
            VallaraString.Domain domain = VallaraString.Domain.Make(5, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, false);
            Assert.NotNull(domain.CheckValue("abcdef"));
            Assert.Null(domain.CheckValue("abc"));
            Assert.Equal(0, domain.CompareValues("ABC", "abc"));
            // A domain made with only a length compares case-sensitively, ranking "ABC" before
            // "abc".
            Assert.True(VallaraString.Domain.Make(5).CompareValues("ABC", "abc") < 0);
        }

        [Fact]
        public void DurationIsParsedFromOneCompactTokenOrMonthsAndANumberWithoutUnitThrows()
        {
            // "2d" is one compact token meaning 2 × MillisPerDay. "2" has no unit and throws,
            // while "2 months" gives 2 × MillisPerMonth.
            Assert.Equal(2 * VallaraDuration.MillisPerDay, ((VallaraDuration)VallaraDuration.DefaultDomain.ParseValue("2d")).Millis);
            Assert.Throws<PrinoraFatalException>(() => VallaraDuration.DefaultDomain.ParseValue("2"));
            Assert.Equal(2 * VallaraDuration.MillisPerMonth, ((VallaraDuration)VallaraDuration.DefaultDomain.ParseValue("2 months")).Millis);
        }

        [Fact]
        public void SqlQuotedTextIsReadAndAMissingTokenThrows()
        {
            VallaraParsePosition pos = new VallaraParsePosition(0);
            // The doubled quote is read as a single quote. The position moves past the whole
            // quoted token 'it''s', which is 7 characters, so it stops at index 7, just before the
            // space.
            Assert.Equal("it's", VallaraString.ParseSqlQuoted("'it''s' rest", pos));
            Assert.Equal(7, pos.Index);
            // The expected "(" is not found at position 0, so ParseMandatory throws.
            Assert.Throws<VallaraException>(() => VallaraString.ParseMandatory("abc", "(", new VallaraParsePosition(0)));
        }

        [Fact]
        public void SortedListKeepsOrderFindsInsertionPointsAndLocks()
        {
            VallaraArrayList list = new VallaraArrayList();
            // Inserting 5, 1, 4, 1, 3 one at a time keeps the duplicate 1s and gives [1, 1, 3, 4,
            // 5].
            foreach (int i in new[] { 5, 1, 4, 1, 3 })
                list.AddSorted(i);
            Assert.Equal(new object[] { 1, 1, 3, 4, 5 }, list.ToArray());
            Assert.Equal(3, list.LookupSorted(4));
            // 4 is found at index 3. 2 is missing and would go at index 2, so the result is the
            // complement, -(2) - 1 = -3.
            Assert.Equal(-3, list.LookupSorted(2));
            // AddSortedIfNew adds nothing and returns false, because 3 is already in the list.
            Assert.False(list.AddSortedIfNew(3));
            list.SetReadOnly();
            Assert.Throws<VallaraException>(() => list.Add(6));
        }

        [Fact]
        public void LogWritesItsLinesInTheDatedFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The global logger is swapped for this file log and restored in the finally block, so
            // other tests log as before.
            VallaraLogger previous = VallaraLog.Logger;
            VallaraFileLog log = new VallaraFileLog(dir, "application.log");
            VallaraLog.Logger = log;
            try
            {
                VallaraLog.Warning("TEST", "first line");
                VallaraLog.Exception(new InvalidOperationException("broken"));
            }
            finally
            {
                VallaraLog.Logger = previous;
                log.Close();
            }
            DateTime today = DateTime.Today;
            // The log is written to dir/yyyy-MM/yyyy-MM-dd-application.log, using today's date.
            // Fields are separated by tabs: a level letter (W or X), a category, then the message.
            // The exception line carries the exception's type and message.
            string[] lines = File.ReadAllLines(Path.Combine(dir, today.ToString("yyyy-MM"), today.ToString("yyyy-MM-dd-") + "application.log"));
            Assert.Contains("\tW\tTEST\t", lines[0]);
            Assert.EndsWith("\tfirst line", lines[0]);
            Assert.Contains("\tX\tEXCEPTION\t", lines[1]);
            Assert.Contains("System.InvalidOperationException: broken", lines[1]);
        }

        /// <summary>A stream that gives at most 100 bytes a read, as a pipe or network stream does.</summary>
        private sealed class TricklingStream : MemoryStream
        {
            public TricklingStream(byte[] data) : base(data) { }
            /// <summary>
            /// Each read is capped at 100 bytes, so code that expects one read to fill the whole
            /// request gets short reads.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 100)); }
        }

        [Fact]
        public void BinaryDiffMadeAndAppliedThroughTricklingStreamsRebuildsTheNewFile()
        {
            byte[] old = new byte[20000];
            // Seed 7 makes the 20,000 bytes the same on every run.
            new Random(7).NextBytes(old);
            byte[] changed = (byte[])old.Clone();
            // XOR with 0xFF changes each of the 300 bytes from 10000 to 10299, so one contiguous
            // block differs from the old file.
            for (int i = 10000; i < 10300; i++) changed[i] ^= 0xFF;
            string source = Path.GetTempFileName();
            File.WriteAllBytes(source, old);
            VallaraBinDiff binDiff = new VallaraBinDiff();
            // The digest is built from the old bytes, and the stream it is written to is not read
            // again. The later steps use the digest kept in binDiff.
            binDiff.GenerateDigest(new MemoryStream(old), new MemoryStream(), true);
            MemoryStream diff = new MemoryStream();
            binDiff.GenerateDifferences(new TricklingStream(changed), diff);
            MemoryStream rebuilt = new MemoryStream();
            // The differences are applied to the old file on disk, read through a trickling
            // stream. Only an exact rebuild of changed passes.
            VallaraBinDiff.ApplyDifferences(source, new TricklingStream(diff.ToArray()), rebuilt);
            File.Delete(source);
            Assert.Equal(changed, rebuilt.ToArray());
        }

        [Fact]
        public void ZipFileInASubfolderWithoutItsFolderEntryIsExtractedAndAFileNotWrittenFails()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string zip = Path.Combine(dir, "a.zip");
            // The archive holds only the entry "sub/a.txt" and has no "sub/" folder entry, so
            // extraction has to create the folder itself.
            using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream output = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zip)))
            {
                output.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("sub/a.txt"));
                byte[] text = System.Text.Encoding.ASCII.GetBytes("text");
                output.Write(text, 0, text.Length);
            }
            VallaraIO.ExtractZipFile(zip, Path.Combine(dir, "out"));
            Assert.Equal("text", File.ReadAllText(Path.Combine(dir, "out", "sub", "a.txt")));
            File.Delete(Path.Combine(dir, "out", "sub", "a.txt"));
            // A folder now sits where the file would be written, so the second extraction cannot
            // write a.txt and must throw.
            Directory.CreateDirectory(Path.Combine(dir, "out", "sub", "a.txt"));
            Assert.Throws<VallaraException>(() => VallaraIO.ExtractZipFile(zip, Path.Combine(dir, "out")));
        }

        [Fact]
        public void TolerantMoveKeepsTheSourceWhenAFileIsNotCopied()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            File.WriteAllText(Path.Combine(dir, "src", "a.txt"), "text");
            // FileShare.None keeps the file locked while Move runs. The tolerant move reports
            // false, and the source file must still hold its text afterwards.
            using (new FileStream(Path.Combine(dir, "src", "a.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.False(VallaraDirectory.Move(Path.Combine(dir, "src"), Path.Combine(dir, "dst"), true));
            Assert.Equal("text", File.ReadAllText(Path.Combine(dir, "src", "a.txt")));
        }

        private sealed class GuidForm : VallaraDataBindingObject
        {
            public Guid Key { get; set; }
            public override VallaraTransactable SelectObject(System.Collections.IDictionary keys) { return null; }
            public override VallaraTransactable CreateObject() { return null; }
            public override VallaraMainManager MainManager { get { return null; } }
            public override VallaraBaseWorld World { get { return null; } }
            /// <summary>
            /// Every property name maps to the Code property schema of a new OrderWorld. Key is
            /// therefore filled through that property schema, and the other overrides return null.
            /// </summary>
            public override VallaraDataSourceFieldSchema GetPropertyDescriptor(string name)
            {
                return new VallaraDataSourceFieldSchema(null, new OrderWorld().OrderFactory.CodeProperty, null);
            }
        }

        [Fact]
        public void FillingAGuidPropertyWithAnEmptyValueThrows()
        {
            // An empty string for the Guid-typed Key has to raise VallaraException.
            Assert.Throws<VallaraException>(() => new GuidForm().FillBusinessObject(new System.Collections.Hashtable { { "Key", "" } }));
        }

        private sealed class Bindable : VallaraBindable
        {
            public object BindingKey { get; set; }
        }

        [Fact]
        public void ObjectBoundAgainAfterItsUnbindIsFoundByItsNewKey()
        {
            Bindable bindable = new Bindable();
            // Bind, unbind and bind again: the key returned by the second Bind has to find the
            // same object.
            VallaraBindingManager.Bind(null, bindable);
            VallaraBindingManager.Unbind(null, bindable);
            string second = VallaraBindingManager.Bind(null, bindable);
            Assert.Same(bindable, VallaraBindingManager.Find(second));
        }

        // Valdera.Kernel (Collections, Core): a snapshot stays as taken, a failed bulk update
        // does not stop later saves, a table read back from a stream can still be locked.

        [Fact]
        public void MapSnapshotKeepsItsEntriesWhenItsBuilderRemovesOrClears()
        {
            // A string-to-string map domain gives a builder. Snapshot is taken while the builder
            // holds a→1 and b→2.
            VallaraMap.Builder builder = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true).NewBuilder();
            builder.Add("a", "1");
            builder.Add("b", "2");
            VallaraMap snapshot = builder.Snapshot;
            builder.Remove("a");
            Assert.Equal(1, builder.Count);
            builder.Clear();
            Assert.Equal(0, builder.Count);
            // Remove and Clear bring the builder down to 1 and then 0 entries, while the snapshot
            // still holds both entries.
            Assert.Equal(2, snapshot.Count);
            Assert.Equal("1", snapshot.Lookup("a"));
        }

        [Fact]
        public void SettingsChangedAfterAFailedBulkUpdateAreStillSaved()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            VallaraApplicationSettings settings = new VallaraApplicationSettings(dir, "settings.xml");
            // The exception thrown inside BulkUpdate reaches the caller, after "first" has already
            // been set.
            Assert.Throws<InvalidOperationException>(() => settings.BulkUpdate(() =>
            {
                settings.SetStringValue("first", "1");
                throw new InvalidOperationException("broken");
            }));
            settings.SetStringValue("second", "2");
            // A new instance reads the same file, so "second" has to have been written to disk
            // even after the failed bulk update.
            Assert.Equal("2", new VallaraApplicationSettings(dir, "settings.xml").GetStringValue("second", null));
        }

        [Fact]
        public void HashtableReadBackFromAStreamCanBeLocked()
        {
            VallaraHashtable table = new VallaraHashtable();
            table["key"] = "value";
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, table);
                stream.Position = 0;
                VallaraHashtable copy = (VallaraHashtable)formatter.Deserialize(stream);
                // lock throws on a null object, so this line needs the deserialized copy to have a
                // non-null SyncRoot.
                lock (copy.SyncRoot)
                    Assert.Equal("value", copy["key"]);
            }
        }
    }
}
