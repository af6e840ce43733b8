/*
 * Declares an empty class with no members or behaviour.
 */
namespace Telvatia.Utils
{
    public class ConfigurationHelper
    {
    }
}
