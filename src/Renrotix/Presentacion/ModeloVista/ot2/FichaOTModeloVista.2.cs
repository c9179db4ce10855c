using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using System.Windows.Input;
#if ANDROID
using RestSharp;
#endif

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
        private bool _ModificacionCamposSeleccionablesOTsNoProgramadas;

        public bool ModificacionCamposSeleccionablesOTsNoProgramadas
        {
            get
            {
                return _ModificacionCamposSeleccionablesOTsNoProgramadas
                        && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6);
            }
            set => SetValue(ref _ModificacionCamposSeleccionablesOTsNoProgramadas, value);
        }
        private bool _MostrarBotonCerrarOtOnline;

        public bool MostrarBotonCerrarOtOnline
        {
            get
            {
                return _MostrarBotonCerrarOtOnline
                        && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_CERRAR_OT_ONLINE)
                        && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2);
            }
            set => SetValue(ref _MostrarBotonCerrarOtOnline, value);
        }

        private bool _MostrarCampoMotivoParada;

        public bool MostrarCampoMotivoParada
        {
            get
            {
                return _MostrarCampoMotivoParada
                        && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_SUBESTADO);
            }
            set => SetValue(ref _MostrarCampoMotivoParada, value);
        }

        public bool ModificacionCamposSeleccionables
        {
            get
            {
                return UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6);
            }
        }


        private long? _DiasToleranciaPeriodo;
        public long? DiasToleranciaPeriodo
        {
            get => _DiasToleranciaPeriodo;
            set => SetValue(ref _DiasToleranciaPeriodo, value);
        }
        private bool _MostrarPestanaTareas;
        public bool MostrarPestanaTareas
        {
            get => _MostrarPestanaTareas;
            set
            {
                SetValue(ref _MostrarPestanaTareas, value);

                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Tareas && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private bool _EsRutinaria;
        public bool EsRutinaria
        {
            get => _EsRutinaria;
            set => SetValue(ref _EsRutinaria, value);
        }

        private bool _MostrarBotonAnadirTarea;
        public bool MostrarBotonAnadirTarea
        {
            get => _MostrarBotonAnadirTarea
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_TAREA);
            set => SetValue(ref _MostrarBotonAnadirTarea, value);
        }
        private bool _ActivarListaOtSubestado;
        public bool ActivarListaOtSubestado
        {
            get => _ActivarListaOtSubestado;
            set => SetValue(ref _ActivarListaOtSubestado, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<InterfazTarea> _Tareas;
        public System.Collections.ObjectModel.ObservableCollection<InterfazTarea> Tareas
        {
            get => _Tareas;
            set => SetValue(ref _Tareas, value);
        }

        private bool _TareasVacia;
        public bool TareasVacia
        {
            get => _TareasVacia;
            set => SetValue(ref _TareasVacia, value);
        }

        private bool _RegistrosHorasTecnicoVacia;
        public bool RegistrosHorasTecnicoVacia
        {
            get => _RegistrosHorasTecnicoVacia;
            set => SetValue(ref _RegistrosHorasTecnicoVacia, value);
        }

        private long? _IdTipoMovimiento;
        public long? IdTipoMovimiento
        {
            get
            {
                if (_IdTipoMovimiento == null)
                    return -1;

                return _IdTipoMovimiento;
            }
            set => SetValue(ref _IdTipoMovimiento, value);
        }

        private string _NombreTipoMovimiento;
        public string NombreTipoMovimiento
        {
            get => _NombreTipoMovimiento;
            set => SetValue(ref _NombreTipoMovimiento, value);
        }

        private long? _IdSubtipoMovimiento;
        public long? IdSubtipoMovimiento
        {
            get
            {
                if (_IdSubtipoMovimiento == null)
                    return -1;

                return _IdSubtipoMovimiento;
            }
            set => SetValue(ref _IdSubtipoMovimiento, value);
        }

        private string _NombreSubtipoMovimiento;
        public string NombreSubtipoMovimiento
        {
            get => _NombreSubtipoMovimiento;
            set => SetValue(ref _NombreSubtipoMovimiento, value);
        }

        private string _CodigoDivisa;
        public string CodigoDivisa
        {
            get => _CodigoDivisa;
            set => SetValue(ref _CodigoDivisa, value);
        }

        private bool _MostrarPestanaAplicaA;
        public bool MostrarPestanaAplicaA
        {
            get => _MostrarPestanaAplicaA;
            set
            {
                SetValue(ref _MostrarPestanaAplicaA, value);

                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.AplicarA && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }


        private RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTOperacion> _ListaAplicaA;
        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTOperacion> ListaAplicaA
        {
            get => _ListaAplicaA;
            set => SetValue(ref _ListaAplicaA, value);
        }

        private bool _ListaAplicaAVacia;
        public bool ListaAplicaAVacia
        {
            get => _ListaAplicaAVacia;
            set => SetValue(ref _ListaAplicaAVacia, value);
        }

        private bool? _MotivoParadaObligatorio;
        public bool? MotivoParadaObligatorio
        {
            get => _MotivoParadaObligatorio;
            set => SetValue(ref _MotivoParadaObligatorio, value);
        }

        private bool? _ZonaObligatoriaFinCerrarCumpl;
        public bool? ZonaObligatoriaFinCerrarCumpl
        {
            get => _ZonaObligatoriaFinCerrarCumpl;
            set => SetValue(ref _ZonaObligatoriaFinCerrarCumpl, value);
        }

        private bool? _ZonaObligatoria;
        public bool? ZonaObligatoria
        {
            get => _ZonaObligatoria;
            set => SetValue(ref _ZonaObligatoria, value);
        }

        private bool? _TipoServicioObligatorio;
        public bool? TipoServicioObligatorio
        {
            get => _TipoServicioObligatorio;
            set => SetValue(ref _TipoServicioObligatorio, value);
        }

        private bool? _ComentarioTecnicosObligatorio;
        public bool? ComentarioTecnicosObligatorio
        {
            get => _ComentarioTecnicosObligatorio;
            set => SetValue(ref _ComentarioTecnicosObligatorio, value);
        }

        private bool _MostrarPestanaDocumentos;
        public bool MostrarPestanaDocumentos
        {
            get => _MostrarPestanaDocumentos;
            set
            {
                SetValue(ref _MostrarPestanaDocumentos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Documentos && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> _DocumentosClasificados;
        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> DocumentosClasificados
        {
            get => _DocumentosClasificados;
            set => SetValue(ref _DocumentosClasificados, value);
        }

        private bool _DocumentosVacio;
        public bool DocumentosVacio
        {
            get => _DocumentosVacio;
            set => SetValue(ref _DocumentosVacio, value);
        }

        private bool _MostrarBotoneraDocumentos;
        public bool MostrarBotoneraDocumentos
        {
            get => _MostrarBotoneraDocumentos;
            set => SetValue(ref _MostrarBotoneraDocumentos, value);
        }

        private bool _MostrarPestanaDocumentosGama;
        public bool MostrarPestanaDocumentosGama
        {
            get => _MostrarPestanaDocumentosGama;
            set
            {
                SetValue(ref _MostrarPestanaDocumentosGama, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.DocumentosGama && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> _DocumentosGamaClasificados;
        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> DocumentosGamaClasificados
        {
            get => _DocumentosGamaClasificados;
            set => SetValue(ref _DocumentosGamaClasificados, value);
        }

        private bool _DocumentosGamaVacio;
        public bool DocumentosGamaVacio
        {
            get => _DocumentosGamaVacio;
            set => SetValue(ref _DocumentosGamaVacio, value);
        }

        private bool _MostrarPestanaTecnicos;
        public bool MostrarPestanaTecnicos
        {
            get => _MostrarPestanaTecnicos;
            set
            {
                SetValue(ref _MostrarPestanaTecnicos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Tecnicos && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private bool _MostrarBotonAnadirRegistroHoraTecnico;
        public bool MostrarBotonAnadirRegistroHoraTecnico
        {
            get => _MostrarBotonAnadirRegistroHoraTecnico
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_OT_OPERARIO);
            set => SetValue(ref _MostrarBotonAnadirRegistroHoraTecnico, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<InterfazRegistroHorasTecnico> _RegistrosHorasTecnicos;
        public System.Collections.ObjectModel.ObservableCollection<InterfazRegistroHorasTecnico> RegistrosHorasTecnicos
        {
            get => _RegistrosHorasTecnicos;
            set => SetValue(ref _RegistrosHorasTecnicos, value);
        }

        private System.Collections.Generic.List<OTRegistroHorasTecnico> _RegistrosHorasTecnicosEliminados;
        public System.Collections.Generic.List<OTRegistroHorasTecnico> RegistrosHorasTecnicosEliminados
        {
            get => _RegistrosHorasTecnicosEliminados;
            set => SetValue(ref _RegistrosHorasTecnicosEliminados, value);
        }

        private bool _RegistrosHorasTecnicosVacio;
        public bool RegistrosHorasTecnicosVacio
        {
            get => _RegistrosHorasTecnicosVacio;
            set => SetValue(ref _RegistrosHorasTecnicosVacio, value);
        }

        private bool _MostrarPestanaObjetos;
        public bool MostrarPestanaObjetos
        {
            get => _MostrarPestanaObjetos;
            set
            {
                SetValue(ref _MostrarPestanaObjetos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Objetos && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<Objeto> _Objetos;
        public System.Collections.ObjectModel.ObservableCollection<Objeto> Objetos
        {
            get => _Objetos;
            set => SetValue(ref _Objetos, value);
        }

        private System.Collections.Generic.List<Objeto> _ObjetosEliminados;
        public System.Collections.Generic.List<Objeto> ObjetosEliminados
        {
            get => _ObjetosEliminados;
            set => SetValue(ref _ObjetosEliminados, value);
        }

        private bool _ObjetosVacio;
        public bool ObjetosVacio
        {
            get => _ObjetosVacio;
            set => SetValue(ref _ObjetosVacio, value);
        }

        private bool _MostrarBotoneraObjetos;
        public bool MostrarBotoneraObjetos
        {
            get => _MostrarBotoneraObjetos
                        && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ASOCIAR_OBJETO);
            set => SetValue(ref _MostrarBotoneraObjetos, value);
        }

        private bool? _AsociarObjetoObligatorio;
        public bool? AsociarObjetoObligatorio
        {
            get => _AsociarObjetoObligatorio;
            set => SetValue(ref _AsociarObjetoObligatorio, value);
        }

        private bool _MostrarPestanaMateriales;
        public bool MostrarPestanaMateriales
        {
            get => _MostrarPestanaMateriales;
            set
            {
                SetValue(ref _MostrarPestanaMateriales, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Materiales && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private bool _MostrarBotoneraMateriales;
        public bool MostrarBotoneraMateriales
        {
            get => _MostrarBotoneraMateriales
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_MATERIAL);
            set => SetValue(ref _MostrarBotoneraMateriales, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<InterfazMaterial> _Materiales;
        public System.Collections.ObjectModel.ObservableCollection<InterfazMaterial> Materiales
        {
            get => _Materiales;
            set => SetValue(ref _Materiales, value);
        }

        private string _TotalPrecioMateriales;
        public string TotalPrecioMateriales
        {
            get => _TotalPrecioMateriales;
            set => SetValue(ref _TotalPrecioMateriales, value);
        }

        private System.Collections.Generic.List<OTMaterial> _MaterialesEliminados;
        public System.Collections.Generic.List<OTMaterial> MaterialesEliminados
        {
            get => _MaterialesEliminados;
            set => SetValue(ref _MaterialesEliminados, value);
        }

        private bool _MaterialesVacio;
        public bool MaterialesVacio
        {
            get => _MaterialesVacio;
            set => SetValue(ref _MaterialesVacio, value);
        }

        private bool _MostrarPestanaAtributosLibres;
        public bool MostrarPestanaAtributosLibres
        {
            get => _MostrarPestanaAtributosLibres;
            set
            {
                SetValue(ref _MostrarPestanaAtributosLibres, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.AtributosLibres && !value)
                    SolapaSeleccionada = (long)EnumPestanasFichaOT.Datos;
            }
        }

        private System.Collections.Generic.List<RenleZa.Nucleo.Modelo.AtributosLibres.AtributoLibre> _AtributosLibres;
        public System.Collections.Generic.List<RenleZa.Nucleo.Modelo.AtributosLibres.AtributoLibre> AtributosLibres
        {
            get => _AtributosLibres;
            set => SetValue(ref _AtributosLibres, value);
        }

        private RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTTraza> _ListaTrazas;
        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTTraza> ListaTrazas
        {
            get => _ListaTrazas;
            set => SetValue(ref _ListaTrazas, value);
        }

        private bool _TrazasVacia;
        public bool TrazasVacia
        {
            get => _TrazasVacia;
            set => SetValue(ref _TrazasVacia, value);
        }

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAsignarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(AsignarOT);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandIniciarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(IniciarOT);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandPararOT => new RenleZa.Nucleo.Elementos.AsyncCommand(PararOT);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandFinalizarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(FinalizarOT);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandCerrarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(CerrarOT);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandCrearOtNoProgramada => new RenleZa.Nucleo.Elementos.AsyncCommand(CrearOtNoProgramada);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandCerrarOtOnline => new RenleZa.Nucleo.Elementos.AsyncCommand(CerrarOtOnline);

        public ICommand CommandEliminarFechaInicioPrevista => new Microsoft.Maui.Controls.Command(() =>
            {
                FechaInicioPrevista = null;
            });

        public ICommand CommandEliminarFechaFinPrevista => new Microsoft.Maui.Controls.Command(() =>
        {
            FechaFinPrevista = null;
        });

        public ICommand CommandEliminarFechaInicioReal => new Microsoft.Maui.Controls.Command(() =>
        {
            FechaInicioReal = null;
        });

        public ICommand CommandEliminarFechaFinReal => new Microsoft.Maui.Controls.Command(() =>
        {
            FechaFinReal = null;
        });

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAbrirVistaOtTrazas => new RenleZa.Nucleo.Elementos.AsyncCommand(AbrirVistaOtTrazas, () => !MostrarCargando);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandSubirOT => new RenleZa.Nucleo.Elementos.AsyncCommand(SubirOT, () => PendienteSincronizar);
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandGuardarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(GuardarOT, () => OTModificada);
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandDesasignarOT => new RenleZa.Nucleo.Elementos.AsyncCommand(DesasignarOT);
        public RenleZa.Nucleo.Elementos.IAsyncCommand<InterfazTarea> CommandSeleccionarTarea => new RenleZa.Nucleo.Elementos.AsyncCommand<InterfazTarea>(SeleccionarTarea);
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAnadirTarea => new RenleZa.Nucleo.Elementos.AsyncCommand(AnadirTarea);

        public RenleZa.Nucleo.Elementos.IAsyncCommand<InterfazDocumento> CommandSeleccionarDocumento => new RenleZa.Nucleo.Elementos.AsyncCommand<InterfazDocumento>(iDocumento => AbrirPopupDocumento(iDocumento));
        public RenleZa.Nucleo.Elementos.IAsyncCommand<InterfazDocumento> CommandAbrirDocumento => new RenleZa.Nucleo.Elementos.AsyncCommand<InterfazDocumento>(AbrirDocumento);

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAdjuntarDocumentoCarpeta => new RenleZa.Nucleo.Elementos.AsyncCommand(AdjuntarDocumentoCarpeta);
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAdjuntarImagenCamara => new RenleZa.Nucleo.Elementos.AsyncCommand(AdjuntarImagenCamara);

        public RenleZa.Nucleo.Elementos.IAsyncCommand<InterfazRegistroHorasTecnico> CommandSeleccionarRegistroHorasTecnico => new RenleZa.Nucleo.Elementos.AsyncCommand<InterfazRegistroHorasTecnico>(AbrirPopupFichaHorasTecnico);
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAnadirRegistroHorasTecnico => new RenleZa.Nucleo.Elementos.AsyncCommand(() => AbrirPopupFichaHorasTecnico());

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAbrirPopupBuscarObjeto => new RenleZa.Nucleo.Elementos.AsyncCommand(() => AbrirPopupBuscarObjeto(ObjetoSeleccionadoAsync));
        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAbrirPopupBuscarObjetoFichaOT => new RenleZa.Nucleo.Elementos.AsyncCommand(() => AbrirPopupBuscarObjeto(ObjetoSeleccionadoFichaOTAsync));
        public ICommand CommandBorrarObjeto => new Microsoft.Maui.Controls.Command(() => EliminarObjeto(Objeto));

        public RenleZa.Nucleo.Elementos.IAsyncCommand CommandAbrirPopupAnadirObjeto => new RenleZa.Nucleo.Elementos.AsyncCommand(() => AbrirPopupFichaObjeto());
        public RenleZa.Nucleo.Elementos.IAsyncCommand<RenleZa.Nucleo.Modelo.Objeto> CommandAbrirPopupObjetoVisualizacion => new RenleZa.Nucleo.Elementos.AsyncCommand<RenleZa.Nucleo.Modelo.Objeto>(AbrirPopupFichaObjeto);
    }
}
