// Reads a CSV file (or address) of time offsets and values with aaCSVParser and prints each row.
// Usage: mono CsvImport.exe <file or URL>
using System;
using System.Collections;
using ElleLix.HistClient.Util;

/// <summary>
/// Every step of the import can raise ApplicationException, which Main reports on standard error.
/// </summary>
class Program
{
    /// <summary>
    /// Exit code 2 means the argument count was wrong, 1 means the parser raised
    /// ApplicationException, and 0 means every row was printed; other exception types are not
    /// caught.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: CsvImport.exe <file or URL>");
            return 2;
        }
        try
        {
            IList lines = aaCSVParser.ReadSource(args[0]);
            // The list separator is found from the raw lines before the header is removed, because
            // RemoveHeaderRow needs it to recognise the header.
            char listSeparator = aaCSVParser.DetermineListSeparator(lines, 2);
            aaCSVParser.RemoveHeaderRow(lines, listSeparator);
            string[,] cells = aaCSVParser.ConvertToArray(lines, 2, listSeparator);

            Hashtable earlier = new Hashtable(), latest = new Hashtable();
            // The value column is examined first because DetermineTimeSeparator needs the decimal
            // separator found here.
            aaCSVParser.ExamineColumnForSeparators(cells, 1, earlier, latest);
            char decimalSeparator = aaCSVParser.DetermineDecimalSeparator(earlier, latest, '.');
            // Fresh tables keep what the value column left behind out of the time column's
            // examination.
            earlier = new Hashtable();
            latest = new Hashtable();
            aaCSVParser.ExamineColumnForSeparators(cells, 0, earlier, latest);
            char timeSeparator = aaCSVParser.DetermineTimeSeparator(earlier, latest, decimalSeparator, ':');

            Console.WriteLine("list '{0}', decimal '{1}', time '{2}'", listSeparator, decimalSeparator, timeSeparator);
            for (int row = 0; row < cells.GetLength(0); row++)
            {
                // A cell that cannot be read raises ApplicationException partway through, so the
                // rows before it have already been printed when Main returns 1.
                TimeSpan offset = aaCSVParser.ParseTime(cells[row, 0], decimalSeparator, timeSeparator);
                double value = aaCSVParser.ParseValue(cells[row, 1], decimalSeparator);
                Console.WriteLine("{0}\t{1}", offset, value);
            }
            return 0;
        }
        catch (ApplicationException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }
}
