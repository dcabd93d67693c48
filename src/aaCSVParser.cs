/*
 * Reads delimited text lines and turns them into a table of trimmed cells, then parses cells as
 * signed numbers or time spans. Lines come from a file path, a URL or a stream, with blank lines
 * dropped. RemoveHeaderRow can then drop a header, DetermineListSeparator picks the field
 * separator, and ConvertToArray splits lines into exactly the given number of columns.
 * ExamineColumnForSeparators collects punctuation from a column into two tables, which
 * DetermineDecimalSeparator and DetermineTimeSeparator then compare to choose the separators
 * passed to ParseValue and ParseTime. Read and parse failures surface as ApplicationException with
 * localized messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Globalization;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// This class is used to read marks from a delimited file.
    /// </summary>
    public class aaCSVParser
    {
        /// <summary>
        /// Shared by every method to build localized exception messages from resource keys.
        /// </summary>
        private static aaLocalizer s_localizer = aaLocalizer.GetLocalizer("ElleLix.HistClient.Util.Localization");

        const char s_doubleQuote = '"';
        // I need this, because String.IndexOf(char) does not exist in first generation .NET Compact Framework.
        const string s_doubleQuoteAsString = "\"";
        /// <summary>
        /// A doubled quote is the escape for a literal quote inside a quoted field;
        /// IgnoreDoubleQuoted strips it and WrapInDoubleQuotes produces it.
        /// </summary>
        const string s_doubleQuotePair = "\"\"";
        /// <summary>
        /// Candidates are tried in this order, so when several fit every line, tab wins over
        /// semicolon, then comma, then period.
        /// </summary>
        const string s_candidateListSeparators = "\t;,.";
        /// <summary>
        /// These mark a value's sign, the same markers IsNegative strips, so
        /// ExamineColumnForSeparators never counts them as separators.
        /// </summary>
        const string s_signSymbols = "-+()";
        /// <summary>
        /// Counts how often character occurs in source, e.g. Census("1;2;3", ';') is 2; an empty
        /// source gives 0.
        /// </summary>
        public static int Census(string/*!*/source, char character)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            int count = 0;
            foreach (char c in source)
            {
                if (c == character)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Splits each line into a row of exactly columns cells. Separators inside quotes count as
        /// text, quote marks are dropped, and extra fields are discarded. Lines with fewer fields
        /// leave their trailing cells null. Example with ',' and 3 columns: a,"b,c",d gives a | b,c
        /// | d.
        /// </summary>
        public static string[,]/*!*/ ConvertToArray(IList/*<string!>!*/list, int columns, char listSeparator)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            string[,] lines = new string[list.Count, columns];
            for (int i = 0; i < list.Count; i++)
            {
                string line = (string)list[i];
                bool quoting = false;
                int j = 0;
                StringBuilder sb = new StringBuilder();
                for (int m = 0; m < line.Length; m++)
                {
                    // A separator only ends a cell while outside a quoted section.
                    if (!quoting && listSeparator == line[m])
                    {
                        lines[i, j] = sb.ToString().Trim();
                        sb.Length = 0;
                        // Example with 2 columns: for a,b,c the loop stops after b, so c is never
                        // stored.
                        if (++j >= columns)
                        {
                            // Ignore the rest of the line
                            break;
                        }
                    }
                    else if (s_doubleQuote != line[m])
                    {
                        sb.Append(line[m]);
                    }
                    else if (quoting && m + 1 < line.Length && s_doubleQuote == line[m + 1])
                    {
                        // Interpret a double-double-quote as single-double-quote.
                        m++;
                        sb.Append(s_doubleQuote);
                    }
                    else
                    {
                        // A lone quote toggles quoting and is not copied. An empty pair "" outside
                        // quotes toggles twice and adds nothing.
                        quoting = !quoting;
                    }
                }
                // Stores the text after the last separator. This is skipped only when the loop
                // broke because all columns were already filled.
                if (j < columns)
                {
                    // This is done to cope with the last empty column that is omitted above.
                    lines[i, j] = sb.ToString().Trim();
                }
            }
            return lines;
        }

        /// <summary>
        /// Each cell's rightmost separator goes into latest, and any earlier one goes into earlier
        /// (see ExamineColumnForSeparators). A character seen only in last position is a decimal
        /// candidate. Example: cells 1:30.5 and 2:10.25 give latest {'.'} and earlier {':'}, so '.'
        /// is returned.
        /// </summary>
        public static char DetermineDecimalSeparator(Hashtable/*<char,bool!>!*/earlier, Hashtable/*<char,bool!>!*/latest, char defaultDecimalSeparator)
        {
            if (earlier == null)
            {
                throw new ArgumentNullException("earlier");
            }
            if (latest == null)
            {
                throw new ArgumentNullException("latest");
            }
            ArrayList differences = new ArrayList();
            foreach (char c in latest.Keys)
            {
                if (false == earlier.ContainsKey(c))
                {
                    differences.Add(c);
                }
            }
            if (1 != differences.Count)
            {
                // Either zero or multiple distinct candidates present.
                // Unable to decide which one is the decimal separator.
                return defaultDecimalSeparator;
            }
            // Exactly one candidate.
            return (char)differences[0];
        }

        public static char DetermineListSeparator(IList/*<string!>!*/lines, int columns)
        {
            if (lines == null)
            {
                throw new ArgumentNullException("lines");
            }
            // true means the candidate has been rejected; once rejected it is not counted again.
            bool[] separators = new bool[s_candidateListSeparators.Length];
            Array.Clear(separators, 0, separators.Length);
            foreach (string line in lines)
            {
                // Ignore the separators within double-quoted strings.
                string noDoubleQuoted = IgnoreDoubleQuoted(line);
                for (int i = 0; i < s_candidateListSeparators.Length; i++)
                {
                    if (false == separators[i])
                    {
                        separators[i] = (columns - 1) != Census(noDoubleQuoted, s_candidateListSeparators[i]);
                    }
                }
            }
            for (int i = 0; i < s_candidateListSeparators.Length; i++)
            {
                if (false == separators[i])
                {
                    return s_candidateListSeparators[i];
                }
            }
            throw new ApplicationException(s_localizer.Format("aaCSVParser_CanNotIdentifyListSeparator", columns));
        }

        /// <summary>
        /// Adds latest's non-decimal keys into the caller's earlier table, so earlier is changed on
        /// return.
        /// </summary>
        public static char DetermineTimeSeparator(Hashtable/*<char,bool!>!*/earlier, Hashtable/*<char,bool!>!*/latest, char decimalSeparator, char defaultTimeSeparator)
        {
            if (earlier == null)
            {
                throw new ArgumentNullException("earlier");
            }
            if (latest == null)
            {
                throw new ArgumentNullException("latest");
            }
            // A column like 1:30 gives no earlier characters and a latest set holding only the
            // decimal separator. In that case ':' is used as the time separator, or ';' when the
            // decimal separator is ':'.
            if ((0 == earlier.Count) && (1 == latest.Count) && latest.ContainsKey(decimalSeparator))
            {
                // Old case?
                if (':' == decimalSeparator)
                {
                    // Russian regional setting?
                    return ';';
                }
                return ':';
            }
            // If the decimal separator also appears before another separator, time and decimal
            // share one character.
            if (earlier.ContainsKey(decimalSeparator))
            {
                return decimalSeparator;
            }
            foreach (char c in latest.Keys)
            {
                if (c != decimalSeparator)
                {
                    earlier[c] = c;
                }
            }
            // Example: earlier {':'}, latest {'.'}, decimal '.' leaves earlier at one key, so ':'
            // is returned. Zero or several keys fall back to the default.
            if (1 == earlier.Count)
            {
                foreach (char c in earlier.Keys)
                {
                    return c;
                }
            }
            return defaultTimeSeparator;
        }

        /// <summary>
        /// Scans each cell in the column from right to left. The rightmost character that is not
        /// whitespace, a letter, a digit or a sign marker goes into latest, and all others go into
        /// earlier. Example: -1:30.5 adds '.' to latest and ':' to earlier. Every cell in the
        /// column must be non-null.
        /// </summary>
        public static void ExamineColumnForSeparators(string[,]/*!*/a, int column, Hashtable/*<char,bool!>!*/earlier, Hashtable/*<char,bool!>!*/latest)
        {
            if (earlier == null)
            {
                throw new ArgumentNullException("earlier");
            }
            if (latest == null)
            {
                throw new ArgumentNullException("latest");
            }
            if (a == null)
            {
                throw new ArgumentNullException("a");
            }
            for (int i = 0; i < a.GetLength(0); i++)
            {
                string time = a[i, column];
                bool found = false;
                for (int j = time.Length - 1; j >= 0; j--)
                {
                    char c = time[j];
                    if (false == char.IsWhiteSpace(c) &&
                        false == char.IsLetterOrDigit(c) &&
                        -1 == s_signSymbols.IndexOf(c))
                    {
                        // Note that Char.IndexOf(Char) does not exist in first generation .NET Compact Framework.
                        if (found)
                        {
                            earlier[c] = c;
                        }
                        else
                        {
                            found = true;
                            latest[c] = c;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First deletes every "" pair, then drops each quoted section with its quotes and keeps
        /// the text between them. Example: a,"b,c",d gives a,,d, and "x""y" becomes "xy" and then
        /// vanishes. A quote with no closing partner throws, reporting the index just after it.
        /// </summary>
        public static string/*!*/IgnoreDoubleQuoted(string/*!*/originalvalue)
        {
            if (originalvalue == null)
            {
                throw new ArgumentNullException("originalvalue");
            }
            string value = originalvalue.Replace(s_doubleQuotePair, "");
            StringBuilder sb = new StringBuilder();
            // The loop ends only through the break when no quote remains, or through the throw.
            for (int idx = 0; -1 != idx; )
            {
                int start = value.IndexOf(s_doubleQuote, idx);
                if (-1 == start)
                {
                    sb.Append(value.Substring(idx));
                    break;
                }
                sb.Append(value.Substring(idx, start - idx));
                idx = start + 1;
                int end = value.IndexOf(s_doubleQuote, idx);
                if (-1 == end)
                {
                    throw new ApplicationException(s_localizer.Format("aaCSVParser_MissingClosingQuote", idx, originalvalue));
                }
                // This is gone.
                idx = end + 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Strips at most one sign marker through the ref parameter and reports whether it meant
        /// negative. It checks, in order, a leading '-', a leading '+', a trailing '-', a trailing
        /// '+', then a surrounding pair of parentheses. Example: (12.5) becomes 12.5 and returns
        /// true, but -(5) becomes (5) with only the minus removed.
        /// </summary>
        public static bool IsNegative(ref string/*!*/ source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (source.StartsWith("-", StringComparison.InvariantCultureIgnoreCase))
            {
                source = source.Substring(1).TrimStart();
                return true;
            }
            if (source.StartsWith("+", StringComparison.InvariantCultureIgnoreCase))
            {
                source = source.Substring(1).TrimStart();
                return false;
            }
            if (source.EndsWith("-", StringComparison.InvariantCultureIgnoreCase))
            {
                source = source.Substring(0, source.Length - 1).TrimEnd();
                return true;
            }
            if (source.EndsWith("+", StringComparison.InvariantCultureIgnoreCase))
            {
                source = source.Substring(0, source.Length - 1).TrimEnd();
                return false;
            }
            if (source.StartsWith("(", StringComparison.InvariantCultureIgnoreCase) &&
                source.EndsWith(")", StringComparison.InvariantCultureIgnoreCase))
            {
                source = source.Substring(1, source.Length - 2).Trim();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips the sign, possibly rewrites the text, then parses it unsigned and negates if
        /// needed. Any exception, including a null source, becomes an ApplicationException naming
        /// the original text.
        /// </summary>
        public static TimeSpan ParseTime(string/*!*/ source, char decimalSeparator, char timeSeparator)
        {
            try
            {
                string s = source;
                bool isNegative = IsNegative(ref s);
                // Applies only when the time separator differs from the decimal one and occurs
                // exactly once after the sign is stripped.
                if (decimalSeparator != timeSeparator && 1 == Census(s, timeSeparator))
                {
                    int i;
                    long minutes = aaTimeOffsetFormat.ExtractField(ref s, " ", false, out i);
                    // A "0" field and the separator are put in front, so the text passed on
                    // carries two time separators. The extracted number and a space are restored
                    // ahead of it when i is positive.
                    s = 0.ToString() + timeSeparator.ToString() + s;
                    if (i > 0)
                    {
                        s = minutes.ToString() + ' ' + s;
                    }
                }
                TimeSpan timespan = aaTimeOffsetFormat.ParseTimeOffsetUnsigned(s, decimalSeparator.ToString(), timeSeparator.ToString());
                return (isNegative ? timespan.Negate() : timespan);
            }
            catch { }
            throw new ApplicationException(s_localizer.Format("aaCSVParser_ErrorParsingTime", source));
        }

        /// <summary>
        /// Example with decimal ',': (1 234,5) is negative, becomes 1234.5 once the space is
        /// dropped, and returns -1234.5. Letters are kept, so exponent forms like 1e3 still parse.
        /// </summary>
        public static double ParseValue(string/*!*/ source, char decimalSeparator)
        {
            try
            {
                string s = source;
                bool isNegative = IsNegative(ref s);
                StringBuilder sb = new StringBuilder();
                foreach (char c in s)
                {
                    if (decimalSeparator == c)
                    {
                        // Maps the file's decimal separator to the invariant one, so the parse
                        // does not depend on the current culture.
                        sb.Append(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
                    }
                    else if (char.IsLetterOrDigit(c) || '-' == c || '+' == c)
                    {
                        sb.Append(c);
                    }
                }
                double result = double.Parse(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                return (isNegative ? -result : result);
            }
            catch { }
            throw new ApplicationException(s_localizer.Format("aaCSVParser_ErrorParsingValue", source));
        }

        /// <summary>
        /// Any failure, such as a missing file, denied access or a read error, is replaced by an
        /// ApplicationException naming the file.
        /// </summary>
        public static IList/*<string!>!*/ ReadFile(string/*!*/fileName)
        {
            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    return ReadStream(reader);
                }
            }
            catch { }
            throw new ApplicationException(s_localizer.Format("aaCSVParser_ErrorReadingFile",fileName));
        }

        // Gets the string array from a file path or an URI.
        public static IList/*<string!>!*/ ReadSource(string/*!*/ source)
        {
            // The ReadFile call sits outside the try below, so a failure on an existing file is
            // reported as a file error, not a URL error.
            if (File.Exists(source))
            {
                // It is a file name.
                return ReadFile(source);
            }
            // It is an URI, hopefully.
            try
            {
                // Any scheme that WebRequest.Create accepts is fetched. Any failure becomes an
                // ApplicationException naming the source.
                using (WebResponse response = WebRequest.Create(source).GetResponse())
                {
                    return ReadStream(new StreamReader(response.GetResponseStream()));
                }
            }
            catch { }
            throw new ApplicationException(s_localizer.Format("aaCSVParser_ErrorReadingURL",source));
        }

        public static IList/*<string!>!*/ ReadStream(StreamReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Blank or whitespace-only lines are skipped. A read error is logged and thrown on, and
            // the reader is closed either way.
            ArrayList lines = new ArrayList();
            try
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // Kept lines are stored untrimmed; ConvertToArray trims each cell later.
                    if (line.Trim().Length > 0)
                    {
                        lines.Add(line);
                    }
                }
            }
            catch(Exception e)
            {
                ElleLix.Diagnostics.Logger.LogTrace("ReadStream::Error occured while Reading: "+e.ToString());
                throw;
            }
            finally
            {
                reader.Close();
            }
            return lines;
        }

        /// <summary>
        /// Splits the first line on the separator without quote handling. It removes that line if
        /// any cell is empty or starts with a letter. Example: Time;Value and 1;;2 are removed, but
        /// 0:30;5 is kept. An empty list is left unchanged.
        /// </summary>
        public static void RemoveHeaderRow(IList list, char listSeparator)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (list.Count > 0)
            {
                string s = (string)list[0];
                string[] cells = s.Split(listSeparator);
                foreach (string cell in cells)
                {
                    if (0 == cell.Length || char.IsLetter(cell[0]))
                    {
                        list.RemoveAt(0);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Produces the form ConvertToArray reads back as one cell: a"b becomes "a""b".
        /// </summary>
        public static string/*!*/ WrapInDoubleQuotes(string/*!*/ source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return s_doubleQuoteAsString +
                source.Replace(s_doubleQuoteAsString, s_doubleQuotePair) +
                s_doubleQuoteAsString;
        }

    }
}
