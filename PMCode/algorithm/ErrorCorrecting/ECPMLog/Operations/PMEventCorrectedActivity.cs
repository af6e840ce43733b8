/*
 * Reads and writes a string array of correction marks kept on a PMEvent under the CorrectedMarks
 * key; the deletion factory uses it to skip events marked Anyade.
 */
using System.Linq;
using PMCode.log;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog.Operations
{
    public class PMEventCorrectedActivity
    {
        public PMEvent e;

        /// <summary>
        /// When no marks exist, stores an empty array on the event before returning it.
        /// </summary>
        public string[] CorrectedMarks { get {
                if (e["CorrectedMarks"] == null)
                {
                    return CorrectedMarks = new string[0];
                }
                return e["CorrectedMarks"] as string[];
            } set { 
            e["CorrectedMarks"] = value; 
            } }
        public void AddCorrectedMark(string id)
        {
            var tmp = CorrectedMarks.ToList(); 
            tmp.Add(id); 
            CorrectedMarks = tmp.ToArray(); 

        }

        public PMEventCorrectedActivity(PMEvent _e)
        {
            e = _e;
        }
    }
}
