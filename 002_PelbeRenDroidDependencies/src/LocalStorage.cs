using System;
using System.IO;
using Newtonsoft.Json;
using PelbeRen.Entities;
using PelbeRen.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(PelbeRen.Droid.Dependencies.LocalStorage))]
namespace PelbeRen.Droid.Dependencies
{
    /// <summary>
    /// Keeps the app's state (AppModel) as JSON in a file in the app's data folder; null until the
    /// first save.
    /// </summary>
    public class LocalStorage : ILocalStorage
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AppModel.json");

        public AppModel ReadLocalData()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<AppModel>(File.ReadAllText(FilePath)) : null;
        }

        public void SaveLocalData(AppModel appModel)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(appModel));
        }
    }
}
