namespace Telvatia.Utils.Combinatorics
{
    /// <summary>
    /// Specifies the type of Combinations to iterate over.
    /// </summary>
    public enum GenerateOption
    {
        /// <summary>
        /// Generate combinations without repetition. 
        /// For example: (1,1,2),(1,2,2) would be valid combinations from a collection {1,1,2,2}.
        /// But (1,1,2),(1,1,2) would not be valid since it would be a repetition.
        /// </summary>
        WithoutRepetition = 0,
        /// <summary>
        /// Generate combinations with repetition. For example: (1,1,2),(1,2,2) 
        /// would be valid combinations from a collection {1,1,2,2}. And (1,1,2),(1,1,2) would
        /// also be valid since it's a combination with repetition.
        /// </summary>
        WithRepetition = 1
    }
}
