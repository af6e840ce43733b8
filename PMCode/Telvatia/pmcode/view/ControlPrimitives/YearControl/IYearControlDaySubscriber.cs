/*
 * Callback contract for receiving the DateTime of a clicked day.
 */
using System;

namespace Telvatia.pmcode.view.ControlPrimitives.YearControl
{
    public interface IYearControlDaySubscriber
    {
        void DayClicked(DateTime day);
    }
}
