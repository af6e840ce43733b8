/*
 * Abstract rule contract: subclasses supply a name and a test on a transition within a template,
 * and inherit logging from VerbosityAlgorithm.
 */
using System;
using PMCode.models.tpa;
using Telvatia.Utils;

namespace PMCode.algorithm.PALIA.core
{
    public abstract class ReglaFusionTransicion : VerbosityAlgorithm 
    {
        public abstract String getName();
        public abstract bool AplicaRegla(TPATemplate.NodeTransition T, TPATemplate sc);

        public ReglaFusionTransicion(SharedLog t) : base(t)
        {
        }
    }
}
