using System.ComponentModel;
using System.Runtime.CompilerServices;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.Interfaz
{
    /// <summary>
    /// Base of the bindable wrappers over a model (InterfazOT, InterfazTarea ...): change
    /// notification and the two ways a wrapper writes a value, into its own field or straight into
    /// the wrapped model.
    /// </summary>
    public abstract class InterfazBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null name tells bindings that every property changed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// PropertyChanged is raised only when the value differs under default equality.
        /// </summary>
        public void SetValue<T>(ref T backingField, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return;

            backingField = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Writes the value into the wrapped model through the setter and always raises
        /// PropertyChanged, since the old value is not known here.
        /// </summary>
        public void SetValue<T>(Action<T> setter, T value, [CallerMemberName] string propertyName = "")
        {
            setter(value);
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Logs the innermost exception and tells the user with a toast: the message of a
        /// ElneTia, otherwise the generic error text.
        /// </summary>
        public void TratarExcepcion(Exception e, string mensajeLog, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            Exception innerException = e;
            while (innerException.InnerException != null)
            {
                innerException = innerException.InnerException;
            }

            Log.e(mensajeLog, innerException, sourceFilePath, memberName);
            UtilidadesDialogos.Toast(e is ElneTia ? e.Message : Traductor.Traducir("general.errorInterno"));
        }
    }
}
