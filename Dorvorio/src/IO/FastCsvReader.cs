using System;
using System.IO;
using System.Text;

namespace Dorvorio.IO
{
    namespace utils
    {
        /// <summary>
        ///     Reads a CSV file quickly (or forwards) with no regard for a legal CSV file as much as practical.
        ///     Turns the iteration of lines and 'columns' within those into a nested iteration, which is
        ///     more practical than attempting to deserialize them. There are no thorough guarantees on how large
        ///     of a file that this can practically work with, but a 200mb generally works.
        /// </summary>
        public class FastCsvReader : IDisposable
        {
            private readonly StringBuilder builder = new StringBuilder();
            /// <summary>
            /// sequence[i] is the header position of the i-th requested column.
            /// </summary>
            private readonly int[] sequence;
            private readonly StreamReader reader;
            private char delim;
            /// <summary>
            /// Holds the header names at first, then each line's fields. Its length fixes how many
            /// fields are read per line.
            /// </summary>
            private readonly string[] values;
            /// <summary>
            /// Stays -1 until the first successful ParseNextLine, so GetNextValue can refuse to run
            /// before then.
            /// </summary>
            private int lineIndex = -1;

            /// <summary>
            ///     Constructor reads the header record of the CSV and precalculates a mapping sequence
            ///     based on it and the provided column name sequence. If a column in the sequence does
            ///     not exist in the file, this will throw an <see cref="ArgumentException"/>.
            /// </summary>
            /// <param name="stream">Stream to read data from.</param>
            /// <param name="columnSequence">Desired sequence of column names.</param>
            public FastCsvReader(Stream stream, params string[] columnSequence)
                : this(stream, Encoding.Default, columnSequence) { }

            /// <summary>
            ///     Constructor reads the header record of the CSV and precalculates a mapping sequence
            ///     based on it and the provided column name sequence. If a column in the sequence does
            ///     not exist in the file, this will throw an <see cref="ArgumentException"/>.
            /// </summary>
            /// <param name="stream">Stream to read data from.</param>
            /// <param name="encoding">The character encoding to use.</param>
            /// <param name="columnSequence">Desired sequence of column names.</param>
            public FastCsvReader(Stream stream, Encoding encoding, params string[] columnSequence)
                : this(stream, encoding, ',', columnSequence) { }
            
            /// <summary>
            ///     Constructor reads the header record of the CSV and precalculates a mapping sequence
            ///     based on it and the provided column name sequence. If a column in the sequence does
            ///     not exist in the file, this will throw an <see cref="ArgumentException"/>.
            /// </summary>
            /// <param name="stream">Stream to read data from.</param>
            /// <param name="encoding">The character encoding to use.</param>
            /// <param name="delim">The csv delimiter</param>
            /// <param name="columnSequence">Desired sequence of column names.</param>
            public FastCsvReader(Stream stream, Encoding encoding, char delim, params string[] columnSequence)
            {
                reader = new StreamReader(stream, encoding);
                    this.delim = delim;
                string headerNames = reader.ReadLine();
                if (string.IsNullOrEmpty(headerNames))
                {
                    throw new ArgumentException("Stream missing column names.", nameof(stream));
                }
    
                sequence = new int[columnSequence.Length];
                // The header split has no quote handling or trimming. Requested names must match
                // header text exactly. With duplicate header names, IndexOf picks the first.
                values = headerNames.Split(delim);
                    
                for (int i = 0; i < columnSequence.Length; i++)
                {
                    // Repeating a name in columnSequence is allowed and maps to the same column.
                    var sequenceIdx = Array.IndexOf(values, columnSequence[i]);
                    if (sequenceIdx == -1)
                    {
                        throw new ArgumentException("Column in sequence missing from stream.",
                            nameof(columnSequence));
                    }
                    sequence[i] = sequenceIdx;
                }
            }
    
            /// <summary>
            ///     Parses the next line from the stream. This allows you to pick out the values you're interested
            ///     in for this iteration, and then skip past the rest of them.
            /// </summary>
            /// <returns>
            ///  <see langword="true" /> if there was another line to parse, and <see langword="false" /> on EOF.
            ///     </returns>
            public bool ParseNextLine()
            {
                if (reader.EndOfStream)
                {
                    return false;
                }
    
                // Parse line. Check for EOF each read in case of invalid or malformed reads.
                for (var i = 0; i < values.Length; i++)
                {
                    bool inQuotes = false;
                    bool endOfValue = false;
                    while (!endOfValue)
                    {
                        int readChar = reader.Read();
                        // A last line with no trailing newline ends its final value here and is
                        // still returned.
                        if (readChar == -1)
                        {
                            // EOF
                            if (i < values.Length - 1)
                            {
                                return false;
                            }
                            values[i] = builder.ToString();
                            builder.Clear();
                            break;
                        }
                        char c = (char) readChar;
    
                        switch (c)
                        {
                            // Dropped everywhere, even inside quotes, so CRLF and LF files parse
                            // the same.
                            case '\r':
                                // carriage return, ignore
                                continue;
                            case '"':
                                // Quotes only toggle state and are never kept. "a,b" gives a,b,
                                // and "say ""hi""" gives say hi.
                                inQuotes = !inQuotes;
                                break;
                            default:
                                // A delimiter or newline inside quotes becomes part of the value.
                                if (!inQuotes && (c == delim || c == '\n'))
                                {
                                    // Found end of value
                                    values[i] = builder.ToString();
                                    builder.Clear();
                                    endOfValue = true;
                                    break;
                                }
                                // Only leading whitespace is trimmed, including whitespace just
                                // inside a quote. Trailing spaces are kept.
                                if (char.IsWhiteSpace(c) && builder.Length == 0)
                                {
                                    // value trimming
                                    continue;
                                }
                                builder.Append(c);
                                break;
                        }
                    }
                }
    
                // Successfully parsed, reset line index
                lineIndex = 0;
                return true;
            }
    
            /// <summary>
            ///     Gets the next value using the provided sequence. If you have checked for the insertion of
            ///     a column into the second sequence, be sure to skip this as otherwise it will throw an
            /// <see cref="InvalidOperationException" />, as
            ///     it will be at the end of the mapped sequence.
            /// </summary>
            /// <returns>The next value in the column sequence.</returns>
            public string GetNextValue()
            {
                if (lineIndex == -1)
                {
                    throw new InvalidOperationException(
                        "GetNextValue called before calling ParseNextLine.");
                }
    
                // Each parsed line allows exactly sequence.Length calls.
                if (lineIndex >= sequence.Length)
                {
                    throw new InvalidOperationException(
                        "All values for parsed line already returned.");
                }
    
                // Values come back in columnSequence order, not file order.
                return values[sequence[lineIndex++]];
            }
    
            /// <summary>
            /// Closes the file stream.
            /// </summary>
            public void Dispose()
            {
                // StreamReader.Dispose also closes the stream passed to the constructor.
                reader.Dispose();
            }
        }
    }
}
