/*
 * Describes one free attribute. It holds the definition (label, tab and grouping placement, simple
 * data type, maximum length, required flag, default value and enumerated options) and a value
 * bound to a record. CampoObligatorio decides whether the field must be filled, using the simple
 * data type constants below.
 */
namespace Renrotix.Nucleo.Modelo.AtributosLibres;

public class AtributoLibre
{
    /// <summary>
    /// These values are compared with IdTipoDatoSencillo. Only the enumerated one (5) changes what
    /// CampoObligatorio answers.
    /// </summary>
    public const long id_tipo_dato_sencillo_texto = 1;
    public const long id_tipo_dato_sencillo_numero = 2;
    public const long id_tipo_dato_sencillo_fecha = 3;
    public const long id_tipo_dato_sencillo_booleano = 4;
    public const long id_tipo_dato_sencillo_enumerado = 5;


    //campos tabla
    public long? IdApp { get; set; }
    public long? Id { get; set; }
    public long? OrdenAtributo { get; set; }

    public string Etiqueta { get; set; }
    public string NombreSolapa { get; set; }
    public long? OrdenSolapa { get; set; }     //entero
    public string ReferenciaSolapa { get; set; }
    public string NombreAgrupacion { get; set; }
    public long? OrdenAgrupacion { get; set; }

    public long? IdTipoDatoSencillo { get; set; }
    public long? IdTipoDato { get; set; }
    public int? LongitudMaxima { get; set; }
    public bool Obligatorio { get; set; }
    public string ValorDefecto { get; set; }

    public List<ValorEnumeradoAtributoLibre> ListaValoresEnumerado { get; set; }


    //campos referencia al rvalor
    public string Valor { get; set; }
    public long? IdRegistro { get; set; }

    public string NombreEntidad { get; set; }

    public long? Orden { get; set; }

    public bool PendienteSinc { get; set; }

    /// <summary>
    /// Example: an enumerated attribute with Obligatorio true and a null or empty
    /// ListaValoresEnumerado returns false. Any other type returns Obligatorio unchanged, and so
    /// does a null IdTipoDatoSencillo.
    /// </summary>
    public bool CampoObligatorio()
    {
        //Los enumerados sin valores son tratados como si fuesen no obligatorios
        return IdTipoDatoSencillo == id_tipo_dato_sencillo_enumerado
            ? ListaValoresEnumerado != null && ListaValoresEnumerado.Count > 0 && Obligatorio
            : Obligatorio;
    }
}
