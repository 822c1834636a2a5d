using System.Collections.Generic;
using System.IO;

namespace ServiceDesk.Common
{
    /// <summary>
    /// LineText keeps the raw line so callers can report which input line a row came from.
    /// </summary>
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream)
            : base(stream)
        {
        }

        public CsvFileReader(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Reads a row of data from a CSV file
        /// </summary>
        public bool ReadRow( CsvRow row )
        {
            row.LineText = ReadLine();
            if ( string.IsNullOrEmpty( row.LineText ) )
                return false;

            int pos = 0;
            int rows = 0;

            while ( pos < row.LineText.Length )
            {
                string value;

                // Special handling for quoted field
                if ( row.LineText[pos] == '"' )
                {
                    pos++;

                    // Skip initial quote

                    int start = pos;
                    // Parse quoted value
                    while ( pos < row.LineText.Length )
                    {
                        // Test for quote character
                        if ( row.LineText[pos] == '"' )
                        {
                            // Found one
                            pos++;

                            // If two quotes together, keep one
                            // Otherwise, indicates end of value
                            if ( pos >= row.LineText.Length || row.LineText[pos] != '"' )
                            {
                                // Step back onto the closing quote so that pos - start excludes
                                // it. An unclosed quote takes the rest of the line.
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }
                    value = row.LineText.Substring( start, pos-start );
                    // Doubled quotes inside a quoted field become one. Example: "a""b" gives a"b.
                    value = value.Replace( "\"\"", "\"" );
                }
                else
                {
                    // Parse unquoted value
                    int start = pos;
                    while ( pos < row.LineText.Length && row.LineText[pos] != ',' )
                        pos++;
                    value = row.LineText.Substring( start, pos-start );
                }

                // Add field to list
                if ( rows < row.Count )
                    row[rows] = value;
                else
                    row.Add( value );
                rows++;

                // Eat up to and including next comma
                while ( pos < row.LineText.Length && row.LineText[pos] != ',' )
                    pos++;
                if ( pos < row.LineText.Length )
                {
                    pos++;
                    // A comma at the end of the line is followed by an empty last field
                    if ( pos == row.LineText.Length )
                    {
                        if ( rows < row.Count )
                            row[rows] = string.Empty;
                        else
                            row.Add( string.Empty );
                        rows++;
                    }
                }
            }
            // Delete any unused items
            while ( row.Count > rows )
                row.RemoveAt(rows);

            // Return true if any columns read
            return ( row.Count > 0 );
        }
    }
}
