namespace PelbeRen.Models
{
    /// <summary>
    /// The features a home tile opens (MenuOptionsModel.Pagina), in the order of the home page.
    /// </summary>
    public enum PAGES
    {
        INSTALACIONES_PAGE, PERMISO_COVID, CITA_MEDICA_FAMILIAR, CHKT_EN_LINEA, VIGENCIA_DERECHOS, ALTA_CAMBIO_CLINICA,
        INFORMATE_FAMILIAR, LICENCIA_140_BIS, RPCI, CODIGO_INFARTO, REGISTRO_DISCAPACIDAD, VIOLENCIA_FAMILIAR,
        CONSTANCIA_SEMANAS_COTIZADAS, CONSTANCIA_NO_DERECHOHABIENCIA
    }
}
