/*
 * The Windows-specific choreography environment. Its constructor reads the configuration file
 * named by the ChoreographyConfigurationFile app setting, or built-in defaults, and copies the id,
 * debug mode, method list and declarative services into the inherited fields. Start tunes the
 * thread pool, runs the base start and, when hot loading is on, watches the file so that later
 * saves add, restart or terminate services according to a key-by-key comparison.
 * InitializeServices loads the class-path DLLs before initializing the declarative components. The
 * class also keeps the registry of visual containers, creates per-service sandbox directories and
 * sends work to the WPF dispatcher.
 */
using Newtonsoft.Json.Linq;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.Utils;
using Telvatia.Windows.Utils.Net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telvatia.Windows.Utils.Reflection;

namespace Telvatia.Windows.BasicServices.Choreography
{
    public class WindowsChoreographyEnvironment: StandardChoreographyEnvironment
    {
        /// <summary>
        /// Fallback container used by getVisualContainer, and by services whose named container is
        /// not registered.
        /// </summary>
        public IChoreographyVisualContainer DefaultVisualContainer = null;
        

        public string SandBoxDirectory
        {
            get 
            { 
                return cf.SandBoxDirectory;
            }
        }

        /// <summary>
        /// An unknown name returns the default container, which may be null.
        /// </summary>
        public IChoreographyVisualContainer getVisualContainer(string name)
        {
            if (VisualContainers.ContainsKey(name))
                return VisualContainers[name];
            else
                return DefaultVisualContainer;
        }

        [Obsolete("Use ChoreographyEnvironment.getCurrentChoreographer<T>()")]
        public static WindowsChoreographyEnvironment CurrentWindowsEnvironment
        {
            get
            {
                // The as-cast gives null when the current environment is not a Windows one.
                return ChoreographyEnvironment.CurrentEnvironment as WindowsChoreographyEnvironment;
            }
        }

