using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GMailBackUp
{
    /// <summary>A CSV row: its values in order.</summary>
    public class CsvRow : List<string>
    {
    }

    /// <summary>
    /// Writes CSV rows to a file; a value holding a comma, quote or line break is quoted.
    /// </summary>
    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(string p_strFileName) : base(p_strFileName)
        {
        }

        public void WriteRow(CsvRow p_objRow)
        {
            WriteLine(string.Join(",", p_objRow.Select(v => v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"")));
        }
    }
}
