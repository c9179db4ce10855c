using System.Collections.Generic;

namespace RenleZa.Nucleo.Modelo.AtributosLibres
{
    /// <summary>
    /// Modelo de los datos de un atributo libre.
    /// </summary>
    public class AtributoLibre
    {
        /// <summary>
        /// ID del tipo dato sencillo de texto del servidor.
        /// </summary>
        public const long id_tipo_dato_sencillo_texto = 1;

        /// <summary>
        /// ID del tipo dato sencillo de numero del servidor.
        /// </summary>
        public const long id_tipo_dato_sencillo_numero = 2;

        /// <summary>
        /// ID del tipo dato sencillo de fecha del servidor.
        /// </summary>
        public const long id_tipo_dato_sencillo_fecha = 3;

        /// <summary>
        /// ID del tipo dato sencillo de booleano del servidor.
        /// </summary>
        public const long id_tipo_dato_sencillo_booleano = 4;

        /// <summary>
        /// ID del tipo dato sencillo de enumerado del servidor.
        /// </summary>
        public const long id_tipo_dato_sencillo_enumerado = 5;

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Id del atributo libre en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Orden en el que aparece el atributo libre dentro de una agrupación de atributos
        /// </summary>
        public long? OrdenAtributo { get; set; }

        /// <summary>
        /// Etiqueta para mostrar del atributo
        /// </summary>
        public string Etiqueta { get; set; }

        /// <summary>
        /// Nombre de la solapa donde se ve elatributo libre
        /// </summary>
        public string NombreSolapa { get; set; }

        /// <summary>
        /// Orden de la solpa donde aparece el atributo libre
        /// </summary>
        public long? OrdenSolapa { get; set; }

        /// <summary>
        /// Referencia de la solapa
        /// </summary>
        public string ReferenciaSolapa { get; set; }

        /// <summary>
        /// Nombre de la agrupación de atributos en la que pertenece el atributo libre
        /// </summary>
        public string NombreAgrupacion { get; set; }

        /// <summary>
        /// Orden en el que aparece el atributo libre dentro de una solapa
        /// </summary>
        public long? OrdenAgrupacion { get; set; }

        /// <summary>
        /// Id del tipo de dato sencillo en el servidor
        /// <para>
        /// Existen cinco tipos de tipos de datos sencillos que puede tener un atributo libre:
        ///     - Texto
        ///     - Numérico
        ///     - Fecha
        ///     - Booleano
        ///     - Enumerado     
        /// </para>
        /// <para>
        /// Esta propiedad indica el Id en el servidor del tipo de dato sencillo, que a todas luces coincidirá
        /// con los piones anteriores
        ///     - Texto => 1
        ///     - Numérico => 2
        ///     - Fecha => 3
        ///     - Booleano => 4
        ///     - Enumerado => 5    
        /// </para>
        ///   
        /// </summary>
        public long? IdTipoDatoSencillo { get; set; }

        /// <summary>
        /// Tipo de dato del atributo libre
        /// </summary>
        public long? IdTipoDato { get; set; }

        /// <summary>
        /// Longitud máxima de valor que puede tener este atributo libre
        /// </summary>
        public int? LongitudMaxima { get; set; }

        /// <summary>
        /// Indica si el valor de este atributo libre es obligatorio o no
        /// </summary>
        public bool Obligatorio { get; set; } 

        /// <summary>
        /// Valor por defecto del atributo libre
        /// </summary>
        public string ValorDefecto { get; set; }

        /// <summary>
        /// Lista de valores enumerados que tiene este atributo libre. Solo se rellena si su tipo de dato sencillo es enumerado
        /// </summary>
        public List<ValorEnumeradoAtributoLibre> ListaValoresEnumerado { get; set; }

        /// <summary>
        /// Valor actual del atributo libre
        /// </summary>
        public string Valor { get; set; }

        /// <summary>
        /// Id del objeto/solicitud al que está asociado este valor y atributo
        /// </summary>
        public long? IdRegistro { get; set; }

        /// <summary>
        /// Nombre de la entidad al que está asociado este valor y atributo
        /// </summary>
        public string NombreEntidad { get; set; }

        /// <summary>
        /// Orden
        /// </summary>
        public long? Orden { get; set; }

        /// <summary>
        /// Indica si el valor está o no pendiente de subir al servidor
        /// </summary>
        public bool PendienteSinc { get; set; } = false;

        /// <summary>
        /// Indica si este atributo libre es obligatorio o no.
        ///     - Enumerado solo es obligatorio si tiene valores y la propiedad <see cref="AtributoLibre.Obligatorio"/> lo indica
        ///     - El resto de tipos dependerán de la propiedad <see cref="AtributoLibre.Obligatorio"/>
        /// </summary>
        /// <returns></returns>
        public bool CampoObligatorio()
        {
            // Handles the five simple types declared above: 1 text, 2 number, 3 date, 4 boolean
            // and 5 enumerated. A null type id skips the switch and ends at the final return.
            if (IdTipoDatoSencillo != null)
            {
                switch (IdTipoDatoSencillo)
                {
                    // Text, number, date and boolean follow Obligatorio unchanged. For example, a
                    // date attribute with Obligatorio true is required even if it has a
                    // ValorDefecto.
                    case id_tipo_dato_sencillo_texto://texto
                    case id_tipo_dato_sencillo_numero://numero
                    case id_tipo_dato_sencillo_fecha://fecha
                    case id_tipo_dato_sencillo_booleano://booleano
                        return Obligatorio;
                    // An enumerated attribute is required only when there is at least one value to
                    // choose. With Obligatorio true but ListaValoresEnumerado null or empty, the
                    // result is false, so no value is demanded when none can be picked. With
                    // Obligatorio false the result is false whatever the list holds.
                    case id_tipo_dato_sencillo_enumerado://enumerado
                        return (ListaValoresEnumerado != null && ListaValoresEnumerado.Count > 0 && Obligatorio);
                }
            }

            // Reached when IdTipoDatoSencillo is null or is an id outside 1–5, for example 7. In
            // both cases Obligatorio alone decides.
            return Obligatorio;
        }
    }
}
