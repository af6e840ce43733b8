/*
 * UI-content contract for a layout that registers named visual services and action buttons, each
 * button keyed by id and tied to an Action.
 */
using telvatia.pmapp.visual;
using System;

namespace telvatia.pmapp.core.pmlog.layouts
{
    /// <summary>
    /// This interface should be independent of the concrete rendering library, its related to the UI contents not to the UI itself
    /// </summary>
    public interface IPMAppLayout : IVisual
    {
        void AddPMAppService(string name, PMAppVisualService srv);
        void AddActionButton(string id, Action act);
    }
}
