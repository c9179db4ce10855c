using RenleZa.Nucleo.Elementos;

namespace RenleZa.Persistencia
{
    /// <summary>
    /// Raised for failures of the on-device database layer; being a ElneTia, callers catching
    /// that base type also catch it.
    /// </summary>
    public class BaseDatosException : ElneTia
    {
        public BaseDatosException() : base()
        {
        }

        public BaseDatosException(string message) : base(message)
        {
        }

        public BaseDatosException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
