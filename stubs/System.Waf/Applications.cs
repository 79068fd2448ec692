// Stand-in for the System.Waf packages, which no registry here serves: the module and view-model
// members that CalteTor's plug-ins call.
using System.ComponentModel;

namespace System.Waf.Applications
{
    public interface IView
    {
        object DataContext { get; set; }
    }

    public interface IModuleController
    {
        void Initialize();
        void Run();
        void Shutdown();
    }

    /// <summary>
    /// Becomes the DataContext of its view.
    /// </summary>
    public abstract class ViewModel<TView> : INotifyPropertyChanged where TView : IView
    {
        protected ViewModel(TView view)
        {
            View = view;
            view.DataContext = this;
        }

        public TView View { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
