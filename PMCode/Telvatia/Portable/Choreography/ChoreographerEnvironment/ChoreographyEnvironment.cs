/*
 * Base class for a host that owns one Choreographer and registers services with it. The
 * constructor records the new instance as the static current environment, installs the default ID
 * formatter and builds the choreographer. It reads the id, debugmode and metodosChoreographer
 * values that are set at that moment. Start runs the subclass's InitializeServices, which adds
 * services through AddService or AddIService, and then starts the choreographer. Stop stops the
 * choreographer and clears the current environment.
 */
using System;

namespace Telvatia.Portable.Choreography.ChoreographerEnvironment
{
	public abstract class ChoreographyEnvironment
	{
		public int Verbosity = 10;
		public bool debugmode = false;
		public string id = "cho";
		public string metodosChoreographer = "Alive";
		/// <summary>
		/// Holds the most recently constructed environment, shared by all instances; each
		/// constructor overwrites it and Stop resets it to null.
		/// </summary>
		protected static ChoreographyEnvironment _CurrentEnvironment;
		public const string defaultMetodosAccesibles="@DECLARINGTYPES;@PUBLICMETHODS";

		public static ChoreographyEnvironment CurrentEnvironment
		{
			get
			{
				return _CurrentEnvironment;
			}
		}

		/// <summary>
		/// Turns a service name into its action ID when AddIService gets no ID; the constructor
		/// sets it to DefaultIDformater, so "echo" becomes "local.echo".
		/// </summary>
		public Func<string, string> getIdFormat;

		public static string DefaultIDformater(string id) 
		{
			return "local." + id;
		}

		public void AddIService(string name, IServicio srv, string id = null)
		{
			if (id == null) 
			{
				id = this.getIdFormat.Invoke (name);
			}
			srv.setIdentificadorAccion(id);
			getCurrentChoreographer().AddServicio(name, srv);
		}
		public void AddService(BasicService srv, string metodos="@DECLARINGTYPES;@PUBLICMETHODS")
		{
			// The service is registered under a fresh 32-character hexadecimal GUID as its name.
			this.AddService (Guid.NewGuid ().ToString ("N"), srv, metodos);
		}
		public void AddService(string name, BasicService srv, string metodos="@DECLARINGTYPES;@PUBLICMETHODS")
		{
			srv.MetodosAccesibles = metodos;
			this.AddIService (name, srv);
		}

		public virtual void DoEvents()
		{
		}

		public static T getCurrentEnvironment<T>() where T : ChoreographyEnvironment
		{
			return _CurrentEnvironment as T;
		}

		public ChoreographyEnvironment()
		{
			_CurrentEnvironment = this;
			getIdFormat = new Func<string, string>(DefaultIDformater);
			// CreateChoreographer is virtual, so an override runs here, before the derived class's
			// constructor body.
			CreateChoreographer();
		}

		private Choreographer chorus;
		public virtual Choreographer getCurrentChoreographer()
		{
			return chorus;
		}

		protected virtual void CreateChoreographer()
		{
			chorus = new Choreographer();
			chorus.setIdentificadorAccion(id);
			chorus.MetodosAccesibles = metodosChoreographer;
			Choreographer.ModoDebug = debugmode;
		}
		protected abstract void InitializeServices();

		public virtual void Start()
		{
			if (chorus == null)
				CreateChoreographer();
			Choreographer.SendLogMessage(0,"Choreographer Created");
			InitializeServices();
			Choreographer.SendLogMessage(0,"Services Added");
			chorus.Start();
			Choreographer.SendLogMessage(0,"Choreographer Started");
		}

		public void Stop()
		{
			chorus.Stop();
			_CurrentEnvironment = null;
		}

		public abstract void ExecuteonDispatcher(Action a)
		;
	}
}
