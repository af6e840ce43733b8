/*
 * Builds a log straight from a CSV whose columns get their meaning from a separate label file. The
 * label file is one ';'-separated line holding one label per CSV column, in column order. Each CSV
 * row becomes one event, and columns labelled SAMPLE are copied onto the trace that the event
 * lands in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;


namespace PMCode.log.factories
{
    [Serializable]
    public class PALIASuiteCSVFactory : PMLog
    {
        public const string PATIENTID = "ID";
        public const string ACTIVITYNAME = "ACTIVITY";
        public const string SAMPLEVAL = "SAMPLE";
        public const string START = "START";
        public const string END = "END";
        public const string RESULTS = "RESULTS";

        /// <summary>
        /// An empty log, for deserializers: a saved model's metadata reads its log back through it.
        /// </summary>
        public PALIASuiteCSVFactory() { }

        public PALIASuiteCSVFactory(string logfile,string headers=null)
        {
            // With no label file given, data.csv in a folder pairs with data.mcs in the same
            // folder.
            if (headers == null) {
                string dir = Path.GetDirectoryName(logfile);
                string n = Path.GetFileNameWithoutExtension(logfile);
                headers = Path.Combine(dir, n + ".mcs");
            }

            LoadCSV(logfile, headers);
        }

        private void LoadCSV(string logfile, string headers)
        {
            // load csv
            Telvatia.Utils.CSVIterator i = new Telvatia.Utils.CSVIterator();
            //load metadata
            string[] labels = File.ReadAllText(headers).TrimEnd('\r', '\n').Split(';');

            foreach (Dictionary<string,string> val in i.IterateTypedFile(logfile))
            {
                PMEvent e = new PMEvent();
                Dictionary<string, string> sampledata = new Dictionary<string, string>();

                // Columns match labels by position, so the label file needs at least as many
                // entries as the CSV has columns; labels not listed in the switch are ignored.
                for (int j=0;j<i.Headers.Length;j++)
                {
                    var h = i.Headers[j];
                    var label = labels[j];
                    try
                    {
                        switch (label)
                        {
                            case PATIENTID:
                                e.SampleId = val[h];
                                break;
                            case START:
                                // A START or END that fails to parse discards the row's event;
                                // later columns then touch a null event, throw, and the catch
                                // keeps it null, so any exception in a column drops the whole row.
                                if (!DateTime.TryParse(val[h], out DateTime start))
                                    e = null;
                                else
                                    e.Start = start;
                                break;
                            case END:
                                if (!DateTime.TryParse(val[h], out DateTime end))
                                    e = null;
                                else
                                    e.End = end;
                                break;
                            case ACTIVITYNAME:
                                e.ActivityName = val[h];
                                break;
                            case RESULTS:
                                // Results are split on commas, so "a,b" becomes two entries.
                                e.Results= val[h].Split(',').ToList();
                                break;
                            case SAMPLEVAL:
                                    sampledata[h] = val[h];
                                break;
                        }
                    }
                    catch (Exception exc)
                    { e = null; }
                }

                if (e!= null)
                {
                    // Sample values are set after the insert, onto the trace that
                    // InsertEventByStartTime returns, so a later row writing the same key to that
                    // trace overwrites the earlier value.
                    PMTrace t=InsertEventByStartTime(e);
                    
                    foreach (var k in sampledata)
                        t[k.Key] = k.Value;
                }
            }
        }
    }
}
