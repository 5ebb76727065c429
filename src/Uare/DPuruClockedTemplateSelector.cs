/*
 * Chooses the item template for an action row by the runtime type of its view model, from four
 * templates assigned through its properties.
 */
using DraveLia.MyProjectName.Models;
using System.Windows;
using System.Windows.Controls;

namespace DraveLia.MyProjectName.Uare
{
    public class DPuruClockedTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DPuruClockedInItemTemplate { get; set; }
        public DataTemplate DPuruClockedOutItemTemplate { get; set; }
        public DataTemplate DPuruBreakInItemTemplate { get; set; }
        public DataTemplate DPuruBreakOutItemTemplate { get; set; }

        /// <summary>
        /// Checks run in order, and the first type test that passes wins. A matching type whose
        /// template property is unset throws ArgumentNullException. Any other item falls back to
        /// the base selector, which returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DPuruActionClockedInViewModel)
            {
                return DPuruClockedInItemTemplate ?? throw new ArgumentNullException(nameof(DPuruClockedInItemTemplate));
            }
            else if (item is DPuruActionClockedOutViewModel)
            {
                return DPuruClockedOutItemTemplate ?? throw new ArgumentNullException(nameof(DPuruClockedOutItemTemplate));
            }
            else if (item is DPuruActionBreakInViewModel)
            {
                return DPuruBreakInItemTemplate ?? throw new ArgumentNullException(nameof(DPuruBreakInItemTemplate));
            }
            else if (item is DPuruActionBreakOutViewModel)
            {
                return DPuruBreakOutItemTemplate ?? throw new ArgumentNullException(nameof(DPuruBreakOutItemTemplate));
            }
            else
            {
                return base.SelectTemplate(item, container);
            }
        }
    }
}
