/*
 * Represents one log entry with its date, reason, observations and error text, and the app
 * version, platform and OS it came from; IdApp is its only id.
 */
using System;
namespace Renrotix.Nucleo.Modelo
{
    public class RegistroLog
    {
        public long? IdApp { get; set; }
        public DateTime? Fecha { get; set; }
        public string Motivo { get; set; }
        public string Observaciones { get; set; }
        public string Error { get; set; }
        public string VersionApp { get; set; }
        public string Plataforma { get; set; }
        public string SO { get; set; }
    }
}
