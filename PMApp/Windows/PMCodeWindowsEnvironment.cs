/*
 * Windows environment that registers itself as the default on construction and pumps pending UI
 * events through ThreadingHelper.
 */
using PMCode.core;
using Telvatia.Utils;

namespace PMApp.Windows
{
    public class PMCodeWindowsEnvironment : PMCodeEnvironment
    {
        public PMCodeWindowsEnvironment()
        {
            DefaultEnvironment = this;
        }
        public override void DoEvents() {
            ThreadingHelper.DoEvents();
        }
    }
}
