/*
 * Extension helpers for WPF views. One is a recursive visual-tree search for a button carrying a
 * given CommandParameter type. The other two fill an ObservableCollection from a sequence,
 * checking cancellation before each item.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DraveLia.MyProjectName.Models.Core
{
    public static class ViewModelHelper
    {
        /// <summary>
        /// Searches depth-first: each child is tested before its own descendants, and the first
        /// match wins. The out parameter button is null when nothing matches.
        /// </summary>
        public static bool TryGetButton<T1, T2>(this DependencyObject reference, out T1 button)
                  where T1 : ButtonBase where T2 : UserControl
        {
            button = default;

            int count = VisualTreeHelper.GetChildrenCount(reference);
            for (int i = 0; i < count; ++i)
            {
                var current = VisualTreeHelper.GetChild(reference, i);
                if (current is T1 t1 && t1.CommandParameter is T2)
                {
                    button = t1;
                    return true;
                }

                if (current.TryGetButton<T1, T2>(out button))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Clears first, so a cancellation midway leaves dest holding only the items added so far.
        /// </summary>
        public static void Assigen<T>(this ObservableCollection<T> dest, IEnumerable<T> source, CancellationToken cancellationToken = default) where T : class
        {
            dest.Clear();
            foreach (var item in source)
            {
                cancellationToken.ThrowIfCancellationRequested();
                dest.Add(item);
            }
        }

        /// <summary>
        /// Does not clear dest. It appends, running action on each item just before adding it.
        /// </summary>
        public static void Assigen<T>(this ObservableCollection<T> dest, IEnumerable<T> source, Action<T> action, CancellationToken cancellationToken = default) where T : class
        {
            foreach (var item in source)
            {
                cancellationToken.ThrowIfCancellationRequested();
                action(item);
                dest.Add(item);
            }
        }
    }
}
