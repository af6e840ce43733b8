/*
 * Turns text into DateTime values through one interface with two strategies. TimeParser relies on
 * DateTime.TryParse and returns null when the text cannot be read. RegexTimeFormatter applies a
 * pattern given at construction, reads each component key the extractor returns, and builds the
 * date from those parts.
 */
using System;
using System.Text.RegularExpressions;

namespace PMCode.core.DataRodeos
{
    public interface ITimeParser
    {
        DateTime? parseDateTime(string s);
    }

    public class TimeParser : ITimeParser
    {
        public DateTime? parseDateTime(string s)
        {
            DateTime res;

            // TryParse uses the current culture's formats, and on failure null is returned rather
            // than an exception being thrown.
            if(DateTime.TryParse(s, out res))
            {
                return res;
            }
            return null;
        }
    }

    /// <summary>
    /// Implementa un objeto que se encarga de coger un Callback que hace un match sobre lo que se le pide parsear
    /// y devolver un objeto DateTime
    /// </summary>
    public class RegexTimeFormatter : ITimeParser
    {
        //ejemplo de regex: @"(?<Y>\d+(?=Y))(?<M>\d+(?=M))(?<D>\d+(?=D))\f(?<h>\d+(?=h)):(?<m>\d+(?=m)):(?<s>\d+(?=s))"
        public const string YEAR = "Y";
        public const string MONTH = "M";
        public const string DAY = "D";
        public const string HOUR = "h";
        public const string MINUTE = "m";
        public const string SECOND = "s";
        public const string MILLISECOND = "ms";

        /// <summary>
        /// Expresión regular que se aplica
        /// </summary>
        Telvatia.Utils.RegexPatternExtractor reg;

        public RegexTimeFormatter(string pattern)
        {
            reg = new Telvatia.Utils.RegexPatternExtractor(pattern, RegexOptions.Compiled);
        }

        public DateTime ExtractDateTime(string val)
        {
            // Components the pattern does not supply keep these defaults, so a match that yields
            // only h and m gives that time on day 1, month 1 of 1900.
            int Y = 1900,
                    M = 1,
                    D = 1,
                    h = 0,
                    m = 0,
                    s = 0,
                    ms = 0;
            reg.ExtractPatterns(val);
            foreach(var v in reg.ExtractPatterns(val))
            {
                // Keys other than the seven constants are ignored; a value that is not an integer
                // makes int.Parse throw, and out-of-range parts make the DateTime constructor
                // throw.
                switch(v.Key)
                {
                    case YEAR:
                         Y = int.Parse(v.Value);
                        break;
                    case MONTH:
                        M = int.Parse(v.Value);
                        break;
                    case DAY:
                        D = int.Parse(v.Value);
                        break;
                    case HOUR:
                        h = int.Parse(v.Value);
                        break;
                    case MINUTE:
                        m = int.Parse(v.Value);
                        break;
                    case SECOND:
                        s = int.Parse(v.Value);
                        break;
                    case MILLISECOND:
                        ms = int.Parse(v.Value);
                        break;
                }
            }

            return new DateTime(Y, M, D, h, m, s, ms);
        }

        /// <summary>
        /// Never returns null: failures surface as exceptions from ExtractDateTime.
        /// </summary>
        public DateTime? parseDateTime(string s)
        {
            return ExtractDateTime(s);
        }
    }
}
