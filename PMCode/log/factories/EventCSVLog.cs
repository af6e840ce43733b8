/*
 * Reads and writes the long CSV form of a log, with one ID, START, END, CODE, VALUE entry per row.
 * A row with a START sets a property on an event, and a row with an empty START sets a property on
 * a trace. Loading groups rows by ID into traces and by ID plus exact start into events, creating
 * each on first sight. IPMLogtoCSV writes the reverse through EventCSVLogCreator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class to load events from .csv file
/// </summary>
namespace PMCode.log.factories
{

    public class EventCSVLog
    {
        public const string ACTIVITYNAMECODE = "ActivityName";

        public string Separator = ";";

        /// <summary>
        /// Finds or builds the event that a row belongs to: an END that does not parse becomes
        /// start plus one second, and an event already in the trace with the same ID and start is
        /// returned instead, so the END of the first row for that key is the one kept.
        /// </summary>
        private PMEvent getBaseEvent(Dictionary<string, string> i, PMLog log)
        {
            PMEvent e = new PMEvent();
            e.SampleId = i["ID"];
            string s = i["START"];
            string nd = i["END"];
            //test if ets exists
            DateTime ds= DateTime.MinValue;
            DateTime dn= DateTime.MinValue;
            if (DateTime.TryParse(s, out ds))
            {
                e.Start = ds;
                if (DateTime.TryParse(nd, out dn))
                    e.End = dn;
                else e.End = e.Start.AddSeconds(1);

                PMEvent existing = GetExistingEvent(e.SampleId,ds,log);
                if (existing != null) return existing;
                else log.InsertEventByStartTime(e);
                return e;
            }
            else 
                return null;
        }

        /// <summary>
        /// Matching is by exact start instant, so two events of one trace that start together are
        /// merged into one when read back.
        /// </summary>
        private PMEvent GetExistingEvent(string id, DateTime start, PMLog log)
        {
           if (!log.ExistsTrace(id)) return null;

            PMTrace t = log.getTracebyId(id);
            return t?.Events.Where(e => e.Start==start).FirstOrDefault();
        }


        /// <summary>
        /// Si se encuentra un evento con la misma id, se supone que esta en tiempo. 
        /// Si no es el caso habrá un error
        /// </summary>
        public PMLog LoadCSV(PMLog res, params string[] csvfile)
        {
            // This overload fills and returns the given log, and any error, including the one from
            // an unparseable START, reaches the caller.
            try
            {
                Telvatia.Utils.CSVIterator i = new Telvatia.Utils.CSVIterator();

                foreach (string f in csvfile)
                {
                    foreach (Dictionary<string, string> val in i.IterateTypedFile(f))
                    {
                        
                        // Any non-empty START text marks an event row, even text that later fails
                        // to parse.
                        if (val["START"]!="") //this is an event
                        {
                            // getBaseEvent may return null for an unparseable START; the following
                            // indexer then throws, and the load passes that error on.
                            PMEvent e= getBaseEvent(val,res);
                            e[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                        }
                        else
                        {
                            if (res.ExistsTrace(val["ID"]))
                            {
                                PMTrace t = res.getTracebyId(val["ID"]);
                                t[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                            }
                            else
                            {
                                PMTrace t = new PMTrace() { SampleId = val["ID"] };
                                t[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                                res.addTrace(t);
                            }
                        }
                    }
                }

                return res;
            }
            catch (Exception e)
            { throw; }
        }

        /// <summary>
        /// Builds a new log; unlike the overload above, any exception is swallowed and the caller
        /// gets null instead of a partly filled log.
        /// </summary>
        public IPMLog LoadCSV(params string[] csvfile)
        {
            try
            {
                PMLog res = new PMLog();
                Telvatia.Utils.CSVIterator i = new Telvatia.Utils.CSVIterator();

                foreach (string f in csvfile)
                {

                    foreach (Dictionary<string, string> val in i.IterateTypedFile(f))
                    {

                        if (val["START"] != "") //this is an event
                        {
                            // As above, an unparseable START yields null here, the next line
                            // throws, and the catch turns the whole load into null.
                            PMEvent e = getBaseEvent(val,res);
                            e[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                        }
                        else
                        {
                            if (res.ExistsTrace(val["ID"]))
                            {
                                PMTrace t = res.getTracebyId(val["ID"]);
                                t[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                            }
                            else
                            {
                                PMTrace t = new PMTrace() { SampleId = val["ID"] };
                                t[val[EventCSVLogCreator.CODE]] = val[EventCSVLogCreator.VALUE];
                                res.addTrace(t);
                            }
                        }
                    }
                }

                return res;
            }
            catch (Exception e)
            { return null; }
        }

        public void IPMLogtoCSV(IPMLog l, string csvfile, bool rewrite=true)
        {
            // Progress is reported through a SharedLog sized by the trace count, with one step per
            // trace.
            Telvatia.Utils.SharedLog log = new Telvatia.Utils.SharedLog("Saving Log", l.Count(), true);
            EventCSVLogCreator c = new EventCSVLogCreator(csvfile, rewrite);
            // For each trace this writes one row with code ActivityName per event, then one row
            // per event property, then one START-less row per trace property; values go through
            // ToString, so they read back as strings, and rewrite set to false appends to an
            // existing file without a new header.
            foreach (PMTrace t in l.IterateTraces())
            {
                log.NewEvent(null);

                foreach (PMEvent e in t.Events)
                {
            
                        c.AppendActivityEvent(e.SampleId, e.Start, e.End.Value,ACTIVITYNAMECODE, e.ActivityName);
                    foreach (KeyValuePair<string,object> i in e.Properties)
                        c.AppendActivityEvent(e.SampleId, e.Start, e.End.Value, i.Key, i.Value.ToString());

                }

                foreach (KeyValuePair<string, object> i in t.Properties)
                    c.AppendTraceData(t.SampleId,i.Key, i.Value.ToString());
            }

            log.Stop(null);
        }

    }
}
