using System;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;


namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// Clase que registra objetos del tipo Operario.cs en la tabla operario de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(OperarioDAO.NOMBRE_TABLA)]
    public class OperarioDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "operario";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna idusuario de la tabla
        /// </summary>
        public const string COLUMNA_ID_USUARIO = "id_usuario";

        /// <summary>
        /// Constante con el nombre de la columna nombre usuario de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE_USUARIO = "nombre_usuario";

        /// <summary>
        /// Constante con el nombre de la columna siglas usuario de la tabla
        /// </summary>
        public const string COLUMNA_SIGLAS_USUARIO = "siglas_usuario";

        /// <summary>
        /// Constante con el nombre de la columna comentarios de la tabla
        /// </summary>
        public const string COLUMNA_COMENTARIOS = "comentarios";

        /// <summary>
        /// Constante con el nombre de la columna idgrupotecnicos de la tabla
        /// </summary>
        public const string COLUMNA_ID_GRUPO_TECNICOS = "id_grupo_tecnicos";

        /// <summary>
        /// Constante con el nombre de la columna nombre grupotecnicos de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE_GRUPO_TECNICOS = "nombre_grupo_tecnicos";

        /// <summary>
        /// Constante con el nombre de la columna fecha baja de la tabla
        /// </summary>
        public const string COLUMNA_FECHA_BAJA = "fecha_baja";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_operario_id";


        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del operario
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Id del usuario de la app
        /// </summary>
        [Column(COLUMNA_ID_USUARIO)]
        public long? IdUsuario { get; set; }

        /// <summary>
        /// Nombre del usuario de la app
        /// </summary>
        [Column(COLUMNA_NOMBRE_USUARIO)]
        public string NombreUsuario { get; set; }

        /// <summary>
        /// Siglas del usuario de la app
        /// </summary>
        [Column(COLUMNA_SIGLAS_USUARIO)]
        public string SiglasUsuario { get; set; }

        /// <summary>
        /// Comentarios
        /// </summary>
        [Column(COLUMNA_COMENTARIOS)]
        public string Comentarios { get; set; }

        /// <summary>
        /// Id del grupo de técnicos
        /// </summary>
        [Column(COLUMNA_ID_GRUPO_TECNICOS)]
        public long? IdGrupoTecnicos { get; set; }

        /// <summary>
        /// Nombre del grupo de técnicos
        /// </summary>
        [Column(COLUMNA_NOMBRE_GRUPO_TECNICOS)]
        public string NombreGrupoTecnicos { get; set; }

        /// <summary>
        /// Fecha baja
        /// </summary>
        [Column(COLUMNA_FECHA_BAJA)]
        public DateTime? FechaBaja { get; set; }

        /// <summary>
        /// Parameterless constructor used for rows read from the operario table.
        /// </summary>
        public OperarioDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto Operario al DAO
        /// </summary>
        /// <param name="operario">Operario</param>
        /// <returns>OperarioDAO</returns>
        public static OperarioDAO Parse(Operario operario)
        {
            //Base de datos
            BaseDatosOperario BDOperario = new BaseDatosOperario();

            //Id app del objeto
            long? idApp = operario.IdApp ?? BDOperario.ObtenerIdApp(operario.Id);

            //Id api
            long? id = operario.Id;

            //Nombre
            var nombre = operario.Nombre;

            //Id de usuario de app
            var idUsuario = operario.IdUsuario;

            //Nombre del usuario de la app
            var nombreUsuario = operario.NombreUsuario;

            //Siglas del usuario de la app
            var siglasUsuario = operario.SiglasUsuario;

            //Comentarios
            var comentarios = operario.Comentarios;

            //Id del grupo de técnicos
            var idGrupoTecnicos = operario.IdGrupoTecnicos;

            //Nombre del grupo de técnicos
            var nombreGrupoTecnicos = operario.NombreGrupoTecnicos;

            //Fecha baja
            var fechaBaja = operario.FechaBaja;


            //Objeto DAO a partir del objeto Operario
            OperarioDAO operarioDAO = new OperarioDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdUsuario = idUsuario,
                NombreUsuario = nombreUsuario,
                SiglasUsuario = siglasUsuario,
                Comentarios = comentarios,
                IdGrupoTecnicos = idGrupoTecnicos,
                NombreGrupoTecnicos = nombreGrupoTecnicos,
                FechaBaja = fechaBaja
            };

            // Reuses the local key, or looks it up by the nullable API id, so an operator that is
            // already stored updates its row and a missing API id does not throw. FechaBaja is
            // copied without NormalizarFecha, unlike the dates in NotificacionDAO and
            // RegistroLogDAO, so it is stored as given. A null FechaBaja stays null. IdUsuario and
            // IdGrupoTecnicos are copied as API ids.
            return operarioDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>Operario</returns>
        public Operario ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Id de usuario de app
            var idUsuario = IdUsuario;

            //Nombre del usuario de la app
            var nombreUsuario = NombreUsuario;

            //Siglas del usuario de la app
            var siglasUsuario = SiglasUsuario;

            //Comentarios
            var comentarios = Comentarios;

            //Id del grupo de técnicos
            var idGrupoTecnicos = IdGrupoTecnicos;

            //Nombre del grupo de técnicos
            var nombreGrupoTecnicos = NombreGrupoTecnicos;

            //Fecha baja
            var fechaBaja = FechaBaja;

            //Creación del objeto Operario
            Operario operario = new Operario
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdUsuario = idUsuario,
                NombreUsuario = nombreUsuario,
                SiglasUsuario = siglasUsuario,
                Comentarios = comentarios,
                IdGrupoTecnicos = idGrupoTecnicos,
                NombreGrupoTecnicos = nombreGrupoTecnicos,
                FechaBaja = fechaBaja
            };

            // Copies every column back, including the local key. FechaBaja is returned as stored,
            // with no ObtenerFechaLocal step, which matches Parse storing it without
            // NormalizarFecha.
            return operario;
        }
    }
}
