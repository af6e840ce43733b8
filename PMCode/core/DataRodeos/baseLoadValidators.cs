/*
 * Checks parsed CSV lines held as field-to-value dictionaries. IsEqualLineValidator compares one
 * field against a list of values and acts as an allow or deny rule.
 */
using System.Collections.Generic;

namespace PMCode.core.DataRodeos
{
    public interface ILineValidator
    {
        bool Validate(Dictionary<string, string> line);
    }

    public abstract class baseLineValidator : ILineValidator
    {
        public abstract bool Validate(Dictionary<string, string> line);
    }

    public class IsEqualLineValidator : baseLineValidator
    {
        public bool EqualsValidated { get;  set; }
        public string Field { get; set; }
        public string[] Values { get; set; }

        /// <summary>
        /// Any match returns EqualsValidated, while an absent field or no match returns its
        /// negation, so with EqualsValidated false the listed values reject the line.
        /// </summary>
        public override bool Validate(Dictionary<string, string> line)
        {
            if(line.ContainsKey(this.Field))
            {
                foreach(string f in this.Values)
                {
                    if (line[this.Field] == f)
                        return this.EqualsValidated;
                }
            }

            return !this.EqualsValidated;
        }
    }
}
