/*
 * Base class for view models that raises PropertyChanged only when a backing field really changes.
 * Setters pass the new value and a ref to their field to NotifyPropertyChanged. CallerMemberName
 * fills in the property name, so the call must be made inside the property itself for the right
 * name to be sent. GetPropertyName reads a member name from a lambda, and InvokeAction forwards
 * UI-thread work to InvokeHelper.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Telvatia.Windows.Visual.Utils.WPF
{
    /// <summary>
    /// Implementación genérica de la interfaz <see cref="INotifyPropertyChanged"/>,
    /// usado para notificar los cambios de propiedad para cualquier modelo.
    /// </summary>
    using System.ComponentModel;
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Ocurre cuando el valor de una propiedad del modelo ha cambiado.
        /// </summary>
        /// <remarks>Obligatorio cuando se implementa <see cref="INotifyPropertyChanged"/></remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Asigna el valor especificado de inmediato a la propiedad subyacente (no emite <see cref="PropertyChanged"/> evento).
        /// </summary>
        protected bool PropertySetValue<T>(T value, ref T currentValueField)
        {
            // A null value is never compared, so assigning null always counts as a change and
            // notifies, even when the field is already null.
            if (value != null)
            {
                if (value.Equals(currentValueField))
                    return false;
            }

            currentValueField = value;
            return true;
        }

        /// <summary>
        /// Lanza un evento <see cref="PropertyChanged"/> para la propiedad indicada.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // Handlers run synchronously on the thread that changed the property.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Asigna el valor especificado a la propiedad subyacente y lanza el evento <see cref="PropertyChanged"/>.
        /// </summary>
        protected bool NotifyPropertyChanged<T>(T value, ref T currentValueField, [CallerMemberName]string propertyName = "")
        {
            // Assigns first and notifies afterwards, so handlers read the new value.
            bool result = PropertySetValue(value, ref currentValueField);
            if (result)
                NotifyPropertyChanged(propertyName);

            return result;
        }

        /// <summary>
        /// Obtiene el nombre de la propiedad óptima.
        /// </summary>
        /// <example>
        /// var viewModel = new MyViewModel();
        /// <para /> string propertyName = PropertyObserver.GetPropertyName(() => viewModel.PersonApellido);
        /// </example>
        public static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // Only a direct member access qualifies: () => obj.Name returns "Name", while a method
            // call or a constant body throws.
            var memberExpression = expr.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
            }

            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it, just as InvokeHelper.InvokeAction
        /// does.
        /// </summary>
        public void InvokeAction(Action action, DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            InvokeHelper.InvokeAction(action, priority);

        }


    }
}
