/*
 * Describes an operation on an OT and the target it applies to, which can be a space, a zone or an
 * object, each with its own id and names, along with family and functional dependency data. The
 * two ignored properties pick the most specific target present. ParseOtOperacionObjetoToObjeto
 * copies the object fields into an Objeto.
 */
using SQLite;

namespace RenleZa.Nucleo.Modelo.ot2;

public class OTOperacion
{
    public long? IdOt { get; set; }

    public long? IdOperacion { get; set; }
    public string Nombre { get; set; }

    public long? IdEspacio { get; set; }
    public string NombreEspacio { get; set; }
    public string NombreIdentificadorEspacio { get; set; }
    public long? IdZona { get; set; }
    public string NombreZona { get; set; }
    public string NombreIdentificadorZona { get; set; }

    public long? IdObjeto { get; set; }
    public string NombreObjeto { get; set; }
    public string ReferenciaObjeto { get; set; }
    public string NombreIdentificadorObjeto { get; set; }
    public string NombreCatalogo { get; set; }

    public long? Unidades { get; set; }

    public long? IdFamilia { get; set; }
    public string NombreFamilia { get; set; }
    public long? IdFamiliaObjeto { get; set; }
    public string NombreFamiliaObjeto { get; set; }
    public string NombreRecursivoFamiliaObjeto { get; set; }

    public long? IdDependenciaFuncional { get; set; }
    public string NombreDependenciaFuncional { get; set; }
    public string NombreRecursivoDependenciaFuncional { get; set; }

    /// <summary>
    /// Marked Ignore so the SQLite mapping stores no column for it. It takes the object, else the
    /// zone, else the space. Example: IdObjeto null and IdZona 7 give 7.
    /// </summary>
    [Ignore]
    public long? IdAplicaA { get { return IdObjeto ?? IdZona ?? IdEspacio; } }
    /// <summary>
    /// Uses the same precedence, but for the space it takes NombreIdentificadorEspacio, not
    /// NombreEspacio.
    /// </summary>
    [Ignore]
    public string NombreAplicaA { get { return NombreObjeto ?? NombreZona ?? NombreIdentificadorEspacio; } }


    /// <summary>
    /// Copies only the object-related fields, taking the family from NombreFamiliaObjeto rather
    /// than NombreFamilia. A null argument throws when its first property is read.
    /// </summary>
    public static Objeto ParseOtOperacionObjetoToObjeto(OTOperacion otOperacion)
    {
        long? idObjeto = otOperacion.IdObjeto;
        string nombre = otOperacion.NombreObjeto;
        string nombreIdentificador = otOperacion.NombreIdentificadorObjeto;
        string nombreCatalogo = otOperacion.NombreCatalogo;
        string nombreFamilia = otOperacion.NombreFamiliaObjeto;

        return new Objeto
        {
            Id = idObjeto,
            Nombre = nombre,
            NombreIdentificador = nombreIdentificador,
            NombreCatalogo = nombreCatalogo,
            NombreFamilia = nombreFamilia
        };
    }

}
