/*
 * Contract for a control whose configuration is read and written as a string.
 */
namespace telvatia.pmapp
{
    public interface IConfigurableControl
    {
        string getConfig();
        void setConfig(string config);
    }

}
