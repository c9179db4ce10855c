using RenleZa.Nucleo.Elementos;

namespace RenleZa.Persistencia
{
    /// <summary>
    /// Raised for failures in the persistence layer; derives from ElneTia so one handler can
    /// cover all storage errors.
    /// </summary>
    public class PersistenciaException : ElneTia
    {
        public PersistenciaException() : base()
        {
        }

        public PersistenciaException(string message) : base(message)
        {
        }

        public PersistenciaException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
