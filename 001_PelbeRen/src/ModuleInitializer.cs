/*
 * Declares a static class with one internal, parameterless Initialize method.
 */
namespace PelbeRen
{
    static class ModuleInitializer
    {
        static internal void Initialize()
        {
        }
    }
}
