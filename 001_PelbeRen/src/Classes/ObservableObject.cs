using System.ComponentModel;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;

namespace PelbeRen.Classes
{
    /// <summary>
    /// Base of the view models: property change notification, the dialogs service and the page
    /// state. Waiting means the page takes input (IsWaiting, bound to IsEnabled); Processing means
    /// a request is running (IsProcessing, bound to the activity indicator).
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected IUserDialogs Dialogs { get; }

        public ObservableObject()
        {
        }

        public ObservableObject(IUserDialogs dialogs)
        {
            Dialogs = dialogs;
        }

        bool isWaiting = true;
        public bool IsWaiting
        {
            get => isWaiting;
            set { isWaiting = value; OnPropertyChanged(); }
        }

        bool isProcessing;
        public bool IsProcessing
        {
            get => isProcessing;
            set { isProcessing = value; OnPropertyChanged(); }
        }

        public void SetPageState(AppEnumerators.PageStateEnum state)
        {
            IsProcessing = state == AppEnumerators.PageStateEnum.Processing;
            IsWaiting = state == AppEnumerators.PageStateEnum.Waiting;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
