using RenleZa.Nucleo.Utilidades;

using System.ComponentModel;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;

using static Microsoft.Maui.ApplicationModel.Permissions;
using static SQLite.SQLite3;

using RenleZa.Presentacion.Controles;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Elementos;
using Microsoft.Maui.Storage;


namespace RenleZa.Nucleo.Componentes
{
    /// <summary>
    /// Clase que manejar la cración y funcionamiento de un carrousel de imágenes.
    /// </summary>
    public class ImagenCarrousel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter in this class raises PropertyChanged even when the value does not change.
        /// </summary>
        private bool _MostrarImagen;
        /// <summary>
        /// Si se debe mostrar la imagen o no.
        /// </summary>
        public bool MostrarImagen
        {
            get => _MostrarImagen;
            set
            {
                _MostrarImagen = value;
                PropertyChanged?.Invoke(this, new(nameof(MostrarImagen)));
            }
        }
        private bool _MostrarImagenCargando;
        /// <summary>
        /// Si se muestra o no el indicador de carga.
        /// </summary>
        public bool MostrarImagenCargando
        {
            get => _MostrarImagenCargando;
            set
            {
                _MostrarImagenCargando = value;
                PropertyChanged?.Invoke(this, new(nameof(MostrarImagenCargando)));
            }
        }
        private long? _Id;
        /// <summary>
        /// Id de la imagen.
        /// </summary>
        public long? Id
        {
            get => _Id;
            set
            {
                _Id = value;
                PropertyChanged?.Invoke(this, new(nameof(Id)));
            }
        }

        private string _Nombre;
        /// <summary>
        /// Nombre de la imagen.
        /// </summary>
        public string Nombre
        {
            get => _Nombre;
            set
            {
                _Nombre = value;
                PropertyChanged?.Invoke(this, new(nameof(Nombre)));
            }
        }


        private ImageSource _Imagen;
        /// <summary>
        /// Imagen.
        /// </summary>
        public ImageSource Imagen
        {
            get => _Imagen;
            set
            {
                _Imagen = value;
                PropertyChanged?.Invoke(this, new(nameof(Imagen)));
            }
        }


        /// <summary>
        /// Starts enabled. Nulificar leaves it as it is, and only ImagenesCargando changes it in
        /// the carousel.
        /// </summary>
        private bool _Activar = true;
        public bool Activar
        {
            get => _Activar;
            set
            {
                _Activar = value;
                PropertyChanged?.Invoke(this, new(nameof(Activar)));
            }
        }


        /// <summary>
        /// Nulifica la imagen seleccionada.
        /// </summary>
        public void Nulificar()
        {
            // Clearing Imagen is what marks the slot as empty. The carousel finds free slots and
            // compacts them by testing Imagen == null.
            MostrarImagen = false;
            MostrarImagenCargando = false;
            Id = null;
            Nombre = null;
            Imagen = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
