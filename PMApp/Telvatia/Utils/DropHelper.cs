/*
 * Accepts files dropped on a WPF element and raises OnDrop; the static helpers read the dropped
 * file paths.
 */
using System;
using System.Linq;
using System.Windows;

namespace Telvatia.Utils
{
    public class DropHelper
    {
        public event DragEventHandler OnDrop;

        public DropHelper(UIElement element)
        {
            element.AllowDrop = true;
            element.Drop += (sender, e) => OnDrop?.Invoke(sender, e);
        }

        /// <summary>
        /// The dropped file paths, or null when the drop holds no files.
        /// </summary>
        public static string[] getFile(IDataObject data)
        {
            return data.GetDataPresent(DataFormats.FileDrop) ? (string[])data.GetData(DataFormats.FileDrop) : null;
        }

        /// <summary>
        /// The dropped files whose name ends with ext (case ignored), or null when the drop holds no files.
        /// </summary>
        public static string[] CapturaFicherosporExtension(IDataObject data, string ext)
        {
            return getFile(data)?.Where(f => f.EndsWith(ext, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}
