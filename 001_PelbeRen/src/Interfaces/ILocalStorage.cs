using PelbeRen.Entities;

namespace PelbeRen.Interfaces
{
    /// <summary>The platform's store of the app's state (AppModel); null before the first save.</summary>
    public interface ILocalStorage
    {
        AppModel ReadLocalData();
        void SaveLocalData(AppModel appModel);
    }
}
