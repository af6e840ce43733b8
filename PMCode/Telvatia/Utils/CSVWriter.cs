/*
 * Writes a collection as CSV through the base class. Each AddColumn registers a function that
 * turns one item into a map from header to value. CreateCSV first emits all headers, then one line
 * per item. Column groups are kept as joined header strings and split again wherever headers are
 * needed, so header order and cell order both follow the key order of cellcalculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Utils
{
    public class CSVWriter<T> : CSVFileCreator
    {
        public String defaultValue = "";

        private String HEADERSSEPARATOR = "|";

        private Dictionary<string, Func<T, Dictionary<string, Object>>> cellcalculator = new Dictionary<string, Func<T, Dictionary<string, Object>>>();

        public void AddColumn(Func<T, Dictionary<string, Object>> fun, params string[] header)
        {
            // Headers are joined with "|" into one key, so ("a","b") becomes "a|b"; registering
            // the same header list twice throws from Dictionary.Add.
            cellcalculator.Add(String.Join(HEADERSSEPARATOR, header), fun);
        }

        private String[] calculatecabecera()
        {
            List<string> cabecera = new List<string>();

            foreach (var k in cellcalculator.Keys)
            {
                cabecera.AddRange(getcabecerasfromkey(k));
            }

            return cabecera.ToArray();
        }

        private string[] getcabecerasfromkey(String k)
        {
           // RemoveEmptyEntries drops empty header names, and a header that itself contains "|"
           // comes back as two headers.
           return  k.Split(new string[] { HEADERSSEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void CreateCSV(IEnumerable<T> data)
        {
            this.AddCabecera(calculatecabecera());

            foreach (T m in data)
            {
                this.NewLine();
                foreach (var k in cellcalculator.Keys)
                {
                    String[] cabeceras = getcabecerasfromkey(k);
                    // The column function runs once per group per item; headers missing from its
                    // map get defaultValue, e.g. the map {a:1} for "a|b" gives "1" and then
                    // defaultValue.
                    Dictionary<string, object> elementos = cellcalculator[k](m);
                    foreach (String c in cabeceras)
                    {
                        if (elementos.ContainsKey(c))
                            AddElement(c,elementos[c].ToString());
                        else
                        AddElement(c, defaultValue);
                    }
                }
            }
        }

        public CSVWriter() : base()
        {
        }
    }
}
