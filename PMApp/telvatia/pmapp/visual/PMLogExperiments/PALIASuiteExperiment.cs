/*
 * Saves and reopens sets of inferred models as a zip archive whose entries are keyed by model
 * name. SaveExperiment pulls models lazily from LoadfromPMApp, which builds one InferredTPA per
 * viewer of the shared ITPACollectionView on the application dispatcher, and stores each
 * template's data in the zip. ShowExperimentfromFile reads the same archive and asks the
 * collection view to display each template. Both use the "TPAS" entry and binary serialization,
 * which must match for a saved file to reopen.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using Telvatia.Utils;
using Telvatia.Utils.Dictionary;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using System;
using System.Collections.Generic;
using System.Windows;

namespace telvatia.pmapp.visual.PMLogExperiments
{
    public class PALIASuiteExperiment
    {
        private IEnumerable<InferredTPA> LoadfromPMApp()
        {
            Dictionary<string, InferredTPA> res = new Dictionary<string, InferredTPA>();

            SingletonProxy<ITPACollectionView> proxy = new SingletonProxy<ITPACollectionView>();
            var views = proxy.Proxy?.getViews();
            if (views == null)
                yield break;
            foreach (TPAViewer v in views)
            {
                InferredTPA res_i = null;
                // Invoke is synchronous, so res_i is already built when it is yielded on the next
                // line.
                Application.Current.Dispatcher.Invoke(() => { res_i = new InferredTPA(v.tve.getTemplate()); });
                // Lazy iterator: each model is built only when SaveExperiment asks for the next
                // one.
                yield return res_i;
            }
        }

        public void ShowExperimentfromFile(string path)
        {
            SingletonProxy<ITPACollectionView> proxy = new SingletonProxy<ITPACollectionView>();
            DictionaryZip<TPATemplate> zip = new DictionaryZip<TPATemplate>(path, "TPAS");
            zip.Serialization = DictionaryZip<TPATemplate>.SerializationType.Binary;

            foreach (TPATemplate t in zip.Values)
            {
                // With no registered collection view the null-conditional call skips every
                // template, and nothing is shown.
                proxy.Proxy?.ShowTPA(t.Name, t);
            }
        }

        public void SaveExperiment(string path)
        {
            DictionaryZip<TPATemplate> zip = new DictionaryZip<TPATemplate>(path, "TPAS");
            zip.Serialization = DictionaryZip<TPATemplate>.SerializationType.Binary;

            foreach (var tpa in LoadfromPMApp())
            {
                try
                {
                    // The model's Name is the zip key, and the stored value is its template data.
                    zip[tpa.Name] = tpa.data;
                }
                catch (Exception ex)
                {
                    // An error on one model is reported, and the loop carries on with the
                    // remaining models.
                    MessageBox.Show(ex.Message);
                }
            }
        }

    }
}
