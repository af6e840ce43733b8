/*
 * The program's log factory: the user picks log files, and getLog loads each one with the
 * project's loaders, a ';' CSV with its .mcs column map (beside it, same name) through
 * PALIASuiteCSVFactory, any other file as the eCSV the program saves through EventCSVLog. Files
 * that cannot be read give no log.
 */
using PMCode.log;
using PMCode.log.factories;
using Telvatia.Portable.Choreography;
using Telvatia.Windows.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace telvatia.pmapp.services.factories
{
    public class PMAppLogFileFactory : PMAppVisualFactory
    {
        public const string LogFilesFilter = "Logs (*.csv;*.ecsv)|*.csv;*.ecsv|All files (*.*)|*.*";

        private readonly StackPanel vis = new StackPanel();
        private readonly TextBlock tbFiles = new TextBlock { TextWrapping = TextWrapping.Wrap };

        /// <summary>
        /// The files picked last; getLog reads them again on every call.
        /// </summary>
        public string[] Files { get; set; } = new string[0];

        public PMAppLogFileFactory()
        {
            var bOpen = new Button { Content = "Open log...", Margin = new Thickness(2) };
            bOpen.Click += (s, e) =>
            {
                var dlg = FileHelper.FullOpenFileDialogo(LogFilesFilter);
                if (dlg != null)
                {
                    Files = new[] { dlg.FileName };
                    tbFiles.Text = string.Join("\n", Files.Select(Path.GetFileName));
                }
            };
            vis.Children.Add(bOpen);
            vis.Children.Add(tbFiles);
        }

        public override UIElement getVisual()
        {
            return vis;
        }

        [PublicMethod]
        public override IEnumerable<IPMLog> getLog()
        {
            return Files.Select(Load).Where(l => l != null).ToList();
        }

        public static IPMLog Load(string file)
        {
            IPMLog log = File.Exists(Path.ChangeExtension(file, ".mcs"))
                ? new PALIASuiteCSVFactory(file)
                : new EventCSVLog().LoadCSV(file);
            if (log != null)
                log.CorpusId = Path.GetFileNameWithoutExtension(file);
            return log;
        }
    }
}
