/*
 * Visual panel contract that shows a summary for the given patient id.
 */
namespace telvatia.pmapp
{
    /// <summary>
    /// This particular type of panel can show or not a patient summary
    /// </summary>
    public interface IVisualPatientSumary : IVisual
    {
        void ShowPatientSummary(string id);
    }
}
