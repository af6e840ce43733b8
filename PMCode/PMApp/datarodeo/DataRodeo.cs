/*
 * Turns log lines, each a dictionary from field name to text, into process-mining events or trace
 * data and writes them into an IPMLog. The bulk Extract in BaseExtractor keeps only lines whose
 * required fields are present and non-empty, then hands each one to the per-line Extract of the
 * subclass. Event extractors build a PMEvent through CreateEvent, which reads the id, parses the
 * start time and an optional end time, then runs the IEventMetadata list (MetadataField or
 * MetadataName) over the event; the subclass sets the activity name and inserts the event by start
 * time. TraceDataExtractor instead copies one field onto the trace with that id, creating the
 * trace if needed.
 */
using PMCode.log;
using Telvatia.Windows.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.core.DataRodeos;

namespace PMApp.datarodeo
{
    /// <summary>
    /// This attribute is used for extractors and rodeos to generate the GUI
    /// </summary>
    public class RequiredAttribute : Attribute
    {
        public RequiredAttribute() { }
    }

    public class EventFieldAttribute : Attribute
    {
        public EventFieldAttribute() { }
    }

    public class EventFieldSetAttribute : Attribute
    {
        public EventFieldSetAttribute() { }
    }

    public class VisualAttribute : Attribute
    {
        public string Name { get; set; }


        public VisualAttribute(string _Name)
        {
            this.Name = _Name;
        }
    }

    public class VisualEventExtractorAttribute : VisualAttribute
    {
        public VisualEventExtractorAttribute(string _Name) : base(_Name) { }
    }



    /// <summary>
    /// Copies one value from the line onto the event, under Alias when that is set and otherwise
    /// under the source field name.
    /// </summary>
    public class MetadataField: IEventMetadata
    {
        public string Field { get; set; } = "";

        public string Alias { get; set; } = "";

        public MetadataField(string f, string a="")
        {
            Field = f;
            Alias = a;
            
        }

