/*
 * Two keyed view collections, each exposed as a visual. One stores process models, both iTPAModel
 * and TPATemplate, with their viewers under string IDs and tracks the selected viewer. The other
 * stores arbitrary UI elements and their headers under string IDs.
 */
using PMCode.models;
using System.Collections.Generic;
using System.Windows;

namespace telvatia.pmapp
{

    public interface ITPACollectionView : IVisual
    {
        void Clear();
        void ShowITPA(string id, iTPAModel tpa);
        iTPAModel getITPAModel(string id);
        void ShowTPA(string id, PMCode.models.tpa.TPATemplate tpa);
        PMCode.models.tpa.TPATemplate getTemplate(string id);
        
        PMCode.view.tpa.TPAViewer getView(string id);
        IEnumerable<PMCode.view.tpa.TPAViewer> getViews();
        PMCode.view.tpa.TPAViewer getSelected();

    }

    public interface IUIElementCollectionView : IVisual
    {
        void Clear();
        void setUIElementView(string id, UIElement el);
        UIElement getUIElementView(string id);
        UIElement getUIElementHeader(string id);
    }
}
