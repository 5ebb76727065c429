/*
 * Shows exported report page images from disk, stacked in a scrolling modal window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DraveLia.MyProjectName.FastReport
{
    public static class PreviewExtensions
    {
        /// <summary>
        /// Shows the exported page images, one under another, in a plain window.
        /// </summary>
        public static void PreviewImages(this List<string> imageFiles)
        {
            var pages = new StackPanel();
            foreach (var imageFile in imageFiles)
            {
                var page = new BitmapImage();
                page.BeginInit();
                // OnLoad reads the whole file at EndInit, so the image file is not kept open
                // afterwards.
                page.CacheOption = BitmapCacheOption.OnLoad;
                // Each path must be absolute, because new Uri throws on a relative one.
                page.UriSource = new Uri(imageFile);
                page.EndInit();
                pages.Children.Add(new Image { Source = page, MaxWidth = 850, Margin = new Thickness(8) });
            }

            new Window { Title = "Preview", Width = 900, Height = 1000, Content = new ScrollViewer { Content = pages } }.ShowDialog();
        }
    }
}
