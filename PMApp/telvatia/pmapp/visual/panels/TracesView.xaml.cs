/*
 * Shows a paged list of sample ids in two modes: every trace of the focused model, or the distinct
 * samples that executed a clicked transition. The Last* fields and ActualState remember what is
 * listed, so the page buttons and page box can rebuild the current page through RefreshPageData.
 * Each new source resets paging to page 1. The list work runs through InvokeHelper at DataBind
 * priority. Picking an id either hands it to an IVisualPatientSumary service or shows the trace's
 * time text in a message box.
 */
using PMCode.log;
using PMCode.models.tpa;
using PMCode.models;
using PMCode.view.tpa;
using Telvatia.Portable.Choreography;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.panels
{
    public partial class TracesView : UserControl
    {
        /// <summary>
        /// Looked up again from the current choreography environment each time it is read.
        /// </summary>
        protected Telvatia.Windows.BasicServices.Choreography.ServicesProxy.ChoreographyServicesProxy proxy { get => Telvatia.Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<Telvatia.Windows.BasicServices.Choreography.StandardChoreographyEnvironment>().ServicesProxy; }
        public TracesView()
        {
            InitializeComponent();
            DataContext = this;
            InitializePagination();
        }

        /// <summary>
        /// Defaults to 20 ids per page and resets to page 1 of 1 with no samples;
        /// NumberOfSamplesInPage is set first because the TotalNumberOfSamples setter divides by
        /// it.
        /// </summary>
        void InitializePagination(int pageLength = 20)
        {
            NumberOfSamplesInPage = pageLength;
            TotalPages = 1;
            ActualPage = 1;
            TotalNumberOfSamples = 0;
        }

        /// <summary>
        /// Registered without metadata, so each value starts at 0 until InitializePagination runs
        /// in the constructor.
        /// </summary>
        public static readonly DependencyProperty ActualPageProperty = DependencyProperty.Register("ActualPage", typeof(int), typeof(TracesView));

        public static readonly DependencyProperty TotalPagesProperty = DependencyProperty.Register("TotalPages", typeof(long), typeof(TracesView));
        public static readonly DependencyProperty TotalNumberOfSamplesProperty = DependencyProperty.Register("TotalNumberOfSamples", typeof(long), typeof(TracesView));
        public static readonly DependencyProperty NumberOfSamplesInPageProperty = DependencyProperty.Register("NumberOfSamplesInPage", typeof(int), typeof(TracesView));
        public int ActualPage
        {
            get { return (int)GetValue(ActualPageProperty); }
            set { SetValue(ActualPageProperty, value); }
        }
        public long TotalPages
        {
            get { return (long)GetValue(TotalPagesProperty); }
            set { SetValue(TotalPagesProperty, value); }
        }
        public long TotalNumberOfSamples
        {
            get { return (long)GetValue(TotalNumberOfSamplesProperty); }
            set
            {
                SetValue(TotalNumberOfSamplesProperty, value);
                // Rounds up to whole pages with at least one: 45 samples at 20 per page gives (45
                // + 19) / 20 = 3, while 0 samples gives 0 and becomes 1. Only this setter updates
                // TotalPages.
                TotalPages = Math.Max(1, (TotalNumberOfSamples + NumberOfSamplesInPage - 1) / NumberOfSamplesInPage);
            }
        }
        public int NumberOfSamplesInPage
        {
            get { return (int)GetValue(NumberOfSamplesInPageProperty); }
            set { SetValue(NumberOfSamplesInPageProperty, value); }
        }

        /// <summary>
        /// Picks which list RefreshPageData rebuilds when the page changes.
        /// </summary>
        TracesViewState ActualState = TracesViewState.Full;
        Transicion LastTransition = null;
        iTPAModel LastVisualizedModel = null;
        InferredTPA LastVisualizedTPA = null;

        public enum TracesViewState { Full, Transition }

        /// <summary>
        /// The mode switches even for null. For a transition, selection moves to it alone, then the
        /// template is rebuilt as an InferredTPA and remembered along with the transition, and page
        /// 1 is listed. For null, clearing LastVisualizedTPA makes ShowTraces's name check rebuild
        /// the template-based list.
        /// </summary>
        public void ShowTransitions(TPAViewerEngine tve, Transicion e)
        {
            ActualState = TracesViewState.Transition;
            if (e != null)
            {
                tve.DeselectAllTransitions();
                e.Selecciona();
                Telvatia.Windows.Visual.Utils.WPF.InvokeHelper.InvokeAction(
                    () =>
                    {
                        InferredTPA itpa = new InferredTPA(tve.getTemplate());
                        InitializePagination();
                        LastVisualizedTPA = itpa;
                        LastTransition = e;
                        ListTransitions(itpa, e);
                    }, DispatcherPriority.DataBind);
            }
            else
            {
                LastVisualizedTPA = null;
                ShowTraces(tve, null);
            }
        }

        /// <summary>
        /// Finds the clicked transition in the model by ID, takes the distinct sampleIds of its
        /// executions and keeps one page of them; page 3 at 20 per page skips 40 and takes 20. The
        /// page count comes from the number of executions. BeginInit and EndInit batch the list
        /// update.
        /// </summary>
        void ListTransitions(InferredTPA itpa, Transicion e)
        {
            List<string> traces = new List<string>();

            var TransitionInTPA = itpa.data.FindNodeTransitionbyId(e.ID);
            var InferedTransition = new InferredTPA.InferredNodeTransitionSkin(TransitionInTPA);
            traces = InferedTransition.stats.executions.Select(ex => ex.sampleId).Distinct().
                Skip(NumberOfSamplesInPage * (ActualPage - 1)).Take(NumberOfSamplesInPage).ToList();

            lIds.BeginInit();
            lIds.ItemsSource = traces;
            TotalNumberOfSamples = InferedTransition.stats.executions.Count;
            lIds.EndInit();
        }

        /// <summary>
        /// A null sender counts as focused, and an unfocused sender changes nothing. A viewer with
        /// an iTPAModel lists that model's log, and otherwise its template is rebuilt as an
        /// InferredTPA. The name comparison keeps the current page when the same model is focused
        /// again, unless a transition's traces were listed. A null engine empties the list.
        /// </summary>
        public void ShowTraces(TPAViewerEngine tve, UIElement sender)
        {
            ActualState = TracesViewState.Full;
            Telvatia.Windows.Visual.Utils.WPF.InvokeHelper.InvokeAction(
                    () =>
                    {
                        {
                            if (sender?.IsFocused ?? true)
                            {
                                if (tve != null)
                                {
                                    tve.DeselectAllTransitions();
                                    var itpa = tve.getITPAModel();
                                    if (itpa != null)
                                    {
                                        if (LastVisualizedModel == null || LastVisualizedModel.Name != itpa.Name || LastTransition != null)
                                        {
                                            LastVisualizedModel = itpa;
                                            LastVisualizedTPA = null;
                                            LastTransition = null;
                                            InitializePagination();
                                            ListiTraces(itpa);
                                        }
                                    }
                                    else
                                    {
                                        var tpa = new InferredTPA(tve.getTemplate());

                                        if (LastVisualizedTPA == null || LastVisualizedTPA.Name != tpa.Name || LastTransition != null)
                                        {
                                            LastVisualizedTPA = tpa;
                                            LastVisualizedModel = null;
                                            LastTransition = null;
                                            InitializePagination();
                                            ListTraces(tpa);
                                        }
                                    }
                                }
                                else
                                {
                                    LastVisualizedTPA = null;
                                    LastVisualizedModel = null;
                                    ListTraces(null);
                                }
                            }
                        }

                    }, DispatcherPriority.DataBind);

        }
        /// <summary>
        /// With a non-empty log, the total comes from the log count and one page of SampleIds is
        /// listed. An empty log gives an empty list and leaves the total unchanged. A null model
        /// resets paging and empties the list.
        /// </summary>
        void ListiTraces(iTPAModel itpa)
        {
            Telvatia.Windows.Visual.Utils.WPF.InvokeHelper.InvokeAction(
            () =>
            {
                if (itpa != null)
                {
                    lIds.BeginInit();

                    List<string> traces = new List<string>();
                    var log = itpa.getAssociatedLog();
                    if (log is not null && log is not null && log.Count() > 0)
                    {
                        TotalNumberOfSamples = log.Count();
                        traces = log.IterateTraces().Skip(NumberOfSamplesInPage * (ActualPage - 1)).Take(NumberOfSamplesInPage).Select(t => t.SampleId).ToList();
                    }

                    lIds.ItemsSource = traces;
                    lIds.EndInit();
                }
                else
                {
                    InitializePagination();
                    lIds.BeginInit();

                    List<string> traces = new List<string>();
                    lIds.ItemsSource = traces;
                    lIds.EndInit();
                }
            }
                , DispatcherPriority.DataBind);
        }
        /// <summary>
        /// Same paging as ListiTraces but over AssociatedPMLog.Value; IterateTraces is enumerated
        /// again for the check, the count and the page.
        /// </summary>
        void ListTraces(InferredTPA itpa)
        {
            Telvatia.Windows.Visual.Utils.WPF.InvokeHelper.InvokeAction(
            () =>
            {
                if (itpa != null)
                {
                    lIds.BeginInit();

                    List<string> traces = new List<string>();

                    if (itpa.AssociatedPMLog is not null && itpa.AssociatedPMLog.Value is not null && itpa.AssociatedPMLog.Value.IterateTraces().Count() > 0)
                    {
                        TotalNumberOfSamples = itpa.AssociatedPMLog.Value.IterateTraces().Count();
                        traces = itpa.AssociatedPMLog.Value.IterateTraces().Skip(NumberOfSamplesInPage * (ActualPage - 1)).Take(NumberOfSamplesInPage).Select(t => t.SampleId).ToList();
                    }

                    lIds.ItemsSource = traces;
                    lIds.EndInit();
                }
                else
                {
                    InitializePagination();
                    lIds.BeginInit();

                    List<string> traces = new List<string>();
                    lIds.ItemsSource = traces;
                    lIds.EndInit();
                }
            }
                , DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Stops at page 1; otherwise moves back one page and relists.
        /// </summary>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (ActualPage > 1)
            {
                ActualPage--;
                RefreshPageData();
            }
        }

        /// <summary>
        /// Stops at TotalPages; otherwise moves forward one page and relists.
        /// </summary>
        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (ActualPage < TotalPages)
            {
                ActualPage++;
                RefreshPageData();
            }
        }

        /// <summary>
        /// Full mode relists the listed model's log, or else LastVisualizedTPA, and Transition mode
        /// relists LastVisualizedTPA filtered by LastTransition.
        /// </summary>
        void RefreshPageData()
        {
            switch (ActualState)
            {
                case TracesViewState.Full: if (LastVisualizedModel != null) ListiTraces(LastVisualizedModel); else ListTraces(LastVisualizedTPA); break;
                case TracesViewState.Transition: ListTransitions(LastVisualizedTPA, LastTransition); break;
            }
        }

        /// <summary>
        /// Accepts only an integer from 1 to TotalPages that differs from the current page. Any
        /// other text, such as "7" when there are 3 pages, is replaced by the current page number
        /// with the caret at the end.
        /// </summary>
        private void tbActualPage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(tbActualPage.Text, out int page))
            {
                if (page > 0 && page <= TotalPages)
                {
                    if (ActualPage != page)
                    {
                        ActualPage = page;
                        RefreshPageData();
                        return;
                    }
                }
            }
            tbActualPage.Text = ActualPage.ToString();
            tbActualPage.CaretIndex = tbActualPage.Text.Length;
        }

        /// <summary>
        /// With no SelectedValuePath, SelectedValue is the id string itself.
        /// </summary>
        private void lIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lIds.SelectedItem != null)
            {
                string info = GetSampleTextualInfo(lIds.SelectedValue.ToString());
                if (info != "") MessageBox.Show(info);
            }
        }

        /// <summary>
        /// When an IVisualPatientSumary service is reachable, it is asked to show the summary and
        /// an empty string is returned. Otherwise the id's trace is looked up in
        /// LastVisualizedTPA's log and its time text is returned, or an empty string when no TPA,
        /// log or trace of that id is held.
        /// </summary>
        string GetSampleTextualInfo(string sampleId)
        {
            var proxy = new Telvatia.Windows.BasicServices.Choreography.ServicesProxy.SingletonProxy<IVisualPatientSumary>(false);
            if (proxy.Proxy != null)
            {
                proxy.Proxy?.ShowPatientSummary(sampleId);
                return "";
            }
            else
            {
                string info = "";

                if (LastVisualizedTPA != null)
                {
                    if (LastVisualizedTPA.AssociatedPMLog is not null && LastVisualizedTPA.AssociatedPMLog.Value is not null && LastVisualizedTPA.AssociatedPMLog.Value.IterateTraces().Count() > 0)
                        info = LastVisualizedTPA.AssociatedPMLog.Value.IterateTraces().FirstOrDefault(s => s.SampleId == sampleId)?.ToTimeString() ?? "";
                }

                return info;
            }



        }
    }
}
