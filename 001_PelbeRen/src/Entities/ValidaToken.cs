/*
 * Six nullable string properties; any member missing from a payload stays null, and code is a
 * string, not a number.
 */
namespace PelbeRen.Entities
{
    public class ValidaToken
    {
        public string? code { get; set; }
        public string? contactEmail { get; set; }
        public string? description { get; set; }
        public string? homeRef { get; set; }
        public string? reasonPhrase { get; set; }
        public string? uri { get; set; }
    }
}
