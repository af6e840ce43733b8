/*
 * Base canvas for drawable automaton elements that shows selection as a drop shadow. A transient
 * selection uses ColorSeleccion with a wide blur, and a persistent one uses ColorSeleccionFija
 * with a narrow blur. Once an element is persistently selected, plain Selecciona and Deselecciona
 * calls leave it alone until Deselecciona(true) releases it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using ValdeLio.Common.Helpers;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    public class ElementoTPA : Canvas
    {
        public Color ColorSeleccion = System.Windows.Media.Colors.Black;
        public Color ColorSeleccionFija = System.Windows.Media.Colors.Yellow;

        /// <summary>
        /// Seleccion Persistente
        /// </summary>
        public bool SeleccionMantenida { get; private set; } = false;

        public ElementoTPA() {
        }

        public void Selecciona(bool mantener = false) {
            if (mantener) {
                SeleccionMantenida = true;
                // Effects are queued on the element's dispatcher while SeleccionMantenida changes
                // at once, so for a moment the flag can be ahead of the visible shadow.
                this.Dispatcher.BeginInvoke(new Action(EfectoSeleccionFija), null);
            } else if (SeleccionMantenida) {
                //No hace nada.. en fija no tocar
            } else {
                this.Dispatcher.BeginInvoke(new Action(EfectoSeleccion), null);
            }
        }

        public void Deselecciona(bool soltar = false) {
            // Clears the shadow when the selection is transient, or when soltar forces a
            // persistent one to be released.
            if (!SeleccionMantenida | soltar) {
                SeleccionMantenida = false;
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.Effect = null;
                }), null);
            }
        }

        #region Efectovisual

        private void EfectoSeleccionFija() {
            this.Effect = new DropShadowEffect()
            {
                BlurRadius = 10,
                Color = ColorSeleccionFija,
                Opacity = 100,
                ShadowDepth = 1,
                Direction = 0
            };
        }
        private void EfectoSeleccion() {
            this.Effect = new DropShadowEffect
            {
                BlurRadius = 40,
                Color = ColorSeleccion,
                Opacity = 100,
                ShadowDepth = 1,
                Direction = 0
            };
        }
        #endregion


    }
}
