/*
 * Reads a delimited text file lazily, one line at a time, splitting each line on ColumnSeparator.
 * It can take the first line as header names, trimmed and stored in Headers, and it can turn each
 * row into a dictionary from column name to cell text. Headers is reset at the start of each
 * enumeration and set while enumerating, so it is only valid once iteration has begun.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Telvatia.Utils
{
    public class CSVIterator
    {        
        void CreateHeaders(string line)
        {
            var part1 = line.Split(new string[] { ColumnSeparator }, System.StringSplitOptions.None);
            Headers = part1.Select(h => h.Trim()).ToArray();
        }

        

        /// <summary>
        /// A row shorter than the header lacks the keys for its missing cells, and extra cells are
        /// dropped. With duplicate header names, the later column overwrites the earlier one.
        /// </summary>
        public IEnumerable<Dictionary<string,string>> IterateTypedFile(string file)
        {
            foreach (var item in IterateFile(file,true))
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                for (int i = 0; i < Headers.Length; i++)
                {
                    if (item.Length > i)
                    {
                        result[Headers[i]] = item[i];
                    }
                }
                yield return result;
            }
        }


        /// <summary>
        /// Same mapping as IterateTypedFile, but uses the caller's column names and treats the
        /// first line as data.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> IterateunheadedTypedFile(string file, string[] header)
        {
            foreach (var item in IterateFile(file, false))
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                for (int i = 0; i < header.Length; i++)
                {
                    if (item.Length > i)
                    {
                        result[header[i]] = item[i];
                    }
                }
                yield return result;
            }
        }

        /// <summary>
        /// Blank lines are skipped: splitting "" gives one empty element, which is filtered out.
        /// Lines with only spaces are kept, and data cells are not trimmed, unlike the header
        /// names.
        /// </summary>
        public IEnumerable<string[]> IterateFile(string file, bool header)
        {
            Headers = null;
            foreach (var l in System.IO.File.ReadLines(file, FileEncoding))
            {
                if (header && Headers ==  null)
                {
                    CreateHeaders(l);
                }else
                {
                    var line = l.Split(new string[] { ColumnSeparator }, System.StringSplitOptions.None);
                    if ((line.Length > 1) || ((line.Length == 1) && (line[0] != "")))
                    {
                        yield return line;
                    }
                }
                
            }
        }

        public string ColumnSeparator { get; set; } = ";";
        public string[] Headers { get; set; } = null;

        public Encoding FileEncoding { get; set; } = Encoding.UTF8;
    }
}
