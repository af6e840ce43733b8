/*
 * Lists sample identifiers one page at a time, either for every trace in a model's associated log
 * or for the distinct samples that executed one selected transition, and shows a summary of a
 * sample picked from the list. ShowTraces and ShowTransitions choose the mode, remember the model
 * and transition, reset paging and fill the list. After that, the page buttons and the page box
 * move ActualPage and call RefreshPageData, which re-runs the listing for the remembered mode.
 * Each listing sets TotalNumberOfSamples, whose setter derives TotalPages, so the page bounds
 * follow the last listing.
 */
using PMCode.view.tpa;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Visual.Utils.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace telvatia.pmapp.visual.panels
{
    /// <summary>
    /// Lógica de interacción para TracesViewTPAModel.xaml
    /// </summary>
    public partial class TracesViewTPAModel : UserControl
    {

        /// <summary>
        /// Resolved from the current choreography environment on every access, so it reflects
        /// whichever environment is current at that moment.
        /// </summary>
        protected Telvatia.Windows.BasicServices.Choreography.ServicesProxy.ChoreographyServicesProxy proxy
        {
            get
            {
                return Telvatia.Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment
                    .getCurrentEnvironment<Telvatia.Windows.BasicServices.Choreography.StandardChoreographyEnvironment>()
                    .ServicesProxy;
            }
            
        }

        /// <summary>
        /// Registered without metadata, so each one starts at its type's default until
        /// InitializePagination sets it in the constructor.
        /// </summary>
        public static readonly DependencyProperty ActualPageProperty = DependencyProperty.Register("ActualPage", typeof(int), typeof(TracesViewTPAModel));
        public static readonly DependencyProperty TotalPagesProperty = DependencyProperty.Register("TotalPages", typeof(long), typeof(TracesViewTPAModel));
        public static readonly DependencyProperty TotalNumberOfSamplesProperty = DependencyProperty.Register("TotalNumberOfSamples", typeof(long), typeof(TracesViewTPAModel));
        public static readonly DependencyProperty NumberOfSamplesInPageProperty = DependencyProperty.Register("NumberOfSamplesInPage", typeof(int), typeof(TracesViewTPAModel));

        /// <summary>
        /// Read on each listing. Changing it does not re-list by itself: the new order applies from
        /// the next ShowTraces, ShowTransitions or page change.
        /// </summary>
        public TracesOrderMethod OrderMethod { get; set; } = TracesOrderMethod.None;


        public TracesViewTPAModel()
        {
            InitializeComponent();
            // Binding against itself lets bindings in the control's markup resolve against these
            // pagination properties.
            this.DataContext = this;
            InitializePagination();
        }

        /// <summary>
        /// Order matters here. The page length is set before TotalNumberOfSamples, because that
        /// setter divides by it. Setting the count to 0 then recomputes TotalPages as Max(1, 19 /
        /// 20) = 1 with the default length.
        /// </summary>
        private void InitializePagination(int pageLength = 20)
        {
            this.NumberOfSamplesInPage = pageLength;
            this.TotalPages = 1;
            this.ActualPage = 1;
            this.TotalNumberOfSamples = 0;
        }

        public int ActualPage
        {
            get { return (int)this.GetValue(ActualPageProperty); }
            set { 
                this.SetValue(ActualPageProperty, value); 
            }
        }


        public long TotalPages
        {
            get { return (long)this.GetValue(TotalPagesProperty); }
            set { this.SetValue(TotalPagesProperty, value); }
        }



        public long TotalNumberOfSamples
        {
            get { return (long)this.GetValue(TotalNumberOfSamplesProperty); }
            set
            {
                this.SetValue(TotalNumberOfSamplesProperty, value);
                // Ceiling division with a floor of one page: 45 samples at 20 per page gives (45 +
                // 19) / 20 = 3 pages, and 0 samples gives Max(1, 0) = 1. Only this setter
                // recomputes it, so a value stored through SetValue or a binding leaves TotalPages
                // unchanged.
                this.TotalPages = Math.Max(1, (this.TotalNumberOfSamples + this.NumberOfSamplesInPage - 1) / this.NumberOfSamplesInPage);
            }
        }

        public int NumberOfSamplesInPage
        {
            get { return (int)this.GetValue(NumberOfSamplesInPageProperty); }
            set { this.SetValue(NumberOfSamplesInPageProperty, value); }
        }

        /// <summary>
        /// Selects which listing RefreshPageData repeats. LastTransition and LastVisualizedModel
        /// hold that listing's inputs between page changes.
        /// </summary>
        private TracesViewState ActualState = TracesViewState.Full;
        private ValdeLio.Common.TPAControl.VisualElements.Transicion LastTransition = null;
        private PMCode.models.iTPAModel LastVisualizedModel = null;

        /// <summary>
        /// Full pages through every trace of the model's log. Transition pages through the samples
        /// that executed the remembered transition.
        /// </summary>
        public enum TracesViewState
        {
            Full,
            Transition
        }

        /// <summary>
        /// With a transition, it becomes the only selected one, and paging restarts at page 1
        /// before the list is filled.
        /// </summary>
        public void ShowTransitions(TPAViewerEngine tve, ValdeLio.Common.TPAControl.VisualElements.Transicion e)
        {
            this.ActualState = TracesViewState.Transition;
            if (e != null)
            {
                tve.DeselectAllTransitions();
                e.Selecciona(true);
                InvokeHelper.InvokeAction(() => {

                    var model = tve.getITPAModel();
                    this.InitializePagination();
                    LastVisualizedModel = model;
                    LastTransition = e;
                    ListTransitions(model, e);

                });

            }
            else
            {
                // Clearing the remembered model makes ShowTraces reload even for the same model,
                // and the null sender passes its focus check. ShowTraces then switches ActualState
                // back to Full.
                this.LastVisualizedModel = null;
                ShowTraces(tve,null);
            }
        }

        /// <summary>
        /// Transition mode counts each sample once even if it executed the transition several
        /// times, both for the page contents and for TotalNumberOfSamples, so the page bounds match
        /// what is listed.
        /// </summary>
        private void ListTransitions(PMCode.models.iTPAModel itpa, ValdeLio.Common.TPAControl.VisualElements.Transicion e)
        {
            List<string> source = new List<string>();
            
            var tmplTransition = itpa.getTPATemplate().FindNodeTransitionbyId(e.ID);

            switch (this.OrderMethod)
            {
                case TracesOrderMethod.None:
                    // Page N skips (N - 1) * page length items. For example, page 3 at 20 per page
                    // skips 40 and takes items 41 to 60 of the distinct ids, in the order the
                    // executions come.
                    source = itpa.getTransitionsExecutions(tmplTransition.Id)
                                    .Select(ex => ex.SampleId)
                                    .Distinct()
                                    .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                    .Take(this.NumberOfSamplesInPage)
                                    .ToList();
                    break;
                case TracesOrderMethod.Alphabetically:
                    source = itpa.getTransitionsExecutions(tmplTransition.Id)
                                    .Select(ex => ex.SampleId)
                                    .Distinct()
                                    .OrderBy(t => t)
                                    .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                    .Take(this.NumberOfSamplesInPage)
                                    .ToList();
                    break;

                case TracesOrderMethod.Numerically:
                    // Ids are parsed as integers and sorted numerically, so 9 comes before 10,
                    // whereas the alphabetical case puts "10" before "9". Every SampleId must
                    // parse as an int here, or int.Parse throws.
                    source = itpa.getTransitionsExecutions(tmplTransition.Id)
                                    .Select(ex => ex.SampleId)
                                    .Distinct()
                                    .OrderBy(t => int.Parse(t))
                                    .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                    .Take(this.NumberOfSamplesInPage)
                                    .ToList();
                    break;
            }
            
            // The source swap and the count update sit between BeginInit and EndInit, so the list
            // takes them as one batch. Setting the count also recomputes TotalPages.
            this.lIds.BeginInit();
            this.lIds.ItemsSource = source;
            this.TotalNumberOfSamples = itpa.getTransitionsExecutions(tmplTransition.Id)
                                                                        .Select(ex => ex.SampleId)
                                                                        .Distinct()
                                                                        .Count();
            this.lIds.EndInit();
        }

        /// <summary>
        /// A null sender counts as focused, so calls from code always go ahead, while a UI sender
        /// only triggers a reload when it has focus. The model is re-listed and paging reset only
        /// when its Name differs from the remembered one, so repeated calls for the same model keep
        /// the current page. A null engine clears the list and the pagination.
        /// </summary>
        public void ShowTraces(TPAViewerEngine tve, UIElement sender)
        {
            this.ActualState = TracesViewState.Full;
            InvokeHelper.InvokeAction(() =>
            {
                if (sender?.IsFocused ?? true)
                {
                    if (tve != null)
                    {
                        tve.DeselectAllTransitions();

                        PMCode.models.iTPAModel itpa = tve.getITPAModel();

                        if (itpa != null )
                        {
                            if (this.LastVisualizedModel == null || this.LastVisualizedModel.Name != itpa.Name || this.LastTransition != null)
                            {
                                this.LastVisualizedModel = itpa;
                                this.LastTransition = null;
                                this.InitializePagination();
                                ListiTraces(itpa);
                            }
                        }
                    }
                    else
                    {
                        this.LastVisualizedModel = null;
                        ListiTraces(null);
                    }

                }
            });
        }

         /// <summary>
         /// Full mode lists every trace of the model's log without removing duplicate sample ids,
         /// and counts all traces for TotalNumberOfSamples. When the log is null or empty, the list
         /// is emptied but the sample count is left as it was. A null model resets pagination and
         /// empties the list.
         /// </summary>
         private void ListiTraces(PMCode.models.iTPAModel itpa)
        {
            InvokeHelper.InvokeAction(
            () =>
            {
                if (itpa != null)
                {
                    lIds.BeginInit();
                    List<string> source = new List<string>();
                    PMCode.log.IPMLog log = itpa.getAssociatedLog();

                    if (log != null && log.Count() > 0)
                    {
                        switch (this.OrderMethod)
                        {
                            case TracesOrderMethod.None:
                                source = log.IterateTraces()
                                            .Select(ex => ex.SampleId)
                                            .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                            .Take(this.NumberOfSamplesInPage)
                                            .ToList();
                                break;

                            case TracesOrderMethod.Alphabetically:
                                source = log.IterateTraces()
                                            .Select(ex => ex.SampleId)
                                            .OrderBy(t => t)
                                            .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                            .Take(this.NumberOfSamplesInPage)
                                            .ToList();
                                break;

                            case TracesOrderMethod.Numerically:
                                source = log.IterateTraces()
                                            .Select(ex => ex.SampleId)
                                            .OrderBy(t => int.Parse(t))
                                            .Skip(this.NumberOfSamplesInPage * (this.ActualPage - 1))
                                            .Take(this.NumberOfSamplesInPage)
                                            .ToList();
                                break;
                        }
                        this.TotalNumberOfSamples = log.IterateTraces().Count();
                    }
                    lIds.ItemsSource = source;
                    lIds.EndInit();
                }
                else
                {
                    this.InitializePagination();
                    lIds.BeginInit();
                    lIds.ItemsSource = new List<string>();
                    lIds.EndInit();

                }
            });
        }

        /// <summary>
        /// Moves back one page only while the page stays inside 1..TotalPages, then re-runs the
        /// listing for the current mode.
        /// </summary>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (this.ActualPage > 1) {
                this.ActualPage--;
                this.RefreshPageData();
            }
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (this.ActualPage < this.TotalPages)
            {
                this.ActualPage++;
                this.RefreshPageData();
            }
        }

        /// <summary>
        /// Uses the remembered model and transition rather than asking the engine again, so paging
        /// moves through the data that was last shown.
        /// </summary>
        private void RefreshPageData()
        {
            switch (ActualState)
            {
                case TracesViewState.Full:
                    this.ListiTraces(this.LastVisualizedModel);
                    break;
                case TracesViewState.Transition:
                    this.ListTransitions(this.LastVisualizedModel, this.LastTransition);
                    break;
            }
        }

        /// <summary>
        /// Accepts a typed page only if it parses, lies in 1..TotalPages and differs from the
        /// current page. Anything else, including the current page, rewrites the box with
        /// ActualPage and puts the caret at the end so typing carries on from there. For example,
        /// with 3 pages, typing 5 reverts the box to the current page number.
        /// </summary>
        private void tbActualPage_TextChanged(object sender, TextChangedEventArgs e)
        {
            int result;
            if (int.TryParse(this.tbActualPage.Text, out result))
            {
                if (result > 0 && result <= this.TotalPages && this.ActualPage != result) {
                    this.ActualPage = result;
                    this.RefreshPageData();
                    return;
                }
            }

            this.tbActualPage.Text = this.ActualPage.ToString();
            this.tbActualPage.CaretIndex = this.tbActualPage.Text.Length;
        }

        /// <summary>
        /// GetSampleTextualInfo returns null when an external summary service has already displayed
        /// the sample, so a message box only appears for the local fallback text.
        /// </summary>
        private void lIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lIds.SelectedItem != null)
            {
                var s = GetSampleTextualInfo(lIds.SelectedValue.ToString());
                if (s is not null)
                {
                    MessageBox.Show(s);
                }
                
            }
        }

        /// <summary>
        /// When an IVisualPatientSumary proxy is available, the sample is handed to it and null is
        /// returned. Otherwise, the first trace in the remembered model's log whose SampleId
        /// matches is rendered with ToTimeString. With no model or an empty log, the result is an
        /// empty string.
        /// </summary>
        private string GetSampleTextualInfo(string sampleId)
        {
            var proxy = new Telvatia.Windows.BasicServices.Choreography.ServicesProxy.SingletonProxy<IVisualPatientSumary>(false);
            if (proxy.Proxy != null)
            {
                proxy.Proxy?.ShowPatientSummary(sampleId);
                return null;
            }
            else
            {

                string data = "";
                if (this.LastVisualizedModel is not null)
                {
                    var l = this.LastVisualizedModel.getAssociatedLog();
                    if (l is not null && l.IterateTraces().Count() > 0)
                    {
                        data = l.IterateTraces().FirstOrDefault(s => s.SampleId == sampleId).ToTimeString();
                    }
                }

                return data;
            }

        }
    }
}
