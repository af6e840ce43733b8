/*
 * Builds CSV text in memory as one header row of column names followed by body rows filled cell by
 * cell by column name. A row is started with NewLine and filled with AddElement. It is committed
 * to the body by the next NewLine, by FlushLine or by getText. getText returns the header plus
 * every committed row, joined with the separator. FlushPartialText returns only the rows committed
 * so far, with no header, and clears them. Null cells print as nullvalue, spaces can be replaced
 * by SpaceSubstitution, and DateTime values use a fixed format.
 */
using System.Collections.Generic;

namespace Telvatia.Utils
{
    public class CSVFileCreator
    {
        string[] cabecera = new string[0];
        List<object[]> cuerpo = new List<object[]>();
        object[] CurrentLine = null;
        public string SpaceSubstitution = null;
        public string separator = ";";
        public object nullvalue = 0;

        public CSVFileCreator(params string[] items)
        {
            AddCabecera(items);
        }

        public void AddCabecera(params string[] items)
        {
            cabecera = items;
        }

        /// <summary>
        /// Commits any pending row first. The new row is sized to the header as it is now, so the
        /// header should be set before rows are started.
        /// </summary>
        public void NewLine()
        {
            if (CurrentLine != null) AddLine(CurrentLine);
            CurrentLine = new object[cabecera.Length];
        }

        public void FlushLine()
        {
            if (CurrentLine != null) AddLine(CurrentLine);
            CurrentLine = null;
        }

        /// <summary>
        /// A column name not in the header is silently ignored. NewLine must have been called
        /// first, otherwise CurrentLine is null and the assignment throws NullReferenceException.
        /// </summary>
        public void AddElement(string campo, object valor)
        {
            int pos = getPosCabecera(campo);
            if (pos != -1)
            {
                CurrentLine[pos] = valor;
            }
        }

        /// <summary>
        /// Uses a linear scan that returns the first match, so with duplicate column names only the
        /// first column is ever written.
        /// </summary>
        private int getPosCabecera(string name)
        {
            for(int i=0;i<cabecera.Length;i++)
            {
                if (name == cabecera[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Commits any pending row, then builds and commits this row in one step, leaving no row
        /// pending.
        /// </summary>
        public void AddLine(Dictionary<string, object> items)
        {
            NewLine();
            foreach(var it in items.Keys)
            {
                AddElement(it, items[it]);
            }
            FlushLine();            
        }


        /// <summary>
        /// An array whose length matches the header is stored as is, so later changes to the
        /// caller's array show in the output. Other lengths are copied into a new array of header
        /// length, truncated or padded with nulls. With 3 columns and items (x, y), the row is (x,
        /// y, null), which prints as "x;y;0" by default.
        /// </summary>
        public void AddLine(params object[] items)
        {
            if (cabecera.Length == items.Length)
                cuerpo.Add(items);
            else
            {
                object[] nuevaentrada = new object[cabecera.Length];
                System.Array.Copy(items, 0, nuevaentrada, 0, System.Math.Min(items.Length, nuevaentrada.Length));
                cuerpo.Add(nuevaentrada);
            }
        }

        /// <summary>
        /// Returns default(T) when the column is unknown or the cell is empty. A stored value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public T getCurrentValue<T>(string campo)
        {
            int pos = getPosCabecera(campo);
            if (pos != -1)
            {
                if (CurrentLine[pos] != null) return (T)CurrentLine[pos];
            }
            return default(T);
        }

        public string CorrectSpace(string s)
        {
            if (SpaceSubstitution != null)
            {
                s = s.Replace(" ", SpaceSubstitution);
            }
            return s;
        }

        private string[] getCorrectedCabecera()
        {
            List<string> finalcabecera = new List<string>();
            foreach (string strCabecera in cabecera)
            {
                finalcabecera.Add(CorrectSpace(strCabecera));
            }
            return finalcabecera.ToArray();
        }

        /// <summary>
        /// Flushes first so the pending row is included. Afterwards no row is pending, so NewLine
        /// is needed before another AddElement.
        /// </summary>
        public string getText()
        {
            FlushLine();
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.AppendLine(getFinalCSVHeader());
            foreach (object[] objs in cuerpo)
            {
                List<string> cuerpoarray = new List<string>();
                
                foreach (object item in objs)
                {
                    // The null placeholder is written without space substitution.
                    if (item == null) cuerpoarray.Add(nullvalue.ToString());
                    else cuerpoarray.Add(CorrectSpace(ObjectToString(item)));
                }                               
                result.AppendLine(string.Join(separator, cuerpoarray.ToArray()));
            }
            return result.ToString();
        }

        public string getFinalCSVHeader()
        {
            return string.Join(separator, getCorrectedCabecera());
        }



        /// <summary>
        /// Does not commit the pending row and writes no header. Because the returned rows are
        /// removed, a later getText outputs only the rows committed after this call.
        /// </summary>
        public string FlushPartialText()
        {

            System.Text.StringBuilder result = new System.Text.StringBuilder();
            
            foreach (object[] objs in cuerpo)
            {
                List<string> cuerpoarray = new List<string>();
                foreach (object item in objs)
                {
                    if (item == null) cuerpoarray.Add(nullvalue.ToString());
                    else cuerpoarray.Add(CorrectSpace(ObjectToString(item)));
                }
                result.AppendLine(string.Join(separator, cuerpoarray.ToArray()));
            }
            cuerpo.Clear();
            return result.ToString();
        }


        /// <summary>
        /// Dates print as day/month/year with milliseconds, whatever the culture. Other values use
        /// ToString, so numbers follow the current culture.
        /// </summary>
        private string ObjectToString(object o)
        {
            if(o.GetType() == typeof(System.DateTime))
            {
                return ((System.DateTime)o).ToString("dd/MM/yyyy HH:mm:ss.fff");
            }
            return o.ToString();
        }



    }
}
