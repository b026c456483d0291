namespace PelbeRen.Entities
{
    /// <summary>
    /// Request body that registers the card photo, sent as Base64 text in imagen.
    /// </summary>
    public class NuevaFotoCartilla
    {
        public string cveCurp { get; set; }
        public string imagen { get; set; }
    }
}
