/*
 * A Freezable holding one object in the Value dependency property, so that a binding can be set on
 * an object that inherits a data context.
 */
using System.Windows;

namespace DraveLia.MyProjectName.Models
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// WPF calls this when it clones or freezes the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingProxy));
    }
}
