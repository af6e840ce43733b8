/*
 * A step type that passes its id to the Estado constructor and adds no behaviour of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.designer.TPAControl.VisualElements.Extensions
{
    public class EstadoDecision : Estado
    {
        public EstadoDecision(Guid id) : base(id)
        {
        }
    }
}
