/*
 * Runs one regular expression against a text and returns the first match as a map from group name
 * to captured text, or null when nothing matches.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telvatia.Utils
{
    public class RegexPatternExtractor
    {
        Regex reg;
        public RegexPatternExtractor(string pattern, RegexOptions options = RegexOptions.Compiled)
        {
            reg = new Regex(pattern, options);
        }

        public Dictionary<string, string> ExtractPatterns(string text)
        {
            Dictionary<string, string> rest = new Dictionary<string, string>();

            // Match the regular expression pattern against a text string.
            Match m = reg.Match(text);

            if (m.Success)
            {
                // dynamic binds Name and Value at run time. Group 0 appears under key "0" with the
                // whole match, and a group that took no part in the match yields an empty string.
                foreach (dynamic group in m.Groups)
                {
                    rest[group.Name] = group.Value;
                }
                return rest;
            }
            return null;
        }
    }
}
