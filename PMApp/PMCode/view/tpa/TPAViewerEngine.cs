/*
 * Keeps a canvas of state and transition visuals in step with a process model held in an
 * iTPAModel, and lets that model be edited through the canvas. The Show methods swap in a model
 * and call Inicializar. Inicializar clears the canvas and the four lookup dictionaries, builds one
 * state per node and then one transition per model transition, and finally spreads out arrows that
 * share the same pair of states. AddNodo, AddTransicion, the Borrar methods and the
 * Add*aTransicion methods change the model and the visuals together. getTemplate writes on-screen
 * positions back into the model before returning it, and mouse-context events are relayed through
 * the engine's own public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using PMCode.models.tpa;
using System.Windows.Input;
using System.Windows;
using Telvatia.Utils.Geometry;
using System.Windows.Media;
using ValdeLio.Common.TPAControl.VisualElements;
using ValdeLio.Common.TPAControl.MouseContexts;

namespace PMCode.view.tpa
{
    public class TPAViewerEngine
    {
        /// <summary>
        /// Starts as an empty in-memory model so the Inicializar call in the constructor has
        /// something to iterate; ShowITPAModel replaces it.
        /// </summary>
        private PMCode.models.iTPAModel template=new models.MemoryTPA(null,null);
        /// <summary>
        /// Recomputed on every Inicializar and read only by getNodo, and only when
        /// MarcaNodosPenultimos is set.
        /// </summary>
        private List<TPATemplate.Node> penultimateNodes = new List<TPATemplate.Node>();             

        /// <summary>
        /// Half the base state size; hit tests use a square of side twice this, and the value is
        /// also passed to every transition visual.
        /// </summary>
        private double RadioNodos=ValdeLio.Common.TPAControl.VisualElements.Estado.TAMANYOBASE/2;
        /// <summary>
        /// Read only in getNodo, so a change shows up only for states built afterwards, for example
        /// on the next Inicializar.
        /// </summary>
        public bool ModoCuadrado=false;//true->cuadrado de tamaño constante, false->circulo de tamaño variable
        public bool MarcaNodosPenultimos = false; //Indica si mostramos los nodos más cercanos al final

        /// <summary>
        /// Keyed by node id; CrearTransicion and FlechaFromTransicion index it directly, so every
        /// endpoint of a transition must already be here or a KeyNotFoundException follows.
        /// </summary>
        public Dictionary<Guid, ValdeLio.Common.TPAControl.VisualElements.Estado> nodos = new Dictionary<Guid, ValdeLio.Common.TPAControl.VisualElements.Estado>();
        public Dictionary<Guid, ValdeLio.Common.TPAControl.VisualElements.Transicion> transiciones= new Dictionary<Guid, ValdeLio.Common.TPAControl.VisualElements.Transicion>();
        /// <summary>
        /// Reverse indexes from a state visual to the transitions ending at it and starting from
        /// it; BorrarNodo uses them to find the transitions to delete. They are keyed by visual
        /// instance, so they are cleared whenever the visuals are rebuilt.
        /// </summary>
        public Dictionary<ValdeLio.Common.TPAControl.VisualElements.Estado, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>> transicionesDestino = new Dictionary<ValdeLio.Common.TPAControl.VisualElements.Estado, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>>();
        public Dictionary<ValdeLio.Common.TPAControl.VisualElements.Estado, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>> transicionesOrigen = new Dictionary<ValdeLio.Common.TPAControl.VisualElements.Estado, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>>();

        /// <summary>
        /// cvbase holds the elements and receives the scale transform; cvSize is the outer canvas
        /// that is resized on zoom, and it is set only when the constructor's canvas has exactly
        /// one child.
        /// </summary>
        public Canvas cvbase=null;
        private Canvas cvSize=null;

        public ValdeLio.Common.TPAControl.MouseContexts.TPAViewMouseContext ContextoRaton;
        public Line LineaTransicion;
        public IEstadoIconLibrary IconLibrary;

        public double ZoomScala = 1;

        /// <summary>
        /// The step is clamped to the range -1 to 1 and then added to the current scale. Example:
        /// ZoomScala 1.5 and a step of -3 give a step of -1 and a new scale of 0.5, while a step of
        /// -2 from 0.5 would give -0.5, which ApplyZoomScala ignores.
        /// </summary>
        public void Zoom(double _sca)
        {
            //se limita zoom
            if (_sca > 1) _sca = 1;
            else if (_sca < -1) _sca = -1;
            ApplyZoomScala(ZoomScala + _sca);
        }

       
        
        /// <summary>
        /// A negative scale leaves everything unchanged, and zero is accepted. Scaling about the
        /// origin keeps the top-left corner fixed, and the outer canvas gets the inner size times
        /// the scale so its container sees the zoomed extent.
        /// </summary>
        public void ApplyZoomScala(double zValue)
        {

            if (zValue>=0)
            {
               
                ScaleTransform sa = new ScaleTransform();
                sa.CenterX = 0;
                sa.CenterY = 0;
                ZoomScala = zValue;
                sa.ScaleX = ZoomScala;
                sa.ScaleY = ZoomScala;                
                cvbase.RenderTransform = sa;
                if (cvSize != null)
                {
                    double actualscale = ZoomScala;
                    if (actualscale < 0) actualscale = 0;
                    cvSize.Width = cvbase.Width * actualscale;
                    cvSize.Height = cvbase.Height * actualscale;
                }
            }
        }

       
        /// <summary>
        /// With exactly one child, the outer canvas is kept for sizing and that child must be a
        /// Canvas, since cvbase is used directly afterwards; otherwise the given canvas is drawn on
        /// itself.
        /// </summary>
        public TPAViewerEngine(Canvas _cv)
        {

            if (_cv.Children != null && _cv.Children.Count == 1)
            {
                cvSize = _cv;

                cvbase = _cv.Children[0] as Canvas;
            }
            else
            {
                cvbase = _cv;
                cvbase.Background = new SolidColorBrush(Colors.White);
            }

            // The mouse context is created and wired before Inicializar, because crearnodo and
            // CrearTransicion register every new element with it.
            if (ContextoRaton == null) ContextoRaton = new ValdeLio.Common.TPAControl.MouseContexts.TPAViewMouseContext(this);
            ContextoRaton.OnStateClick += new StateClickEventHandler(ContextoRaton_OnStateClick);
            ContextoRaton.OnTransitionClick += new TransitionClickEventHandler(ContextoRaton_OnTransitionClick);
            ContextoRaton.OnRightClick += new ValdeLio.Common.TPAControl.MouseContexts.RightClickEventHandler(ContextoRaton_OnRightClick);
            ContextoRaton.OnStateRightClick += new StateClickEventHandler(ContextoRaton_OnStateRightClick);
            ContextoRaton.OnTransitionRightClick += new TransitionClickEventHandler(ContextoRaton_OnTransitionRightClick);
            ContextoRaton.OnStateDoubleClick += new StateClickEventHandler(ContextoRaton_OnStateDoubleClick);
            ContextoRaton.OnTransitionDoubleClick += new TransitionClickEventHandler(ContextoRaton_OnTransitionDoubleClick);
            // Builds from the empty initial model, so the canvas starts with no states or
            // transitions.
            Inicializar();
        }

        /// <summary>
        /// Each relay handler forwards the mouse context's event to the engine's matching public
        /// event with the same sender and arguments, and does nothing when there is no subscriber.
        /// </summary>
        void ContextoRaton_OnTransitionDoubleClick(Transicion sender, MouseButtonEventArgs args)
        {
            if (OnTransitionDoubleClick != null)
            {
                OnTransitionDoubleClick(sender, args);
            }
        }

        void ContextoRaton_OnStateDoubleClick(Estado sender, MouseButtonEventArgs args)
        {
            if (OnStateDoubleClick != null)
            {
                OnStateDoubleClick(sender, args);
            }
        }

        
        
        void ContextoRaton_OnTransitionRightClick(Transicion sender, MouseButtonEventArgs args)
        {
            if (OnTransitionRightClick != null)
            {
                OnTransitionRightClick(sender,args);
            }
        }

        void ContextoRaton_OnStateRightClick(Estado sender, MouseButtonEventArgs args)
        {
            if (OnStateRightClick != null)
            {
                OnStateRightClick(sender, args);
            }
        }

        void ContextoRaton_OnRightClick(object sender, MouseButtonEventArgs args)
        {
            if (OnRightClick!=null)
            {
                OnRightClick(sender, args);
            }
        }

        void ContextoRaton_OnTransitionClick(Transicion sender, MouseButtonEventArgs args)
        {
            if (OnTransitionClick!=null)
            {
                OnTransitionClick(sender, args);
            }
        }

        void ContextoRaton_OnStateClick(Estado sender, MouseButtonEventArgs args)
        {
            if (OnStateClick!=null)
            {
                OnStateClick(sender,args);
            }
        }

        /// <summary>
        /// Raised only through the relay handlers above, so they fire exactly when the mouse
        /// context reports a click on an element registered with it.
        /// </summary>
        public event StateClickEventHandler OnStateClick;
        public event StateClickEventHandler OnStateRightClick;
        public event StateClickEventHandler OnStateDoubleClick;
        
        public event TransitionClickEventHandler OnTransitionClick;
        public event TransitionClickEventHandler OnTransitionRightClick;
        public event TransitionClickEventHandler OnTransitionDoubleClick;

        public event ValdeLio.Common.TPAControl.MouseContexts.RightClickEventHandler OnRightClick;
        
        /// <summary>
        /// Nuevo estado->añadido
        /// </summary>
        public Estado crearnodo(TPATemplate.Node n)
        {
            // A node with no stored position is placed at (0,0); the stored point is the top-left
            // corner of the visual.
            Punto buscaPos = new Punto(0, 0);
            if (template.hasPosition(n.Id))
                buscaPos = template.getPositionbyIdNode(n.Id);
            Estado e =
                       getNodo(n,buscaPos);
            e.ID = n.Id;
            e.Nombre = n.Name;
            if (IconLibrary != null)
            {
                e.Icono = IconLibrary.getIconFromNode(n);
            }
            // Add throws on a duplicate id, which is why Inicializar clears the dictionary before
            // rebuilding.
            nodos.Add(n.Id, e);
            ContextoRaton.AsignaElemento(e, true, true, true);

            return e;
        }

        public ValdeLio.Common.TPAControl.VisualElements.Transicion CrearTransicion(TPATemplate.NodeTransition t)
        {


            // The visual resolves its endpoints through nodos, so all source and end nodes must
            // have been built first.
            ValdeLio.Common.TPAControl.VisualElements.Transicion tsb= FlechaFromTransicion(t);
            ContextoRaton.AsignaElemento(tsb, true, true, true);
            tsb.ID = t.Id;
            
            // A transition with several sources appears in the list of each of its source states,
            // and the same holds for end states below.
            foreach (TPATemplate.Node ori in t.getSourceNodes(template.getTPATemplate()))
            {
                Estado eo = nodos[ori.Id];
                if (transicionesOrigen.ContainsKey(eo))
                    transicionesOrigen[eo].Add(tsb);
                else
                    transicionesOrigen.Add(eo, new List<ValdeLio.Common.TPAControl.VisualElements.Transicion>() { tsb });
            }

            foreach (TPATemplate.Node dest in t.getEndNodes(template.getTPATemplate()))
            {
                Estado ed = nodos[dest.Id];

                if (transicionesDestino.ContainsKey(ed))
                    transicionesDestino[ed].Add(tsb);
                else
                    transicionesDestino.Add(ed, new List<ValdeLio.Common.TPAControl.VisualElements.Transicion>() { tsb });
            }

            tsb.TransitionText = t.Expression;            
            
           
            // Add throws if a visual with this id already exists.
            transiciones.Add(tsb.ID, tsb);

            return tsb;
        }
        
        public void InfierePosiciones(TPATemplateGUI tpa)
        {
            // Infers positions from the given template over a GUI wrapper of the current model,
            // without keeping the wrapper, and then rebuilds every visual from the model.
            new PMCode.models.tpa.TPATemplateGUI(template.getTPATemplate()).InfierePosicionesfromTemplate(tpa);

            Inicializar();
        }



        /// <summary>
        /// Moves only state visuals; transitions are not recomputed here, and states whose id has
        /// no stored position stay where they are.
        /// </summary>
        public void RefreshNodesPosition()
        {
            //Visual position refresh only
            PMCode.models.tpa.TPATemplateGUI gui = new PMCode.models.tpa.TPATemplateGUI(template.getTPATemplate());
            foreach (Guid n in nodos.Keys)
            {
                Estado e = nodos[n];
                if (gui.Posiciones.ContainsKey(n))
                {
                    Punto p = gui.Posiciones[n];
                    e.SetValue(Canvas.TopProperty, p.Y);
                    e.SetValue(Canvas.LeftProperty, p.X);
                }
            }
        }

        public void Inicializar()
        {
            // Everything is dropped first, so any reference a caller holds to an old visual no
            // longer belongs to the canvas afterwards.
            cvbase.Children.Clear();
            nodos.Clear();
            transiciones.Clear();
            transicionesDestino.Clear();
            transicionesOrigen.Clear();

            // Computed before the states are built so getNodo can mark them.
            penultimateNodes = template.getTPATemplate().getPenultimateNodes();

            // Nodes must be built before transitions, because transitions look up their endpoints
            // in nodos.
            foreach (TPATemplate.Node n in template.IterateNodes())
            {
                cvbase.Children.Add(crearnodo(n));
            }

            foreach (TPATemplate.NodeTransition t in template.IterateNodeTransitions())
            {
                ValdeLio.Common.TPAControl.VisualElements.Transicion lnMarcoRef = CrearTransicion(t);

                cvbase.Children.Add(lnMarcoRef);
                
            }

            // Runs once after all transitions exist, because the grouping compares every
            // transition with the others.
            CorregirCurvatura();

            
        }
        public TPATemplate.Node AddNodo(String nombre, Point p, bool inicial, bool final)
        {
            // Gets a fresh id. The position is stored in the model before crearnodo runs, because
            // crearnodo reads it back from there. The penultimate list is not recomputed, so the
            // new node is not marked until the next Inicializar.
            TPATemplate.Node nuevoNodo = new TPATemplate.Node() { Id = Guid.NewGuid(), Name = nombre };
            nuevoNodo.IsStartingNode = inicial;
            nuevoNodo.IsFinalNode = final;

            template.AddNode(nuevoNodo);
            template.setPosition(nuevoNodo.Id, new Punto(p.X, p.Y));

            cvbase.Children.Add(crearnodo(nuevoNodo));
            return nuevoNodo;

        }

        public Guid AddTransicion(Guid origen, Guid destino,string expression)
        {
            // Wraps the single source and destination into one-element lists.
            return AddTransicion(new List<Guid>() { origen }, new List<Guid>() { destino },expression);

        }

        public Guid AddTransicion(List<Guid> origen, List<Guid> destino,string expression)
        {
            // The given id lists become the model transition's own lists; every id in them must
            // already be a key in nodos.
            TPATemplate.NodeTransition nuevaTransicion = new TPATemplate.NodeTransition() { Id = Guid.NewGuid(), EndNodes = destino, SourceNodes = origen, Expression=expression };
                        
            template.AddNodeTransition(nuevaTransicion);

            ValdeLio.Common.TPAControl.VisualElements.Transicion lnMarcoRef=CrearTransicion(nuevaTransicion);
            cvbase.Children.Add(lnMarcoRef);

            // Curvature is recomputed for all transitions, since the new one may now share a state
            // pair with existing ones.
            CorregirCurvatura();

            return nuevaTransicion.Id;
        }

        public void AddOrigenaTransicion(Guid origen, ValdeLio.Common.TPAControl.VisualElements.Transicion t)
        {
            // Does nothing when the node is already a source, so no duplicate entries reach the
            // model or the index.
            if (!t.hasOrigen(origen))
            {
                TPATemplate.NodeTransition tt = template.getTPATemplate().FindNodeTransitionbyId(t.ID);
                // Changes the model transition in place, then mirrors the change in the visual and
                // in the reverse index.
                tt.SourceNodes.Add(origen);
                t.AddOrigen(new ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion() { estado = nodos[origen], id = origen });

                Estado eo = nodos[origen];
                if (transicionesOrigen.ContainsKey(eo))
                    transicionesOrigen[eo].Add(t);
                else
                    transicionesOrigen.Add(eo, new List<ValdeLio.Common.TPAControl.VisualElements.Transicion>() { t });

                // After the change the transition's Join element, if it has one, is registered for
                // mouse handling; curvature is not recomputed here.
                AddJoinAMouseManager(t);
            }
        }

        private void AddJoinAMouseManager(ValdeLio.Common.TPAControl.VisualElements.Transicion t )
        {
            if (t.Join != null)
            {
                ContextoRaton.AsignaElemento(t.Join, true, true, true);
            }
        }

        public void AddDestinoaTransicion(Guid destino, ValdeLio.Common.TPAControl.VisualElements.Transicion t)
        {
           if (!t.hasDestino(destino))
            {
                TPATemplate.NodeTransition tt = template.getTPATemplate().FindNodeTransitionbyId(t.ID);
                tt.EndNodes.Add(destino);
                t.AddDestino(new ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion() { estado = nodos[destino], id = destino });

                Estado eo = nodos[destino];
                if (transicionesDestino.ContainsKey(eo))
                    transicionesDestino[eo].Add(t);
                else
                    transicionesDestino.Add(eo, new List<ValdeLio.Common.TPAControl.VisualElements.Transicion>() { t });

               AddJoinAMouseManager(t);
            }
        }

        public void BorrarNodo(Guid id)
        {
            if (nodos.ContainsKey(id))
            {
                Estado e=nodos[id];
                // BorrarTransicion changes transiciones and the canvas but not these lists, so
                // iterating over them while deleting is allowed.
                if (transicionesOrigen.ContainsKey(e))
                {
                    foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion t in transicionesOrigen[e])
                    {
                        // BorrarTransicion ignores ids already removed, so a transition that both
                        // starts and ends at this node is deleted once.
                        BorrarTransicion(t.ID);
                    }
                    transicionesOrigen.Remove(e);
                }
                if (transicionesDestino.ContainsKey(e))
                {
                    foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion t in transicionesDestino[e])
                    {
                        BorrarTransicion(t.ID);
                    }
                    transicionesDestino.Remove(e);
                }

                cvbase.Children.Remove(e);

                // The model node is deleted only after its transitions, together with its stored
                // position.
                template.DeleteNode(template.getTPATemplate().FindNodebyId(id));                
                template.DeletePosition(id);

                nodos.Remove(id);
            }
        }

        public void BorrarTransicion(Guid id)
        {
            // An unknown id is a no-op.
            if (transiciones.ContainsKey(id))
            {
                cvbase.Children.Remove(transiciones[id]);
                template.DeleteNodeTransition(template.getTPATemplate().FindNodeTransitionbyId(id));
                transiciones.Remove(id);
            }
        }

        /// <summary>
        /// Tests each state's top-left square of side twice RadioNodos, whatever that state's own
        /// size. Example: a state at (100,50) covers x from 100 to 100+2r and y from 50 to 50+2r.
        /// When squares overlap, the first match in dictionary order wins, and the result is null
        /// when nothing matches.
        /// </summary>
        public Estado getEstadoporpunto(Punto p)
        {
            foreach (Estado e in nodos.Values)
            {
                Punto left = new Punto(Canvas.GetLeft(e), Canvas.GetTop(e));
                if (GeometriaHelper.IsInPolygon(p, new Punto[] { 
                    left,
                    new Punto(left.X,left.Y+RadioNodos*2),
                    new Punto(left.X+RadioNodos*2,left.Y+RadioNodos*2),
                    new Punto(left.X+RadioNodos*2,left.Y),
                }))
                    return e;

            }
            return null;
        }
        
        public ValdeLio.Common.TPAControl.VisualElements.Transicion getTransicionporpunto(Punto p)
        {
            foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion e in transiciones.Values)
            {                
                // Hits a 30-by-30 box centred on the arrow's middle point. Example: a middle of
                // (200,120) covers x from 185 to 215 and y from 105 to 135.
                Punto middle = e.getMiddlePoint();
                double margen = 15;

                if (GeometriaHelper.IsInPolygon(p,
                    new Punto[] { 
                        new Punto(middle.X-margen,middle.Y-margen),
                        new Punto(middle.X+margen,middle.Y-margen),
                        new Punto(middle.X+margen,middle.Y+margen),
                        new Punto(middle.X-margen,middle.Y+margen),
                    }
                    ))
                    return e;

                // The label box is tested as well, using its canvas position and actual size; that
                // size is zero until layout has run.
                if (e.TransitionText != null)
                {
                    
                    double left = Canvas.GetLeft(e.BoxText);
                    double top = Canvas.GetTop(e.BoxText);

                    double right = e.BoxText.ActualWidth;
                    double bottom = e.BoxText.ActualHeight;

                    if (GeometriaHelper.IsInPolygon(p, new Punto[] { 
                        new Punto(left,top),
                        new Punto(left+right,top),
                        new Punto(left+right,top+bottom),
                        new Punto(left,top+bottom),
                    }))
                        return e;
                }
                


            }
            return null;
        }

        
        /// <summary>
        /// Returns the centre of the state, not its top-left. Example: left 100 and width 40 give x
        /// 120. An unknown id throws.
        /// </summary>
        public Punto getPosdeEstado(Guid g)
        {
            Estado e = nodos[g];

            double left = Canvas.GetLeft(e) + e.Width / 2;
            double top = Canvas.GetTop(e) + e.Height / 2;

            return new Punto(left, top);
        }
        
        /// <summary>
        /// Resolves each source and end node of the model transition to its state visual and builds
        /// the arrow from them.
        /// </summary>
        public ValdeLio.Common.TPAControl.VisualElements.Transicion FlechaFromTransicion(TPATemplate.NodeTransition t)
        {
            List<ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion> sources = new List<ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion>();
            List<ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion> dests = new List<ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion>();

            foreach (TPATemplate.Node ori in t.getSourceNodes(template.getTPATemplate()))
            {
                sources.Add(new ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion() { estado = nodos[ori.Id], id = ori.Id });
            }

            foreach (TPATemplate.Node dest in t.getEndNodes(template.getTPATemplate()))
            {
                dests.Add(new ValdeLio.Common.TPAControl.VisualElements.Transicion.Conexion() { estado = nodos[dest.Id], id = dest.Id });
            }
            // A position stored under the transition's id is the join point saved by
            // ActualizarTemplate; the value is null when none is stored.
            Punto loadedymid = null;
            if (template.hasPosition(t.Id))
                loadedymid = template.getPositionbyIdNode(t.Id);
            return new ValdeLio.Common.TPAControl.VisualElements.Transicion(t.Id,sources.ToArray(), dests.ToArray(),RadioNodos,loadedymid);

        }

        /// <summary>
        /// Groups transitions without a Join by unordered state pair, comparing only their first
        /// source and first destination. Each group is keyed by the first transition seen for that
        /// pair.
        /// </summary>
        public void CorregirCurvatura()
        {
            Dictionary<ValdeLio.Common.TPAControl.VisualElements.Transicion, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>> trans2transQuasimed = new Dictionary<ValdeLio.Common.TPAControl.VisualElements.Transicion, List<ValdeLio.Common.TPAControl.VisualElements.Transicion>>();

            foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion t in transiciones.Values)
            {
                if (t.Join==null)
                {
                bool found = false;
                foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion tt in trans2transQuasimed.Keys)
	            {
                    // Either direction matches. Example: A to B, B to A and a second A to B form
                    // one group of three.
                    if ((tt._Origenes[0].id == t._Origenes[0].id && tt._Destinos[0].id == t._Destinos[0].id) ||
                         (tt._Origenes[0].id == t._Destinos[0].id && tt._Destinos[0].id == t._Origenes[0].id ))
		                {
		                    trans2transQuasimed[tt].Add(t);
                            found = true;
                            break;
		                }
                }

                if (!found)
                {
                    trans2transQuasimed.Add(t, new List<ValdeLio.Common.TPAControl.VisualElements.Transicion> { t });
                }
                }
                
            }
            // Each member gets its index in the group and the group size. In the example above the
            // indices are 0, 1 and 2 with a size of 3, and a lone transition gets index 0 with a
            // size of 1.
            foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion tq in trans2transQuasimed.Keys)
			{
			 for (int i=0;i<trans2transQuasimed[tq].Count;i++)
                {
                   trans2transQuasimed[tq][i].setFactorCurvatura(i, trans2transQuasimed[tq].Count);
                   
                }
			}
           
        }
        public TPATemplate.Node getTemplateNode(ValdeLio.Common.TPAControl.VisualElements.Estado e)
        {
            // Linear search over the model's nodes; returns null when no node has the state's id.
            return template.IterateNodes().Where(n => n.Id == e.ID).FirstOrDefault();
        }
       
        /// <summary>
        /// Later assignments override earlier ones: final wins over initial, and penultimate wins
        /// over both when marking is on. ModoCuadrado only affects plain states. Example: a node
        /// that is both starting and final becomes an EstadoFinal.
        /// </summary>
        public virtual  Estado getNodo(TPATemplate.Node n, Punto p)
        {
            Guid id = n.Id;
            bool inicial = n.IsStartingNode;
            bool final = n.IsFinalNode;
            Estado e=null;

            if (ModoCuadrado)
            {
                e=new PMCode.viewers.tpaviewer.designer.TPAControl.VisualElements.Extensions.EstadoCuadrado(id);
                
            }
            else
            {
                e = new ValdeLio.Common.TPAControl.VisualElements.Estado(id);
            }

            if (inicial) e = new ValdeLio.Common.TPAControl.VisualElements.EstadoInicial(id);
            if (final) e = new ValdeLio.Common.TPAControl.VisualElements.EstadoFinal(id);
            if (MarcaNodosPenultimos && penultimateNodes.Contains(n))
            {
                e=new ValdeLio.Common.TPAControl.VisualElements.EstadoPenultimo(id);
            }
            // A z-index of 1 draws states above transitions left at the default z-index of 0.
            Panel.SetZIndex(e, 1);
            Canvas.SetLeft(e, p.X);
            Canvas.SetTop(e, p.Y);

            return e;
        }


        public void DeselectAllTransitions()
        {
            foreach (ValdeLio.Common.TPAControl.VisualElements.Transicion t in transiciones.Values)
            {
                // Deselects every transition visual; the argument passed is always true.
                t.Deselecciona(true);
            }
        }

        void ActualizarTemplate()
        {
            // Clearing first means deleted elements leave no stale positions behind.
            template.ClearPositions();

            foreach (Guid id in nodos.Keys)
            {
                Estado e = nodos[id];
                template.setPosition(id, new Punto(e.Posicion.X, e.Posicion.Y));
            }

            foreach (Guid id in transiciones.Keys)
            {
                ValdeLio.Common.TPAControl.VisualElements.Transicion t = transiciones[id];
                // Transitions store a position only when they have a Join, under their own id, in
                // the same store as the nodes; FlechaFromTransicion reads it back.
                if(t.Join!=null)template.setPosition(id, new Punto(t.Join.Posicion0.X,t.Join.Posicion0.Y ));
            }

            
        }

        /// <summary>
        /// Returns the engine's model object itself, so edits through it affect the engine's model,
        /// though the visuals change only after Inicializar.
        /// </summary>
        public models.iTPAModel getITPAModel()
        {
            return template;
        }

        /// <summary>
        /// Write-only; sets the drawing canvas background.
        /// </summary>
        public Brush Background
        {
            set
            {
                cvbase.Background = value;
            }
        }
        
        public class ConectorTransicion
        {
            public ValdeLio.Common.TPAControl.VisualElements.Transicion Transicion; public Guid Conector;
        }

        /// <summary>
        /// Always passes false, so preserveZoom has no effect here.
        /// </summary>
        public void Show(TPATemplate temp,bool preserveZoom=false) {
            ShowInferred(temp,false);
        }

        public void ShowITPAModel(PMCode.models.iTPAModel temp, bool preserveZoom=false){
            template=temp;
            // The old zoom is saved before the reset and reapplied after the rebuild only when
            // preserveZoom is set.
            double oldzoom=ZoomScala;
            ApplyZoomScala(1);
            
            Inicializar();
            if(preserveZoom) ApplyZoomScala(oldzoom);
        }

        public void ShowTemplate(TPATemplateGUI nuevo, bool preserveZoom = false)
        {
            // Builds an inferred view of the template to get its associated log, and wraps both in
            // a new in-memory model.
            PMCode.models.tpa.InferredTPA inf = new models.tpa.InferredTPA(nuevo.data);
            ShowITPAModel(new models.MemoryTPA(nuevo.data,inf.AssociatedPMLog.Value), preserveZoom);
        }
        public void ShowInferred(TPATemplate nuevo, bool preserveZoom = false)
        {
            ShowTemplate(new TPATemplateGUI(nuevo),preserveZoom);
        }

        public TPATemplate getTemplate()
        {
            // On-screen positions are written into the model first, so the returned data carries
            // the current layout.
            ActualizarTemplate();
            return template.GetInferredTPA().data;
        }
        

    }
}
