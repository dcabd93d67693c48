/*
 * xUnit tests that run aaCSVParser through the same steps as the import sample and pin down the
 * texts of its ApplicationExceptions. The first test runs the whole chain on a temp file: read it,
 * find the list separator, drop the header and split the rest into two columns. It then finds the
 * decimal separator from the value column and, with that, the time separator from the time column.
 * The remaining tests call single steps with hand-made input.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class CsvParserTests
    {
        [Fact]
        public void ImportsAFileOfTimeOffsetsAndValues()
        {
            string file = Path.Combine(StandIns.NewTempFolder(), "marks.csv");
            // The file holds a header, an empty line and three rows. The rows cover a day count
            // with a comma fraction, a quoted value, a time in brackets and a value with a space
            // between digit groups; the assertions below expect the empty line to give no row.
            File.WriteAllText(file, "Time;Value\n\n0:05;1,5\n1 02:03:04,5;\"-2,25\"\n(0:10);1 234,5\n");

            IList lines = aaCSVParser.ReadSource(file);
            char listSeparator = aaCSVParser.DetermineListSeparator(lines, 2);
            aaCSVParser.RemoveHeaderRow(lines, listSeparator);
            string[,] cells = aaCSVParser.ConvertToArray(lines, 2, listSeparator);
            Hashtable earlier = new Hashtable(), latest = new Hashtable();
            aaCSVParser.ExamineColumnForSeparators(cells, 1, earlier, latest);
            char decimalSeparator = aaCSVParser.DetermineDecimalSeparator(earlier, latest, '.');
            earlier = new Hashtable();
            latest = new Hashtable();
            aaCSVParser.ExamineColumnForSeparators(cells, 0, earlier, latest);
            char timeSeparator = aaCSVParser.DetermineTimeSeparator(earlier, latest, decimalSeparator, ':');

            Assert.Equal(';', listSeparator);
            Assert.Equal(',', decimalSeparator);
            Assert.Equal(':', timeSeparator);
            Assert.Equal(3, cells.GetLength(0));
            Assert.Equal(TimeSpan.FromSeconds(5), aaCSVParser.ParseTime(cells[0, 0], decimalSeparator, timeSeparator));
            // Day field 1, then 2 h 3 min 4 s, with ",5" after the seconds read as 500 ms.
            Assert.Equal(new TimeSpan(1, 2, 3, 4, 500), aaCSVParser.ParseTime(cells[1, 0], decimalSeparator, timeSeparator));
            Assert.Equal(TimeSpan.FromSeconds(-10), aaCSVParser.ParseTime(cells[2, 0], decimalSeparator, timeSeparator));
            Assert.Equal(1.5, aaCSVParser.ParseValue(cells[0, 1], decimalSeparator));
            Assert.Equal(-2.25, aaCSVParser.ParseValue(cells[1, 1], decimalSeparator));
            Assert.Equal(1234.5, aaCSVParser.ParseValue(cells[2, 1], decimalSeparator));
        }

        [Theory]
        [InlineData("1:30", '.', ':', 90.0)]
        [InlineData("1 02:30", '.', ':', 86400.0 + 150)]
        [InlineData("1 02:03:04,5", ',', ':', 86400.0 + 7384.5)]
        [InlineData("90,25", ',', ':', 90.25)]
        [InlineData("0:05-", '.', ':', -5.0)]
        [InlineData("(0:05)", '.', ':', -5.0)]
        [InlineData("1.02.03.5", '.', '.', 3723.5)]
        public void ParsesTimeOffsets(string source, char decimalSeparator, char timeSeparator, double seconds)
        {
            Assert.Equal(TimeSpan.FromSeconds(seconds), aaCSVParser.ParseTime(source, decimalSeparator, timeSeparator));
        }

        /// <summary>
        /// Four time fields and a day count that is not a number are rejected, and the message
        /// quotes the source text.
        /// </summary>
        [Theory]
        [InlineData("abc")]
        [InlineData("1:2:3:4")]
        [InlineData("x 1:30")]
        public void RejectsWhatIsNoTimeOffsetWithTheLocalizedText(string source)
        {
            ApplicationException e = Assert.Throws<ApplicationException>(() => aaCSVParser.ParseTime(source, '.', ':'));
            Assert.Equal("Cannot read the time offset \"" + source + "\".", e.Message);
        }

        [Fact]
        public void RejectsWhatIsNoValueWithTheLocalizedText()
        {
            // With ',' as the decimal separator, "1,2,3" holds two decimal separators.
            ApplicationException e = Assert.Throws<ApplicationException>(() => aaCSVParser.ParseValue("1,2,3", ','));
            Assert.Equal("Cannot read the value \"1,2,3\".", e.Message);
        }

        [Fact]
        public void AnUnclosedQuoteNamesThePositionAndTheLine()
        {
            // The line opens a quote as its sixth character and never closes it; the message names
            // position 6 and the whole line.
            ApplicationException e = Assert.Throws<ApplicationException>(
                () => aaCSVParser.DetermineListSeparator(new[] { "0:05;\"1,5" }, 2));
            Assert.Equal("Missing closing quote after position 6 in line: 0:05;\"1,5", e.Message);
        }

        [Fact]
        public void LinesThatFitNoSeparatorNameTheColumnCount()
        {
            // Under ';' the first line has three fields and the second two, so no separator splits
            // both lines into the 2 columns asked for.
            ApplicationException e = Assert.Throws<ApplicationException>(
                () => aaCSVParser.DetermineListSeparator(new[] { "0:05;1;2", "0:06;1" }, 2));
            Assert.Equal("Cannot identify the list separator: no separator divides every line into 2 columns.", e.Message);
        }

        [Fact]
        public void QuotedCellsKeepSeparatorsAndDoubledQuotes()
        {
            // The wrapped text contains quotes and a ';', and it must come back unchanged as the
            // first cell after splitting; only the first two fields are checked.
            string wrapped = aaCSVParser.WrapInDoubleQuotes("say \"hi\"; bye");
            string[,] cells = aaCSVParser.ConvertToArray(new[] { wrapped + ";\"1,5\";dropped" }, 2, ';');

            Assert.Equal("say \"hi\"; bye", cells[0, 0]);
            Assert.Equal("1,5", cells[0, 1]);
        }

        [Fact]
        public void AMissingSourceGivesTheLocalizedError()
        {
            // A fresh temp folder guarantees the file is absent, and the message calls the path an
            // address.
            string missing = Path.Combine(StandIns.NewTempFolder(), "none.csv");
            ApplicationException e = Assert.Throws<ApplicationException>(() => aaCSVParser.ReadSource(missing));
            Assert.Equal("Cannot read the address \"" + missing + "\".", e.Message);
        }
    }
}
