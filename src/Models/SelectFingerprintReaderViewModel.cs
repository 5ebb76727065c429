/*
 * Lists the readers given at construction and, on each change of selection, sends a
 * ViewModelMessage through the default weak-reference messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DPUruNet;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models
{
    public partial class SelectFingerprintReaderViewModel : ObservableObject
    {
        [ObservableProperty]
        private ObservableCollection<Reader> readers = [];

        private Reader _selectedReader;
        public Reader SelectedReader
        {
            get => _selectedReader;

            set
            {
                if (SetProperty(ref _selectedReader, value))
                {
                    // Clearing the selection sends "Selected reader: " with no name, because the
                    // null-conditional chain yields null.
                    WeakReferenceMessenger.Default.Send(new ViewModelMessage("Selected reader: " + value?.Description.Id.ProductName, "Done"));
                }
            }
        }

        /// <summary>
        /// Readers is filled once from this argument and does not follow later changes to it.
        /// </summary>
        public SelectFingerprintReaderViewModel(ReaderCollection readers)
        {
            foreach (var reader in readers)
            {
                Readers.Add(reader);
            }
        }
    }
}
