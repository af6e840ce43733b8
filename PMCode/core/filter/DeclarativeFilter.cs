using PMCode.filter.core;

namespace PMCode.core.filter
{
    /// <summary>
    /// Ejecuta un filtro desde una representación declarativa en una cadena de texto
    /// </summary>
    public class DeclarativeFilter : PMCode.filter.core.PMLogParallelFilter
    {
        /// <summary>
        /// Adds no members of its own, so all behaviour comes from PMLogParallelFilter as it
        /// stands.
        /// </summary>
        public DeclarativeFilter()
        {

        }
    }
}
