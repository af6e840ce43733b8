/*
 * Delegate signature for handlers asked to show one iTPAModel.
 */
using PMCode.models;

namespace telvatia.pmapp.core.pmlog.layouts
{
    public delegate void ShowTPAEventHandler(iTPAModel tpa);
}