        public string getSandBox(IServicio srv)
        {
            // For example, current directory C:\app, SandBoxDirectory "sandbox" and id
            // HOST.Printer give C:\app\sandbox\HOST.Printer. If SandBoxDirectory is an absolute
            // path, Path.Combine discards the current directory. CreateDirectory also creates any
            // missing parent folders.
            string path = System.IO.Path.Combine(System.Environment.CurrentDirectory, SandBoxDirectory, srv.getIdentificadorAccion());

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        public Dictionary<string, IChoreographyVisualContainer> VisualContainers = new Dictionary<string, IChoreographyVisualContainer>();

        /// <summary>
        /// The constructor always assigns this, so it is never null afterwards; SandBoxDirectory,
        /// Start and CargarAssemblys read it.
        /// </summary>
        private ChoreographyConfigFileHandler cf = null;
        /// <summary>
        /// The resolved configuration path. It stays null when the app setting is missing.
        /// </summary>
        string pathconfig;
        public FileSystemWatcher ConfWatcher = null;
        
        /// <summary>
        /// Include Class Path for use User Dlls or READ AppSettings["ChoreographyConfigurationFile"]
        /// </summary>
        public WindowsChoreographyEnvironment()
        {

            string pathchoregfile = System.Configuration.ConfigurationManager.AppSettings.Get("ChoreographyConfigurationFile");
            // If the setting is missing or the file does not exist, cf is still null at the next
            // check, so the defaults are used.
            if (pathchoregfile != null)
            {
                
                pathconfig = Localhost.ProcessRelativeURI(pathchoregfile);
                if (File.Exists(pathconfig))
                {
                    cf = new ChoreographyConfigFileHandler(File.ReadAllText(pathconfig));
                }
            }
            if (cf==null) 
            {
                cf = new ChoreographyConfigFileHandler(ChoreographyConfigFileHandler.GetDefaultValues());
            }

            // These copies feed the inherited fields the base environment works with, so they must
            // be set before Start.
            id = cf.IdCoreografo;
            debugmode = cf.DebugMode;
            metodosChoreographer = cf.MetodosCoreografo;
            servicios = cf.Servicios;
        }

        /// <summary>
        /// Replaces the configuration with a fresh GUID id, debug mode on, only the Alive method
        /// and no services, then logs at level -20 to both logs. The GUI list shows those messages
        /// whenever Verbosity is at least -20.
        /// </summary>
        private void DefaultErrorConfiguration()
        {
            id = Guid.NewGuid().ToString();
            debugmode = true;
            metodosChoreographer = "Alive";
            servicios = new Dictionary<string, DeclarativeComponent>();
            // Si se produce error, se carga un debug predeterminado

            Portable.Choreography.Choreographer.LogCoreografo.PropagarMensajeApp(-20, "ERROR Loading Declarative Services");
            Portable.Choreography.Choreographer.LogError.PropagarMensajeApp(-20, "ERROR Loading Declarative Services");
        }

        protected override void InitializeServices()
        {
            // Assemblies are loaded first so that types from the class-path DLLs can be found when
            // the declarative components are initialized.
            CargarAssemblys();

            DeclarativeComponent[] array = new DeclarativeComponent[0];
            array = servicios.Values.ToArray();

            DeclarativeComponentManager.InicializarDeclarativeComponents(this.getCurrentChoreographer(), array);
        }

        public override void Start()
        {
            
            // Both calls return false instead of throwing when the pool rejects a value, for
            // example a maximum below the current minimum, and the return values are not checked
            // here.
            ThreadPool.SetMaxThreads(cf.MaxThreads, cf.MaxThreads);
            ThreadPool.SetMinThreads(cf.MinThreads, cf.MinThreads);
            Choreographer.SendLogMessage(0, "Actualizado Thread Pool");
            base.Start();
            // The watcher is created only after base.Start, so reloads act on services that are
            // already running.
            if (cf.HotLoading)
            {
                InicializaCargaenCalienteFichero(pathconfig, cf);
            }
        }

        public void InicializaCargaenCalienteFichero(string file, ChoreographyConfigFileHandler cf)
        {
            string path = Path.GetDirectoryName(file);
            string filter = Path.GetFileName(file);
            // Watches the file's directory filtered to the file name, and reacts only to
            // last-write changes. One save can raise Changed more than once, and each event runs a
            // reload.
            ConfWatcher = new FileSystemWatcher(path, filter);
            ConfWatcher.NotifyFilter = NotifyFilters.LastWrite;
            ConfWatcher.Changed += new FileSystemEventHandler(ConfWatcherCambiado);
            ConfWatcher.EnableRaisingEvents = true;
        }

        private void ConfWatcherCambiado(object sender, FileSystemEventArgs e)
        {
            try
            {
                //Importante poner delay en la lectura, dado que es posbile que haya conflicto al intentar acceder al fichero
                string content = FileHelper.TryReadFile(e.FullPath, 5);

                // A null result from the read means the file could not be read; that change is
                // skipped.
                if (content != null)
                {
                    ReloadConfigFile(content);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so the watcher keeps raising events
                // after a failed reload.
                Choreographer.SendErrorMessage(0, "Se ha producido un error al Cambiar el proceso: " + ex.Message);
            }
        }

    

        /// <summary>
        /// Compares services by key. For example, if the old set is {A, B} and the new set is {B',
        /// C}, where B' differs from B, then A is terminated and removed, B is replaced by B' and
        /// restarted, and C is added and initialized. Only the service list is applied; other
        /// settings in the new file, such as thread counts or the class path, are not.
        /// </summary>
        public void ReloadConfigFile(string content)
        {
            ChoreographyConfigFileHandler azo = new ChoreographyConfigFileHandler(content);

            // The keys are copied to an array because EliminarServicio removes entries during the
            // loop, and enumerating the live key collection would throw.
            String []keys=servicios.Keys.ToArray();

            foreach (string path in keys)
            {
                if (!azo.Servicios.Keys.Contains(path))
                {
                    EliminarServicio(path);
                }
                else
                {
                    if (!servicios[path].Igual(azo.Servicios[path])) 
                    {
                        ModificarServicio(path, azo.Servicios[path]);
                    }

                }
            }

            foreach(string path in azo.Servicios.Keys)
            {
                if (!servicios.Keys.Contains(path))
                {
                    AnyadirServicio(path, azo.Servicios[path]);
                }

            }

        }

        public void EliminarServicio(string path)
        {

                // Does nothing for an unknown key. The component is terminated before its entry is
                // removed.
                if (servicios.Keys.Contains(path))
                {
                    servicios[path].Terminate(this.getCurrentChoreographer());
                    servicios.Remove(path);
                    
                }


            
        }
        public void AnyadirServicio(string path, DeclarativeComponent doc)
        {
            // Dictionary.Add throws ArgumentException on an existing key; ReloadConfigFile calls
            // this only for keys that are not present yet.
            servicios.Add(path, doc);
            doc.Initialize(this.getCurrentChoreographer());
        
        }

        public void ModificarServicio(string key, DeclarativeComponent doc)
        {
                // Reiniciar is called on the new component; the component it replaces receives no
                // call from this method.
                servicios[key] = doc;
                doc.Reiniciar(this.getCurrentChoreographer());
            
        }

        private void CargaAssembly(string dll)
        {
            try
            {

                System.Reflection.AssemblyName entry = AssemblyHelper.getFullNamefromdll(dll);
                // Skips a DLL whose full assembly name is already loaded. A failure is logged at
                // level 1 and does not stop the remaining DLLs.
                if (!AssemblyHelper.IsLoaded(entry.FullName))
                {
                    AssemblyHelper.LoadAssemblyfromfile(dll);
                    Choreographer.SendLogMessage(1, "Cargado Assembly " + dll);
                }
            }
            catch (Exception e)
            {
                Choreographer.SendErrorMessage(1, "Error en la carga del Assembly  " + dll + ": " + e.Message);
            }

        }
        private void CargarAssemblys()
        {
            // Se cargan todas las DLl en la lista
            string[] dlls = cf.ClassPath;

            foreach (string path in dlls)
            {
                // Class-path entries that are not existing directories are skipped. GetFiles
                // searches only the top level of each directory, not its subfolders.
                if (System.IO.Directory.Exists(path))
                {
                    string[] dllfiles = System.IO.Directory.GetFiles(path, "*.dll");
                    foreach (string dll in dllfiles)
                    {
                        CargaAssembly(dll);
                    }
                }
            }

        }

        public override void ExecuteonDispatcher(Action a)
        {
            // BeginInvoke queues the action and returns without waiting. Outside a WPF Application
            // it uses the calling thread's dispatcher, which runs the action only if that thread
            // processes dispatcher messages.
            Application app = Application.Current;
            (app != null ? app.Dispatcher : Dispatcher.CurrentDispatcher).BeginInvoke(a);
        }

        public override void DoEvents()
        {
            PMApp.Windows.ThreadingHelper.DoEvents();
        }
        

        /// <summary>
        /// Setting Continue to false ends the nested dispatcher loop started for that frame; the
        /// object-to-object signature fits a DispatcherOperationCallback.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

    }
}
