/*
 * Supplies the application's icons as WPF images loaded from PNG files embedded in an assembly.
 * Each static property calls GetImage, which builds a resource path under BasePath and hands it to
 * LoadBitmapFromResource; that method turns the path into a pack URI naming the assembly. Nothing
 * is cached, so every property read creates a fresh BitmapImage, and any failure while loading
 * gives null instead of an exception.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace telvatia.pmapp.core.pmlog.layouts.Images
{
    public class PaliaSuitePMAppImages
    {

        /// <summary>
        /// Relative folder inside the assembly's resources, with no leading slash and a trailing
        /// one, so the icon name can be appended directly.
        /// </summary>
        private static string BasePath = "core/pmlog/layouts/Images/";

        /// <summary>
        /// Every read of a property like this one loads a new image; keep the result if it is
        /// needed more than once.
        /// </summary>
        public static BitmapImage ArrowHeadDown => GetImage("ArrowHeadDown");
        public static BitmapImage ArrowHeadLeft => GetImage("ArrowHeadLeft");
        public static BitmapImage ArrowHeadRight => GetImage("ArrowHeadRight");
        public static BitmapImage ArrowHeadTop => GetImage("ArrowHeadTop");
        public static BitmapImage Close => GetImage("Close");
        public static BitmapImage Copy => GetImage("Copy");
        public static BitmapImage Corpus => GetImage("Corpus");
        public static BitmapImage Enhancement => GetImage("Enhancement");
        public static BitmapImage Filters => GetImage("Filters");
        public static BitmapImage Help => GetImage("Help");
        public static BitmapImage Maximize => GetImage("Maximize");
        public static BitmapImage Minimize => GetImage("Minimize");
        public static BitmapImage Picture => GetImage("Picture");
        public static BitmapImage Play => GetImage("Play");
        public static BitmapImage Save => GetImage("Save");
        public static BitmapImage Settings => GetImage("Settings");
        public static BitmapImage Statistics => GetImage("Statistics");
        public static BitmapImage TracesList => GetImage("TracesList");
        public static BitmapImage ZoomIn => GetImage("ZoomIn");
        public static BitmapImage ZoomOut => GetImage("ZoomOut");

        private static BitmapImage GetImage(string image)
        {
            try
            {
                return LoadBitmapFromResource(BasePath + image + ".png");
            }
            catch
            {
                // Any loading error becomes null, so callers must be ready for a missing icon.
                return null;
            }
        }

        public static BitmapImage LoadBitmapFromResource(string pathInApplication, Assembly assembly = null)
        {
            if (assembly == null)
            {
                // GetCallingAssembly gives the assembly of the method that called this one, so
                // resources are looked up there when no assembly is passed.
                assembly = Assembly.GetCallingAssembly();
            }

            // Drops one leading slash so the path joins cleanly after "component/"; an empty path
            // throws here because index 0 does not exist.
            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }
            return new BitmapImage(new Uri(@"pack://application:,,,/" + assembly.GetName().Name + ";component/" + pathInApplication, UriKind.Absolute));
        }
    }
}
