using System;
using System.IO;
using System.Globalization;

/// <summary>
/// Class to save .csv file from /to Events
/// </summary>
namespace PMCode.log.factories
{
    /// <summary>
    /// Creates a csv file to export an Event PM Log
    /// </summary>
    public class EventCSVLogCreator
    {
        public const string ID = "ID";
        public const string CODE = "CODE";
        public const string VALUE = "VALUE";
        public const string START = "START";
        public const string END = "END";
        private const string DATEFORMAT = "yyyy-MM-ddTHH:mm:ss.fffffff";

        public string Separator = ";";

        public string csvfile = "";


        public EventCSVLogCreator(string path, bool rewrite=true)
        {
            csvfile = path;
            //if not exists create the csv file with the headers
            if (!File.Exists(path) |  rewrite)
                InitFile();
        }

        public void InitFile()
        {
               string [] a= {ID,START,END,CODE,VALUE};
               File.WriteAllLines(csvfile, new string[] { string.Join(Separator,a)});
        }

        public void AppendActivityEvent(string id, DateTime start, DateTime end, string code, string value)
        {
            // Dates use an invariant sortable format with fractional seconds, so the file reads back
            // correctly with DateTime.TryParse.
            string[] a = {id,start.ToString(DATEFORMAT, CultureInfo.InvariantCulture), end.ToString(DATEFORMAT, CultureInfo.InvariantCulture), code, value};

            File.AppendAllLines(csvfile, new string[] { string.Join(Separator, a) });
        }

        public void AppendActivityEvent(string id, DateTime start, string code, string value)
        {
            string[] a = { id, start.ToString(DATEFORMAT, CultureInfo.InvariantCulture), "", code, value };

            File.AppendAllLines(csvfile, new string[] { string.Join(Separator, a) });
        }

        public void AppendTraceData(string id, string code, string value)
        {
            string[] a = { id, "", "", code, value };

            File.AppendAllLines(csvfile, new string[] { string.Join(Separator, a) });
        }
    }
}
