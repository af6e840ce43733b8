using Newtonsoft.Json;
using PMCode.log;
using PMCode.models.tpa.TPA2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace PMCode.models.tpa.TPA2
{
    public class TPAModelHelper
    {
        /// <summary>
        /// convert a TPA Template in a typed source GUI or Model
        /// </summary>
        /// <typeparam name="T">the source of the typed conversion</typeparam>
        /// <param name="gui">base TPA Template</param>
        /// <returns></returns>
        public static T Convert<T>(TPATemplate gui) where T : TPAModel
        {
            T model = Activator.CreateInstance<T>();
            model.Clear();
            model.Name = gui.Name;

            TPAModelNode Nodonuevo;

            foreach (TPATemplate.Node n in gui.Nodes)
            {
                Nodonuevo = new TPAModelNode() { Id = n.Id.ToString(), Name = n.Name };
                ToPMObject(n.Metadata, Nodonuevo);
                model.Nodes.Add(Nodonuevo);
            }

            foreach (TPATemplate.State s in gui.States)
            {
                model.States.Add(new TPAModelState() { Id = s.Id.ToString(), Name = s.Name });
            }

            TPAModelNodeTransition nuevonodetransition;
            TPAModelNodeTransition nuevonodetransitionpm;

            foreach (TPATemplate.NodeTransition nt in gui.NodeTransitions)
            {
                nuevonodetransitionpm = new TPAModelNodeTransition();
                nuevonodetransitionpm.Id = nt.Id.ToString();
                nuevonodetransitionpm.Expression = new string[] { nt.Expression };
                nuevonodetransitionpm.SourceNodes = nt.SourceNodes.Select(ns => ns.ToString()).ToList();
                nuevonodetransitionpm.EndNodes = nt.EndNodes.Select(ns => ns.ToString()).ToList();
                nuevonodetransition = nuevonodetransitionpm;

                ToPMObject(nt.Metadata, nuevonodetransition);

                model.NodeTransitions.Add(nuevonodetransition);
            }

            foreach (TPATemplate.Transition t in gui.Transitions)
            {
                model.Transitions.Add(new TPAModelTransition()
                {
                    Id = t.Id.ToString(),
                    Source = t.Source.ToString(),
                    End = t.End.ToString()
                });
            }

            return model;
        }

        /// <summary>
        /// convert a TPA GUI in a typed source GUI
        /// </summary>
        /// <typeparam name="T">the source of the typed conversion</typeparam>
        /// <param name="origen">source GUI</param>
        /// <returns></returns>
        public static T Convert<T>(TPATemplateGUI origen) where T : TPAModelGUI
        {
            T modelogui = Convert<T>(origen.data);

            modelogui.Posiciones = new Dictionary<string, double[]>();

            foreach (var item in origen.Posiciones)
            {
                modelogui.Posiciones[item.Key.ToString()] = new double[] { item.Value.X, item.Value.Y };
            }

            var stats = new PMCode.stats.TPATraceStats(origen.data);
            modelogui.TraceStats = stats.TraceStats.ToList();

            return modelogui;
        }

        public static T Convert<T>(InferredTPA origen) where T : TPAInferred
        {
            T model = Convert<T>(new TPATemplateGUI(origen.data));

            model.NodesExecutions = new Dictionary<string, List<log.PMEvent>>();

            foreach (KeyValuePair<Guid, List<PMEvent>> item in origen.PMLogNodesExecutions)
            {
                model.NodesExecutions[item.Key.ToString()] = item.Value; 
            }

            model.TransitionsExecutions = new Dictionary<string, List<attributes.ExecutionTransition>>();

            foreach (KeyValuePair<Guid, List<attributes.ExecutionTransition>> item in origen.TransitionsExecutions)
            {
                model.TransitionsExecutions[item.Key.ToString()] = item.Value;
            }

            return model;
        }

        #region MetaData and PMObject transformations

        /// <summary>
        /// Convert a Dictionary into a MetadataCollection
        /// </summary>
        /// <param name="obj">the Dictionary</param>
        /// <returns></returns>
        public static Telvatia.Utils.Metadata.MetaDataCollection FromDictionary(Dictionary<string, object> obj)
        {
            Telvatia.Utils.Metadata.MetaDataCollection md = new Telvatia.Utils.Metadata.MetaDataCollection();

            foreach (var prop in obj)
            {
                md.Set(prop.Key, prop.Value);
            }
            return md;
        }

        /// <summary>
        /// Convert the MetaDataCollection of a PMObject into properties
        /// </summary>
        /// <param name="md">the metadataCollection from a source</param>
        /// <param name="obj">the target destination</param>
        public static void ToPMObject(Telvatia.Utils.Metadata.MetaDataCollection md, PMObject obj)
        {
            foreach (var item in md.getKeys())
            {
                obj[item] = md.Get(item);
            }
        }

        #endregion

        #region Conversiones de tipo

        /// <summary>
        /// Convert a TPA Model
        /// </summary>
        /// <returns><see cref="TPATemplate"/></returns>
        public static TPATemplate ConvertModel(TPAModel gui)
        {
            TPATemplate model = new TPATemplate();

            model.Name = gui.Name;

            foreach (var node in gui.Nodes)
            {
                model.Nodes.Add(new TPATemplate.Node()
                {
                    Id = new Guid(node.Id),
                    Name = node.Name,
                    Metadata = FromDictionary((Dictionary<string, object>)node.getMetaData()),
                });
            }

            foreach (var state in gui.States)
            {
                model.States.Add(new TPATemplate.State()
                {
                    Id = new Guid(state.Id),
                    Name = state.Name
                });
            }

            foreach (var nt in gui.NodeTransitions)
            {
                model.NodeTransitions.Add(new TPATemplate.NodeTransition()
                {
                    Id = new Guid(nt.Id),
                    Expression = string.Join(" &",nt.Expression),
                    SourceNodes = nt.SourceNodes.Select(ns => new Guid(ns)).ToList(),
                    EndNodes = nt.EndNodes.Select(ns => new Guid(ns)).ToList(),
                    Metadata = FromDictionary((Dictionary<string, object>)nt.getMetaData()),
                });
            }

            foreach (var tr in gui.Transitions)
            {
                model.Transitions.Add(new TPATemplate.Transition()
                {
                    Id = new Guid(tr.Id),
                    Source = new Guid(tr.Source),
                    End = new Guid(tr.End)
                });
            }

            return model;
        }

        public static TPATemplateGUI ConvertGUI(TPAModelGUI m)
        {
            return m.ToTPATemplateGUI();
        }

        /// <summary>
        /// Convert a TPA Model
        /// </summary>
        /// <returns><see cref="TPATemplate"/></returns>
        public static TPATemplate ConvertModel(TPATemplate gui)
        {
            TPATemplate model = new TPATemplate();

            model.Name = gui.Name;

            foreach (var node in gui.Nodes)
            {
                model.Nodes.Add(new TPATemplate.Node()
                {
                    Id = node.Id,
                    Name = node.Name,
                    Metadata = node.Metadata,
                });
            }

            foreach (var state in gui.States)
            {
                model.States.Add(new TPATemplate.State()
                {
                    Id = state.Id,
                    Name = state.Name
                });
            }

            foreach (var nt in gui.NodeTransitions)
            {
                model.NodeTransitions.Add(new TPATemplate.NodeTransition()
                {
                    Id = nt.Id,
                    Expression = nt.Expression,
                    SourceNodes = nt.SourceNodes,
                    EndNodes = nt.EndNodes,
                    Metadata = nt.Metadata,
                });
            }

            foreach (var tr in gui.Transitions)
            {
                model.Transitions.Add(new TPATemplate.Transition()
                {
                    Id = tr.Id,
                    Source = tr.Source,
                    End = tr.End,
                });
            }

            return model;
        }

        /// <summary>
        /// Convert template to GUI
        /// </summary>
        /// <param name="m"></param>
        /// <returns>return guitemplate</returns>
        public static TPATemplateGUI ConvertGUI(TPATemplateGUI m)
        {
            var guitemplate = new TPATemplateGUI(ConvertModel(m.data))
            {
                Posiciones = m.Posiciones
            };

            return guitemplate;
        }

        public static InferredTPA ConvertInferred(TPAInferred m)
        {
            return m.ToInferredTPA();
        }
        #endregion

        #region Serializacion y Binarios
        /// <summary>
        /// Save the given TPA to a file in a binary format. The object given
        /// to this function will be serialized (IE: reading it later will result in a new object identical to the one provided)
        /// </summary>
        /// <typeparam name="T">The type of the object to write. </typeparam>
        /// <param name="path">The path the file will be saved to.</param>
        /// <param name="tpa">The object to save. IS automatically serialized, should have the 'Serializable' attribute.</param>
        /// <remarks>Exceptions: <see cref="SerializationException"/> In case there was an error writing to the file.</remarks>
        public static void SaveBinaryFile<T>(string path, T tpa)
        {
            using (FileStream f = new FileStream(path, FileMode.Create))
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(f, tpa);
                }
                catch (SerializationException e)
                {
                    Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                    throw;
                }
                finally
                {
                    f.Close();
                }
            }


        }

        /// <summary>
        /// Load a TPA from a file.
        /// </summary>
        /// <typeparam name="T">The type to return. Should be a descendant of <see cref="TPAModelGUI"/> (IE: if you serialized it, it should be the same type you are asking to deserialize)</typeparam>
        /// <param name="path">The file path.</param>
        /// <returns>A re-instantiated instance of <see cref="T"/></returns>
        /// <remarks> Exceptions: <see cref="SerializationException"/> In case there was an error reading the file.</remarks>
        public static T LoadBinaryFile<T>(string path) where T : class
        {
            T tpa = null;

            using (FileStream f = new FileStream(path, FileMode.Open))
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    tpa = (T)formatter.Deserialize(f);
                }
                catch (SerializationException e)
                {
                    Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    throw;
                }
                finally
                {
                    f.Close();
                }
            }


            return tpa;
        }
        #endregion

        /// <summary>
        /// Reconstruct the log of a TPA template using the stats of its node executions.
        /// </summary>
        /// <param name="tpa">The TPA template</param>
        public static TPATemplate ReconstruirLog(TPATemplate tpa)
        {
            PMCode.log.PMLog reconstruirlog = new PMCode.log.PMLog();

            InferredTPA inferred = new InferredTPA(tpa);

            foreach (var item in inferred.stats.PMEventNodesExecutions)
            {
                foreach (var evento in item.Value)
                {
                    reconstruirlog.InsertEventByStartTime(evento);
                }
            }

            //copiar el log
            inferred.AssociatedPMLog.Value = reconstruirlog;

            return inferred.data;
        }
    }
}
