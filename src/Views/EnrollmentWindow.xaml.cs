using System;
using System.Windows;
using DraveLia.MyProjectName.Models;

namespace DraveLia.MyProjectName.Views
{
    /// <summary>
    /// Hosts the reader's enrollment control for one employee.
    /// </summary>
    public partial class EnrollmentWindow : Window
    {
        public EnrollmentWindow(EnrollmentViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The reader is looked up once the window is shown, then the control goes into the host.
            Loaded += async (_, _) =>
            {
                try
                {
                    await viewModel.GetReaders();
                    await viewModel.StartEnrollment(EnrollmentHost);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                }
            };
        }
    }
}
