/*
 * Person data held in Renapo.persona; every field, including fechaNacimiento and nss, is a string.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class PersonaRenapo
    {
        public string fechaNacimiento {get; set;}
        public string nombre {get; set;}
        public string nss {get; set;}
        public string primerApellido {get; set;}
        public string segundoApellido {get; set;}
        public string sexo {get; set;}
    }
}
