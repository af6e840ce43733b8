/*
 * Presents one event CSV as a log whose traces are loaded only when first needed, while the rows
 * at the top of the file with ID "_" are read at construction into a separate data trace that
 * holds log-level variables. The constructor names the corpus after the file and fills that data
 * trace. The other queries call initLog first, which fills the inner PMLog through
 * EventCSVLog.LoadCSV when it finds it empty. Requests for ID "_" are answered from the data trace
 * without reading the file.
 */
using System;
using System.Collections.Generic;

namespace PMCode{

	namespace log{

		namespace factories
		{
			
            /// <summary>
            /// Version of a PMLog where the trace variables are imported from a first CSV version. This variables are PMLog variables.
            /// The second CSV contains the events
            /// </summary>
            public class ECSVIPMLog : basePMLog
            {
                private PMLog log = new PMLog();
                private PMTrace dataTrace = new PMTrace() { SampleId = DataTraceID };

                public const string DataTraceID = "_";

                public string csvfile="";


                public ECSVIPMLog(string csv)
                {
                    csvfile = csv;
                    CorpusId = System.IO.Path.GetFileNameWithoutExtension(csv);
                    InitDataTrace();
                }


                public override string CorpusId
                {
                    get => log.CorpusId;
                    set => log.CorpusId = value ;
                }

                private void initLog()
                {
                    // Emptiness serves as the loaded flag, so a file that yields no traces is read
                    // again on each call.
                    if (log.Count() == 0)
                        LoadLog(csvfile);
                }

                private void InitDataTrace()
                {
                    Telvatia.Utils.CSVIterator i = new Telvatia.Utils.CSVIterator();
                    foreach (Dictionary<string, string> val in i.IterateTypedFile(csvfile))
                    {
                        // Only the leading rows count: reading stops at the first row with another
                        // ID, so "_" rows placed further down are not picked up here.
                        if (val["ID"] == DataTraceID) //this is a PMLog data
                            dataTrace[val[EventCSVLogCreator.CODE]] = val["VALUE"];
                        else break;
                    }
                }

                private void LoadLog(string csv)
                {
                    EventCSVLog a = new EventCSVLog();
                    a.LoadCSV(log, csv);
                }


                public override void addTrace(PMTrace t)
                {
                    // A trace with ID "_" replaces the data trace object, and is still added to
                    // the loaded log below.
                    if (t.SampleId == DataTraceID)
                        dataTrace = t;

                    initLog();
                    log.addTrace(t);
                }
                public override long Count()
                {
                    initLog();
                    return log.Count();
                    
                }
                public override bool ExistsTrace(string id)
                {
                    if (id == DataTraceID) return true;
                    initLog();
                    return log.ExistsTrace(id);
                }
                public override PMTrace getTracebyId(string id)
                {
                    if (id == DataTraceID) return dataTrace;
                    initLog();
                    return log.getTracebyId(id);
                }
                public override IEnumerable<PMTrace> IterateTraces()
                {
                        initLog();
                        return log.IterateTraces();
                }
            }

        }
	}
}
