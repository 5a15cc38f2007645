/*
 * Checks how two period types parse their text. The archive period reads dashed dates and throws
 * ArgumentOutOfRangeException for an impossible day or for a date that has no day. The declaration
 * period accepts slash and dot separators and rejects month 13.
 */
using System;
using Eai.Services.Archives.Protocol;
using Eai.Services.Declarations.Protocol;
using Xunit;

namespace Backend.Tests.Protocol
{
    public class PeriodTests
    {
        [Fact]
        public void ArchivePeriodReadsItsDatesAndRejectsABadOne()
        {
            PeriodArchive period = new PeriodArchive("2023-07-15", "2023-12-31");
            Assert.Equal(new DateTime(2023, 7, 15), period.Begin);
            Assert.Equal(new DateTime(2023, 12, 31), period.End);
            Assert.Throws<ArgumentOutOfRangeException>(() => new PeriodArchive("2023-02-30", "2023-12-31"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PeriodArchive("2023-01", "2023-12-31"));
        }

        [Fact]
        public void DeclarationPeriodSkipsSeparatorsAndRejectsAMonthOutOfRange()
        {
            // Begin uses slashes and end uses dots, yet both give plain year, month and day
            // values.
            Period period = new Period("2014/03/31", "2014.04.30");
            Assert.Equal(new DateTime(2014, 3, 31), period.Begin);
            Assert.Equal(new DateTime(2014, 4, 30), period.End);
            Assert.Throws<ArgumentOutOfRangeException>(() => new Period("2014-13-01", "2014-04-30"));
        }
    }
}