        /// <summary>
        /// Apply the metadata
        /// </summary>
        public PMEvent Apply(Dictionary<string, string> line, PMEvent res)
        {
            // A missing field leaves the event untouched; e.g. Field "dept" with Alias "area" and
            // a line {dept: "X"} sets res["area"] = "X".
            if (line.ContainsKey(this.Field))
            {
                if (Alias != "")
                {
                    res[Alias] = line[Field];
                }
                else
                {
                    res[Field] = line[Field];
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Writes a fixed name/value pair onto every event, whatever the line holds.
    /// </summary>
    public class MetadataName : IEventMetadata
    {
        public string Name { get; set; } = "";

        public string Value { get; set; } = "";

        public MetadataName(string n, string v)
        {
            Name = n;
            Value = v;

        }

        public PMEvent Apply(Dictionary<string, string> line, PMEvent res)
        {
                res[Name] = Value;
            return res;
        }
    }

    public abstract class BaseExtractor : IExtractor
    {
        /// <summary>
        /// Because this property is Required, the id column must be present and non-empty for the
        /// bulk Extract to pass a line on.
        /// </summary>
        [Required]
        public string idField { get; set; } = "";

        public abstract void Extract(Dictionary<string, string> line, IPMLog target);

        public virtual void WriteLog(int level, string msg)
        {
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Lines that fail the required-field check are skipped and only show up in the summary
        /// count; Log is enumerated once here and again by Count(), so 3 passing lines out of 5 log
        /// "Extracted 3/5".
        /// </summary>
        public virtual void Extract(IEnumerable<Dictionary<string, string>> Log, IPMLog target)
        {
            int cnt = 0;
            foreach (Dictionary<string, string> line in  Log)
            {
                if (ContainsObligatoryFields(line, getobligatoryAttibutes()))
                {
                    Extract(line, target);
                    cnt++;
                }
            }
            WriteLog(1, String.Format("Extracted {0}/{1}", cnt, Log.Count()));
        }

        /// <summary>
        /// Gathers the current values of every public property marked [Required], including those
        /// declared by subclasses such as startField or nameField; a MetadataField contributes its
        /// Field, other values their ToString(), and null values are left out, so an unset
        /// nameField adds no requirement.
        /// </summary>
        private string[] getobligatoryAttibutes()
        {
            List<String> o = new List<string>();
            foreach (var p in this.GetType().GetProperties())
            {
                if ( (from a in p.CustomAttributes where a.AttributeType == typeof(RequiredAttribute) select a).Count()>0)
                {
                    var val = ObjectReflection2.getProperty(this, p.Name);
                    if (val is MetadataField mf)
                        o.Add(mf.Field);
                    else if (val != null)
                        o.Add(val.ToString());
                    
                }
            }
            return o.ToArray();
        }

        private bool ContainsObligatoryFields(Dictionary<String, String> line, params String[] obli)
        {
            foreach (String o in obli)
            {
                // A key that exists but maps to null or an empty string counts as missing.
                if (!line.ContainsKey(o) || String.IsNullOrEmpty(line[o]))
                    return false;
            }
            return true;

        }
    }

    /// <summary>
    /// Base for extractors that produce one PMEvent per line; subclasses decide the activity name.
    /// </summary>
    public abstract class EventExtractor : BaseExtractor
    {
        /// <summary>
        /// Default duration of the syngle event
        /// </summary>
        public TimeSpan defaultsep { get; set; } = new TimeSpan(0, 0, 0, 0, 1);

        /// <summary>
        /// Start time of the event
        /// </summary>
        [Required]
        public string startField { get; set; } = "";

        /// <summary>
        /// start time field format
        /// </summary>
        public ITimeParser startFieldFormat { get; set; } = new TimeParser();

        /// <summary>
        /// end time of the event
        /// </summary>
        public string endField { get; set; } = "";

        /// <summary>
        /// end time field format
        /// </summary>
        public ITimeParser endFieldFormat { get; set; } = new TimeParser();

        /// <summary>
        /// Metadata of the event
        /// </summary>
        public List<IEventMetadata> EventDataFields { get; set; } = new List<IEventMetadata> ();

        public abstract override void Extract(Dictionary<string, string> line, IPMLog target);

        /// <summary>
        /// Indexes the line directly, so the field must exist; a null result makes CreateEvent drop
        /// the line.
        /// </summary>
        private DateTime? getTime(Dictionary<string, string> line, string timefield, ITimeParser timefieldFormat)
        {
            return timefieldFormat.parseDateTime(line[timefield]);
        }

        /// <summary>
        /// create an event from a line
        /// </summary>
        protected virtual PMEvent CreateEvent(Dictionary<string, string> line)
        {
            // Returns null when idField is absent from the line or the start time yields no value.
            PMEvent r = null;
            if (line.ContainsKey(idField) )
            {
                r = new PMEvent() { SampleId = line[idField] };
                //retrieve start time
                DateTime? r1 = getTime(line, startField, startFieldFormat);
                if (!r1.HasValue)
                    return null;
                r.Start = r1.Value;
                // Without a usable end, the event lasts defaultsep, which is 1 ms by default.
                r.End = r.Start.Add(defaultsep);
                //retrieve end
                
                
                if (endField != "")
                {
                    DateTime? r2 = getTime(line, endField, endFieldFormat);
                    // The end is pulled back by defaultsep and used only if it still falls after
                    // the start; e.g. start 10:00:00 and end 10:05:00 give End 10:04:59.999, while
                    // an end equal to the start keeps End at 10:00:00.001.
                    if (r2.HasValue && r2.Value.Subtract(defaultsep) > r.Start)
                    {
                        r.End = r2.Value.Subtract(defaultsep);
                    }
                }

                //Extract Metadata
                foreach(var m in EventDataFields)
                {
                    // Metadata entries run in list order, so a later entry writing the same key
                    // overwrites an earlier one.
                    r = m.Apply(line, r);
                }
            }
            return r;
        }
    }

    /// <summary>
    /// load a log with event having their own name
    /// </summary>
    public class EventFieldExtractor : EventExtractor
    {
        /// <summary>
        /// field containing the event
        /// </summary>
        [Required]
        public string nameField { get; set; }

        /// <summary>
        /// The activity name comes from the line's nameField column; being required, that column is
        /// present whenever this is called from the bulk Extract.
        /// </summary>
        public override void Extract(Dictionary<string, string> line, IPMLog target)
        {
            PMEvent e = CreateEvent(line);
            
            if (e != null)
            {
                e.ActivityName = line[nameField];
                target.InsertEventByStartTime(e);
            }
            else
            {
                // An event that can't be built is logged with the line id and not inserted.
                WriteLog(1, line[idField] + ": Field Event [" + nameField + "] Can't be created");
            }
        }
    }

    /// <summary>
    /// load a log with event having all the same name
    /// </summary>
    public class EventNamedExtractor : EventExtractor
    {
        /// <summary>
        /// event name
        /// </summary>
        [Required]
        public string nameEvent { get; set; }

        /// <summary>
        /// Every event from this extractor gets the same configured activity name.
        /// </summary>
        public override void Extract(Dictionary<string, string> line, IPMLog target)
        {
            PMEvent e = CreateEvent(line);
            if (e != null)
            {
                e.ActivityName = nameEvent;
                target.InsertEventByStartTime(e);
            }
            else
            {
                WriteLog(1,line[idField]+": Named Event [" + nameEvent + "] Can't be created");
            }

        }
    }

    /// <summary>
    /// used to load data as traceField
    /// </summary>
    public class TraceDataExtractor : BaseExtractor
    {
        /// <summary>
        /// Metadata of the trace
        /// </summary>
        [Required]
        public MetadataField TraceDataField { get; set; }

        /// <summary>
        /// add a metadata field to the trace
        /// </summary>
        public override void Extract(Dictionary<string, string> line, IPMLog target)
        {
            // A new trace is built for an unknown id and added to target.
            PMTrace t = new PMTrace() { SampleId = line[idField] };
            // An existing trace with this id is reused, so several lines with one id all write
            // onto it; the freshly built trace is kept only when the id is new.
            if (target.ExistsTrace(line[idField]))
            {
                t = target.getTracebyId(line[idField]);
            }
            else target.addTrace(t);
            //Extract Metadata
            if (TraceDataField.Alias != "")
            {
                // TraceDataField is required, so its Field has a non-empty value in lines that
                // passed the bulk check; a later line with the same id overwrites the value.
                t[TraceDataField.Alias] = line[TraceDataField.Field];
            }
            else
            {
                t[TraceDataField.Field] = line[TraceDataField.Field];
            }
        }

    }
}
