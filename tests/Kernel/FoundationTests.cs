using System;
using System.IO;
using Valdera.Kernel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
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
            VallaraString.Domain domain = VallaraString.Domain.Make(5, VallaraString.Domain.CmpEnum.CaseInsensitive, VallaraString.Domain.CharConstraintEnum.None, false, false);
            Assert.NotNull(domain.CheckValue("abcdef"));
            Assert.Null(domain.CheckValue("abc"));
            Assert.Equal(0, domain.CompareValues("ABC", "abc"));
            Assert.True(VallaraString.Domain.Make(5).CompareValues("ABC", "abc") < 0);
        }

        [Fact]
        public void SqlQuotedTextIsReadAndAMissingTokenThrows()
        {
            VallaraParsePosition pos = new VallaraParsePosition(0);
            Assert.Equal("it's", VallaraString.ParseSqlQuoted("'it''s' rest", pos));
            Assert.Equal(7, pos.Index);
            Assert.Throws<VallaraException>(() => VallaraString.ParseMandatory("abc", "(", new VallaraParsePosition(0)));
        }

        [Fact]
        public void SortedListKeepsOrderFindsInsertionPointsAndLocks()
        {
            VallaraArrayList list = new VallaraArrayList();
            foreach (int i in new[] { 5, 1, 4, 1, 3 })
                list.AddSorted(i);
            Assert.Equal(new object[] { 1, 1, 3, 4, 5 }, list.ToArray());
            Assert.Equal(3, list.LookupSorted(4));
            Assert.Equal(-3, list.LookupSorted(2));
            Assert.False(list.AddSortedIfNew(3));
            list.SetReadOnly();
            Assert.Throws<VallaraException>(() => list.Add(6));
        }

        [Fact]
        public void LogWritesItsLinesInTheDatedFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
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
            string[] lines = File.ReadAllLines(Path.Combine(dir, today.ToString("yyyy-MM"), today.ToString("yyyy-MM-dd-") + "application.log"));
            Assert.Contains("\tW\tTEST\t", lines[0]);
            Assert.EndsWith("\tfirst line", lines[0]);
            Assert.Contains("\tX\tEXCEPTION\t", lines[1]);
            Assert.Contains("System.InvalidOperationException: broken", lines[1]);
        }
    }
}
