namespace PelbeRen.Entities.infoAppStore
{
    /// <summary>
    /// App-store lookup reply; its "results" are read straight from the JSON.
    /// </summary>
    public class RootObject
    {
    }
}
