using System;
using System.IO;
using System.Threading.Tasks;
using PelbeRen.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(PelbeRen.Droid.Dependencies.SaveFile))]
namespace PelbeRen.Droid.Dependencies
{
    /// <summary>Writes a file the app downloads to the app's data folder and returns its path.</summary>
    public class SaveFile : ISaveFile
    {
        public async Task<string> SaveFiles(string name, byte[] data)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            string path = Path.Combine(folder, name);
            await File.WriteAllBytesAsync(path, data);
            return path;
        }
    }
}
