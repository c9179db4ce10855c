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

        public bool ModificacionCamposSeleccionablesOTsNoProgramadas
        {
            get
            {
                return _ModificacionCamposSeleccionablesOTsNoProgramadas
                        && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6);
            }
            set => SetValue(ref _ModificacionCamposSeleccionablesOTsNoProgramadas, value);
        }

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


        public long? DiasToleranciaPeriodo
        {
            get => _DiasToleranciaPeriodo;
            set => SetValue(ref _DiasToleranciaPeriodo, value);
        }
        public bool MostrarPestanaTareas
        {
            get => _MostrarPestanaTareas;
            set
            {
                SetValue(ref _MostrarPestanaTareas, value);

                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Tareas && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public bool EsRutinaria
        {
            get => _EsRutinaria;
            set => SetValue(ref _EsRutinaria, value);
        }

        public bool MostrarBotonAnadirTarea
        {
            get => _MostrarBotonAnadirTarea
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_TAREA);
            set => SetValue(ref _MostrarBotonAnadirTarea, value);
        }
        public bool ActivarListaOtSubestado
        {
            get => _ActivarListaOtSubestado;
            set => SetValue(ref _ActivarListaOtSubestado, value);
        }

        public System.Collections.ObjectModel.ObservableCollection<InterfazTarea> Tareas
        {
            get => _Tareas;
            set => SetValue(ref _Tareas, value);
        }

        public bool TareasVacia
        {
            get => _TareasVacia;
            set => SetValue(ref _TareasVacia, value);
        }

        public bool RegistrosHorasTecnicoVacia
        {
            get => _RegistrosHorasTecnicoVacia;
            set => SetValue(ref _RegistrosHorasTecnicoVacia, value);
        }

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

        public string NombreTipoMovimiento
        {
            get => _NombreTipoMovimiento;
            set => SetValue(ref _NombreTipoMovimiento, value);
        }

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

        public string NombreSubtipoMovimiento
        {
            get => _NombreSubtipoMovimiento;
            set => SetValue(ref _NombreSubtipoMovimiento, value);
        }

        public string CodigoDivisa
        {
            get => _CodigoDivisa;
            set => SetValue(ref _CodigoDivisa, value);
        }

        public bool MostrarPestanaAplicaA
        {
            get => _MostrarPestanaAplicaA;
            set
            {
                SetValue(ref _MostrarPestanaAplicaA, value);

                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.AplicarA && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }


        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTOperacion> ListaAplicaA
        {
            get => _ListaAplicaA;
            set => SetValue(ref _ListaAplicaA, value);
        }

        public bool ListaAplicaAVacia
        {
            get => _ListaAplicaAVacia;
            set => SetValue(ref _ListaAplicaAVacia, value);
        }

        public bool? MotivoParadaObligatorio
        {
            get => _MotivoParadaObligatorio;
            set => SetValue(ref _MotivoParadaObligatorio, value);
        }

        public bool? ZonaObligatoriaFinCerrarCumpl
        {
            get => _ZonaObligatoriaFinCerrarCumpl;
            set => SetValue(ref _ZonaObligatoriaFinCerrarCumpl, value);
        }

        public bool? ZonaObligatoria
        {
            get => _ZonaObligatoria;
            set => SetValue(ref _ZonaObligatoria, value);
        }

        public bool? TipoServicioObligatorio
        {
            get => _TipoServicioObligatorio;
            set => SetValue(ref _TipoServicioObligatorio, value);
        }

        public bool? ComentarioTecnicosObligatorio
        {
            get => _ComentarioTecnicosObligatorio;
            set => SetValue(ref _ComentarioTecnicosObligatorio, value);
        }

        public bool MostrarPestanaDocumentos
        {
            get => _MostrarPestanaDocumentos;
            set
            {
                SetValue(ref _MostrarPestanaDocumentos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Documentos && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> DocumentosClasificados
        {
            get => _DocumentosClasificados;
            set => SetValue(ref _DocumentosClasificados, value);
        }

        public bool DocumentosVacio
        {
            get => _DocumentosVacio;
            set => SetValue(ref _DocumentosVacio, value);
        }

        public bool MostrarBotoneraDocumentos
        {
            get => _MostrarBotoneraDocumentos;
            set => SetValue(ref _MostrarBotoneraDocumentos, value);
        }

        public bool MostrarPestanaDocumentosGama
        {
            get => _MostrarPestanaDocumentosGama;
            set
            {
                SetValue(ref _MostrarPestanaDocumentosGama, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.DocumentosGama && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<InterfazClasificacionDocumento> DocumentosGamaClasificados
        {
            get => _DocumentosGamaClasificados;
            set => SetValue(ref _DocumentosGamaClasificados, value);
        }

        public bool DocumentosGamaVacio
        {
            get => _DocumentosGamaVacio;
            set => SetValue(ref _DocumentosGamaVacio, value);
        }

        public bool MostrarPestanaTecnicos
        {
            get => _MostrarPestanaTecnicos;
            set
            {
                SetValue(ref _MostrarPestanaTecnicos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Tecnicos && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public bool MostrarBotonAnadirRegistroHoraTecnico
        {
            get => _MostrarBotonAnadirRegistroHoraTecnico
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_OT_OPERARIO);
            set => SetValue(ref _MostrarBotonAnadirRegistroHoraTecnico, value);
        }

        public System.Collections.ObjectModel.ObservableCollection<InterfazRegistroHorasTecnico> RegistrosHorasTecnicos
        {
            get => _RegistrosHorasTecnicos;
            set => SetValue(ref _RegistrosHorasTecnicos, value);
        }

        public System.Collections.Generic.List<OTRegistroHorasTecnico> RegistrosHorasTecnicosEliminados
        {
            get => _RegistrosHorasTecnicosEliminados;
            set => SetValue(ref _RegistrosHorasTecnicosEliminados, value);
        }

        public bool RegistrosHorasTecnicosVacio
        {
            get => _RegistrosHorasTecnicosVacio;
            set => SetValue(ref _RegistrosHorasTecnicosVacio, value);
        }

        public bool MostrarPestanaObjetos
        {
            get => _MostrarPestanaObjetos;
            set
            {
                SetValue(ref _MostrarPestanaObjetos, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Objetos && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Objeto> Objetos
        {
            get => _Objetos;
            set => SetValue(ref _Objetos, value);
        }

        public System.Collections.Generic.List<Objeto> ObjetosEliminados
        {
            get => _ObjetosEliminados;
            set => SetValue(ref _ObjetosEliminados, value);
        }

        public bool ObjetosVacio
        {
            get => _ObjetosVacio;
            set => SetValue(ref _ObjetosVacio, value);
        }

        public bool MostrarBotoneraObjetos
        {
            get => _MostrarBotoneraObjetos
                        && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ASOCIAR_OBJETO);
            set => SetValue(ref _MostrarBotoneraObjetos, value);
        }

        public bool? AsociarObjetoObligatorio
        {
            get => _AsociarObjetoObligatorio;
            set => SetValue(ref _AsociarObjetoObligatorio, value);
        }

        public bool MostrarPestanaMateriales
        {
            get => _MostrarPestanaMateriales;
            set
            {
                SetValue(ref _MostrarPestanaMateriales, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.Materiales && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public bool MostrarBotoneraMateriales
        {
            get => _MostrarBotoneraMateriales
                    && UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_ALTA_MATERIAL);
            set => SetValue(ref _MostrarBotoneraMateriales, value);
        }

        public System.Collections.ObjectModel.ObservableCollection<InterfazMaterial> Materiales
        {
            get => _Materiales;
            set => SetValue(ref _Materiales, value);
        }

        public string TotalPrecioMateriales
        {
            get => _TotalPrecioMateriales;
            set => SetValue(ref _TotalPrecioMateriales, value);
        }

        public System.Collections.Generic.List<OTMaterial> MaterialesEliminados
        {
            get => _MaterialesEliminados;
            set => SetValue(ref _MaterialesEliminados, value);
        }

        public bool MaterialesVacio
        {
            get => _MaterialesVacio;
            set => SetValue(ref _MaterialesVacio, value);
        }

        public bool MostrarPestanaAtributosLibres
        {
            get => _MostrarPestanaAtributosLibres;
            set
            {
                SetValue(ref _MostrarPestanaAtributosLibres, value);
                if (SolapaSeleccionada == (long)EnumPestanasFichaOT.AtributosLibres && !value)
                    SolapaSeleccionada = (int)EnumPestanasFichaOT.Datos;
            }
        }

        public System.Collections.Generic.List<RenleZa.Nucleo.Modelo.AtributosLibres.AtributoLibre> AtributosLibres
        {
            get => _AtributosLibres;
            set => SetValue(ref _AtributosLibres, value);
        }

        public RenleZa.Nucleo.Elementos.ObservableCollectionFast<OTTraza> ListaTrazas
        {
            get => _ListaTrazas;
            set => SetValue(ref _ListaTrazas, value);
        }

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
