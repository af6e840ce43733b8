/*
 * An empty class with only a parameterless constructor and no state.
 */
using PMApp.Windows;

namespace PMCode.Stats
{
    class TStudentTest
    {

        public TStudentTest()
        {

        }

    }
}
