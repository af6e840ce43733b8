/*
 * Builds WPF context menus from items that each carry an action and optional sub-items. Clicking
 * an item runs its action and, if it has sub-items, opens them as a new context menu at the
 * position last used by any menu.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using ValdeLio.Common.Helpers;

namespace ValdeLio.Common.TPAControl.Helpers
{
    class ContextMenuItem : MenuItem
    {
        Action accion;
        private ContextMenuItem[] Items;
        public ContextMenuItem(string head, Action a, params ContextMenuItem[] sub)
        {
            Header = head;
            accion = a;
            Items = sub;
            Click += new RoutedEventHandler(ContextMenuItem_Click);
        }

        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (accion != null)
                accion();
            // Sub-items open as a separate context menu rather than a nested submenu, placed at
            // the shared static position.
            if (Items.Length != 0)
            {
                ContextualMenuFactory Factory = new ContextualMenuFactory(Items);
                Factory.Show();
            }
        }
    }
    class ContextualMenuFactory
    {
        /// <summary>
        /// Static, so shared by every factory: Show() without a point reuses the position from the
        /// last Show(Point) call.
        /// </summary>
        public static Point posicion;
        ContextMenuItem[] items;
        public ContextualMenuFactory()
        {
        }
        public ContextualMenuFactory(params ContextMenuItem[] i)
        {
            items = i;
        }
        private ContextMenu Create(ContextMenuItem[] li)
        {
            items = li;
            return Create();
        }
        private ContextMenu Create()
        {
            ContextMenu cm = new ContextMenu();
            foreach (ContextMenuItem m in items)
            {
                ItemsControl owner = m.Parent as ItemsControl;
                if (owner != null)
                    owner.Items.Remove(m);
                cm.Items.Add(m);
            }
            return cm;
        }
        public void Show()
        {
            Show(posicion);
        }
        public void Show(Point pos)
        {
            posicion = pos;
            ContextMenu cm = Create();
            cm.HorizontalOffset = posicion.X;
            cm.VerticalOffset = posicion.Y;
            cm.IsOpen = true;
        }
    }
}
