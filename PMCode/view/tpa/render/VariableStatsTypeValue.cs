using System;

namespace PMCode.view.tpa.render
{
    /// <summary>
    /// Type of stats for a variable
    /// </summary>
    public enum VariableStatsTypeValue
    {
        /// <summary>
        /// The value is the average of the value along the projection and the selected traces
        /// </summary>
        Average,
        /// <summary>
        /// The Value is the sum of all the used values
        /// </summary>
        Aggregated,
        /// <summary>
        /// The value is a length of trace lenght projection and selected
        /// </summary>
        Number
    }
}
