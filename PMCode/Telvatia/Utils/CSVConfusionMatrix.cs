/*
 * Writes a square CSV table in which the rows and the columns both use one list of labels, and
 * each cell holds a double computed for the pair (row label, column label). The value comes either
 * from a dictionary keyed "row||column", where a missing pair gives 0, or from a function the
 * caller supplies. Cells are placed through the base CSV writer by column name.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Utils
{
    public class CSVConfusionMatrix : CSVFileCreator
    {
        public const string VARIABLESSEPARATOR = "||";

        public Dictionary<string, double> dic;

        Func<string, string, double> calcfunc;

        /// <summary>
        /// Splits a "row||column" key back into its two labels, so "a||b" gives ("a","b"). Empty
        /// pieces are dropped, so "a||" or "a||b||c" throws.
        /// </summary>
        Tuple<string, string> getkeys(string k)
        {
            var parts = k.Split(new string[] { VARIABLESSEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) throw new Exception("The dictionary keys has not the correct format. The variables should be separatef by " + VARIABLESSEPARATOR);
            return new Tuple<string, string>(parts[0], parts[1]);
        }

        public CSVConfusionMatrix(Dictionary<string, double> _dic) : base()
        {
            dic = _dic;
            calcfunc = getdatafromDictionary;
        }

        public CSVConfusionMatrix(Func<string, string, double> _calcfunc) : base()
        {
           
            calcfunc = _calcfunc;
        }

        /// <summary>
        /// The header's first column has an empty name, so each row label goes into that column.
        /// For the labels "a" and "b", the header is ";a;b" and the first row is "a;f(a,a);f(a,b)".
        /// The last row is committed only by a later NewLine, FlushLine or getText.
        /// </summary>
        public void CreateCSV(params string[] _values)
        {
            List<string> headers = new List<string>();
            headers.Add("");
            headers.AddRange(_values);
            AddCabecera(headers.ToArray());
            foreach (var  _v0 in _values)
            {
                NewLine();
                AddElement("", _v0);

                foreach (var _v1 in _values)
                {
                    AddElement(_v1, calcfunc(_v0, _v1));
                }                
            }
        }

       /// <summary>
       /// Missing pairs give 0, so absent and zero counts print the same.
       /// </summary>
       public double getdatafromDictionary(string var0, string var1)
        {
            var k = var0 + VARIABLESSEPARATOR + var1;
            if (dic.ContainsKey(k)) return dic[k];
            return 0;
        }


    }
}
