using System.Threading.Tasks;

namespace PelbeRen.Interfaces
{
    /// <summary>The platform's file store: saves the bytes under the name and returns the file's path.</summary>
    public interface ISaveFile
    {
        Task<string> SaveFiles(string name, byte[] data);
    }
}
