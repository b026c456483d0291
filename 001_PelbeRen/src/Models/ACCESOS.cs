namespace PelbeRen.Models
{
    /// <summary>
    /// The entry that opens the facilities map (MapaPorFiltros): the bottom bar (NONE), the MARSS
    /// tile and Código infarto.
    /// </summary>
    public enum ACCESOS
    {
        NONE, MARSS, CI
    }
}
