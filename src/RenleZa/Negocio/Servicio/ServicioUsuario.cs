/*
 * Wraps the user web calls and copies what they return into Ajustes.
 */
using RenleZa.Nucleo.Modelo;
using System;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using System.Threading.Tasks;
using RenleZa.ServicioWeb;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioUsuario
    {
        public async Task<Usuario> ObtenerInformacionUsuario()
        {
            var sw = new ServicioWebUsuario();
            var usuario = await sw.ObtenerUsuario();
            // The user's actions, rules and log flag are stored in Ajustes before returning, so
            // later reads of Ajustes reflect this user.
            Ajustes.AccionesUsuario = usuario.Acciones;
            Ajustes.ReglasUsuario = usuario.Reglas;
            Ajustes.EnviarLog = usuario.EnviarLog;
            return usuario;
        }

        public async Task CambiarPassword(string nombreUsuario, string password, string nuevaPassword, string nuevaPasswordConfirmado)
        {
            var sw = new ServicioWebUsuario();
            await sw.CambiarPassword(nombreUsuario, password, nuevaPassword, nuevaPasswordConfirmado);
            // Reached only if the server call did not throw, and the saved password changes only
            // when RecordarPwd is set.
            if (Ajustes.RecordarPwd)
                Ajustes.PwdUsuario = nuevaPassword;
        }

        public async Task ValidarParametrosConexionUsuario()
        {
            var sw = new ServicioWebUsuario();
            await sw.ValidarParametrosConexionUsuario();
        }
    }
}
