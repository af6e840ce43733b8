/*
 * Builds an editing form for an object by reflection: one row per public property, with the
 * property's name on the left and a control bound to that property on the right. SetObjectFields
 * walks the properties and asks createName and createValue for each pair. createValue tries an
 * ObjectEditorAttibute on the property first, then an enum combo box, then a multi-line text box
 * for string arrays, and otherwise a plain text box. Every editor binds to the property by name
 * with the edited object as source, so changes flow back through WPF data binding rather than
 * through code here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Globalization;

namespace telvatia.pmapp.visual.common
{
    /// <summary>
    /// Put on a property to replace the editor that createValue would pick by type. The subclass
    /// builds the control for that property of that object.
    /// </summary>
    public abstract class ObjectEditorAttibute : Attribute
    {
        public abstract UIElement getObjectEditorControl(PropertyInfo pi, object obj);
    }

    /// <summary>
    /// Un control que crea muestra el valor de una propiedad de un objeto y te permite modificarla 
    /// en base a el tipo de la propiedad
    /// </summary>
    public class VerticalObjectEditor: StackPanel
    {

        public VerticalObjectEditor()
        {
            // Horizontal, so the names grid and the values grid sit side by side. The rows stack
            // inside each grid.
            this.Orientation = Orientation.Horizontal;
        }


        /// <summary>
        /// Crea el label que muestra el nombre de una propiedad
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        private UIElement createName(PropertyInfo pi)
        {
            // A DisplayName attribute overrides the raw property name.
            var label = pi.Name;
            var displayNameAttribute = pi.GetCustomAttribute<DisplayNameAttribute>();
            if (displayNameAttribute != null)
                label = displayNameAttribute.DisplayName;

            Label l = new Label { Content = label };

            return l;
        }

        private UIElement createStringArrayEditor(PropertyInfo pi, object obj)
        {
            var tb = new TextBox { AcceptsReturn = true, MinWidth = 30 };
            tb.SetBinding(TextBox.TextProperty, new Binding(pi.Name) { Source = obj, Converter = new StringArrayConverter() });
            return tb;
        }

        private class StringArrayConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var lines = value as string[];
                return lines == null ? string.Empty : string.Join(Environment.NewLine, lines);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = value as string;
                return text == null ? null : text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            }
        }

        private UIElement createEnumValueEditor(PropertyInfo pi, object obj)
        {
            
            return CreateBindingCombobox(obj, pi.Name, Enum.GetValues(pi.PropertyType));
        }

        private UIElement createDefaultValueEditor(PropertyInfo pi, object obj)
        {
            if (pi.GetSetMethod() == null)
            {
                var tb = new TextBox { IsReadOnly = true, MinWidth = 30 };
                tb.SetBinding(TextBox.TextProperty, new Binding(pi.Name) { Source = obj, Mode = BindingMode.OneWay });
                return tb;
            }
            return CreateBindingTextBox(obj, pi.Name);
        }
      
       
        /// <summary>
        /// The binding uses the default mode, which for TextBox.Text is two-way and writes back
        /// when the box loses focus. Multiline only lets Enter insert line breaks.
        /// </summary>
        public static TextBox CreateBindingTextBox(object src, string propertyName, bool Multiline = false, int minWidth = 30)
        {
            TextBox tb = new TextBox();
            tb.AcceptsReturn = Multiline;
            tb.MinWidth = minWidth;
            Binding binding = new Binding();
            binding.Path = new PropertyPath(propertyName);
            binding.Source = src;
            tb.SetBinding(TextBox.TextProperty, binding);
            return tb;
        }

        /// <summary>
        /// The items are the enum's values themselves, so the selected item can be written straight
        /// to the property. SelectedItem binds two-way by default.
        /// </summary>
        public static ComboBox CreateBindingCombobox(object src, string propertyName, System.Collections.IEnumerable Items)
        {
            ComboBox tb = new ComboBox();
            tb.ItemsSource = Items;
            Binding binding = new Binding(propertyName);
            binding.Source = src;
            tb.SetBinding(ComboBox.SelectedItemProperty, binding);
            return tb;
        }

        /// <summary>
        /// Si la propiedad tiene atributo, devuelve un gui especial
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UIElement CreateValueFromAttribute(PropertyInfo pi, object obj)
        {
            // Only the first matching attribute that reflection returns is used. With none, the
            // result is null and createValue falls back to the type-based editors.
            var attr = pi.GetCustomAttributes<ObjectEditorAttibute>();

            foreach (var atrrib in attr)
            {
                return atrrib.getObjectEditorControl(pi, obj);
            }

            return null;
        }

        /// <summary>
        /// Crea el control que muestra el valor de una propiedad y te deja modificarlo
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UIElement createValue(PropertyInfo pi, object obj)
        {

            // The order of the checks decides the editor. The attribute comes first, so an
            // attribute on an enum or string[] property wins over the type rules.
            var uielement = CreateValueFromAttribute(pi, obj);

            if (uielement != null)
            {
                return uielement;
            }
            else if (pi.PropertyType.IsEnum)
            {
               return createEnumValueEditor(pi, obj);
            }
            else if (pi.PropertyType.Equals(typeof(string[])))
            {
                return createStringArrayEditor(pi, obj);
            }
            else
            {
                return createDefaultValueEditor(pi, obj);
            }

        }

        /// <summary>
        /// Edita un objeto, creando los campos necesarios
        /// </summary>
        /// <param name="obj"></param>
        public void SetObjectFields(object obj)
        {
            // Clearing first lets the editor be reused for another object. Each call rebuilds both
            // columns.
            this.Children.Clear();

            var propertyInfo = obj.GetType().GetProperties();

            // Both grids have one column and get the same height from the horizontal panel, with
            // the same number of rows, so the i-th name lines up with the i-th editor.
            var containerNames = new UniformGrid { Columns = 1 };
            var containerValues = new UniformGrid { Columns = 1 };

            foreach (var pi in propertyInfo)
            {
                containerNames.Children.Add(this.createName(pi));
                containerValues.Children.Add(this.createValue(pi, obj));
            }

            this.Children.Add(containerNames);
            this.Children.Add(containerValues);
        }
    }

    /// <summary>
    /// Nun atributo que indica que el campo de porpiedad contiene palabras que el log muestra resaltadas
    /// </summary>
    public class ListKeyWordsPropertyAttribute : ObjectEditorAttibute
    {
        /// <summary>
        /// Gives the marked property the same multi-line text box that string[] properties get,
        /// even if its type would pick another editor.
        /// </summary>
        public override UIElement getObjectEditorControl(PropertyInfo pi, object obj)
        {
            return VerticalObjectEditor.CreateBindingTextBox(obj, pi.Name, true, 30);
        }
    }
}
