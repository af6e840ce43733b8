/*
 * Exposes one shared Translations object to XAML bindings and lets callers make the bound UI read
 * it again.
 */
using System.Linq;
using System.ComponentModel;
using PMCode.core.localizations;
namespace ValdeLio.Localization
{
    /// <summary>
    /// Load de files of names of variables and idioms, to use it from XAML
    /// </summary>
    public class TranslationsXAMLResource : INotifyPropertyChanged
    {
        public TranslationsXAMLResource() { }

        /// <summary>
        /// Static, so every instance of this class hands out the same Translations object.
        /// </summary>
        private static Translations resourceFile = new Translations();

        public Translations Translations
        {
            get
            {
                return resourceFile;
            }
        }

        /// <summary>
        /// Raising PropertyChanged for "Translations" makes bindings re-read that property.
        /// </summary>
        public void RefreshUI()
        {
            OnPropertyChanged("Translations");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
