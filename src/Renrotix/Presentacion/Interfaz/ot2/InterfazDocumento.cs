/*
 * Wraps a Documento model for binding. Each property reads from the wrapped instance and writes
 * back through InterfazBase.SetValue, so the model holds the values. SetDocumento swaps the
 * wrapped instance and signals that every property changed. Imagen derives a displayable image
 * from the document's content, path and extension. MostrarCargando is the only value stored in the
 * wrapper itself.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazDocumento : InterfazBase
    {
        /// <summary>
        /// Assigned only through SetDocumento, so every swap refreshes the bindings.
        /// </summary>
        private Documento Documento;

        public long? Id { get => Documento.Id; set => SetValue(v => Documento.Id = v, value); }

        public string NombreRecursivoTipoDocumento { get => Documento.NombreRecursivoTipoDocumento; set => SetValue(v => Documento.NombreRecursivoTipoDocumento = v, value); }

        public string Nombre { get => Documento.Nombre; set => SetValue(v => Documento.Nombre = v, value); }

        public string Descripcion { get => Documento.Descripcion; set => SetValue(v => Documento.Descripcion = v, value); }

        private bool _MostrarCargando = false;
        public bool MostrarCargando
        {
            get => _MostrarCargando;
            set => SetValue(ref _MostrarCargando, value);
        }

        public bool PendienteSinc { get => Documento.PendienteSinc; set => SetValue(v => Documento.PendienteSinc = v, value); }

        /// <summary>
        /// Returns the document's own image when it is a Documento&lt;ImageSource&gt; with content.
        /// Otherwise it returns a resource name, which converts implicitly from string to
        /// ImageSource. A blank Path picks the download icon regardless of extension. For example,
        /// a path with extension docx yields icono_archivo_doc, and an extension matching none of
        /// the checks falls through to icono_archivo.
        /// </summary>
        public Microsoft.Maui.Controls.ImageSource Imagen
        {
            get
            {
                if (Documento is Documento<Microsoft.Maui.Controls.ImageSource> doci && doci.Contenido != null)
                    return doci.Contenido;
                else
                {
                    if (string.IsNullOrWhiteSpace(Documento.Path))
                        return $"icono_circulo_descargar";
                    else
                    {
                        if (ExtensionDocumento.pdf.Equals(Documento.Extension))
                            return $"icono_archivo_pdf";
                        else if (ExtensionDocumento.doc.Equals(Documento.Extension) || ExtensionDocumento.docx.Equals(Documento.Extension))
                            return $"icono_archivo_doc";
                        else if (ExtensionDocumento.xls.Equals(Documento.Extension) || ExtensionDocumento.xlsx.Equals(Documento.Extension))
                            return $"icono_archivo_xls";
                        else if (ExtensionDocumento.ppt.Equals(Documento.Extension) || ExtensionDocumento.pptx.Equals(Documento.Extension))
                            return $"icono_archivo_ppt";
                        else if (ExtensionDocumento.zip.Equals(Documento.Extension))
                            return $"icono_archivo_zip";
                        else if (ExtensionDocumento.mp3.Equals(Documento.Extension))
                            return $"icono_archivo_mp3";
                        else if (ExtensionDocumento.mp4.Equals(Documento.Extension))
                            return $"icono_archivo_mp4";
                        else if (ExtensionDocumento.avi.Equals(Documento.Extension))
                            return $"icono_archivo_avi";
                        else if (ExtensionDocumento.mov.Equals(Documento.Extension))
                            return $"icono_archivo_mov";
                    }
                    //Cualquier otro tipo de archivo
                    return $"icono_archivo";
                }
            }
        }

        public Documento GetDocumento()
        {
            return Documento;
        }

        public void SetDocumento(Documento value)
        {
            Documento = value;
            // A null property name tells bindings that every property changed, which covers all
            // the delegated properties and Imagen after the swap.
            OnPropertyChanged(null);
        }

        public InterfazDocumento(Documento documento)
        {
            SetDocumento(documento);
        }
    }
}
