namespace RenleZa.Recursos.Diccionario {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DiccionarioBase_en {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DiccionarioBase_en() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Renrotix.Recursos.Diccionario.DiccionarioBase.en", typeof(DiccionarioBase_en).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string acercaDe_idioma {
            get {
                return ResourceManager.GetString("acercaDe.idioma", resourceCulture);
            }
        }
        
        internal static string acercaDe_necesarioIniciarSesion {
            get {
                return ResourceManager.GetString("acercaDe.necesarioIniciarSesion", resourceCulture);
            }
        }
        
        internal static string acercaDe_politicaPrivacidad {
            get {
                return ResourceManager.GetString("acercaDe.politicaPrivacidad", resourceCulture);
            }
        }
        
        internal static string acercaDe_servidor {
            get {
                return ResourceManager.GetString("acercaDe.servidor", resourceCulture);
            }
        }
        
        internal static string acercaDe_titulo {
            get {
                return ResourceManager.GetString("acercaDe.titulo", resourceCulture);
            }
        }
        
        internal static string acercaDe_usuario {
            get {
                return ResourceManager.GetString("acercaDe.usuario", resourceCulture);
            }
        }
        
        internal static string acercaDe_version {
            get {
                return ResourceManager.GetString("acercaDe.version", resourceCulture);
            }
        }
        
        internal static string acercaDe_descripcionApp {
            get {
                return ResourceManager.GetString("acercaDe.descripcionApp", resourceCulture);
            }
        }
        
        internal static string lectorCodigo_codigoQRNoValido {
            get {
                return ResourceManager.GetString("lectorCodigo.codigoQRNoValido", resourceCulture);
            }
        }
        
        internal static string lectorCodigo_error_errorAbrirLector {
            get {
                return ResourceManager.GetString("lectorCodigo.error.errorAbrirLector", resourceCulture);
            }
        }
        
        internal static string lectorCodigo_titulo {
            get {
                return ResourceManager.GetString("lectorCodigo.titulo", resourceCulture);
            }
        }
        
        internal static string constante_error_obtenerConstante {
            get {
                return ResourceManager.GetString("constante.error.obtenerConstante", resourceCulture);
            }
        }
        
        internal static string documento_error_obtenerImagen {
            get {
                return ResourceManager.GetString("documento.error.obtenerImagen", resourceCulture);
            }
        }
        
        internal static string documento_error_obtenerArchivo {
            get {
                return ResourceManager.GetString("documento.error.obtenerArchivo", resourceCulture);
            }
        }
        
        internal static string general_alta {
            get {
                return ResourceManager.GetString("general.alta", resourceCulture);
            }
        }
        
        internal static string general_guardar {
            get {
                return ResourceManager.GetString("general.guardar", resourceCulture);
            }
        }
        
        internal static string general_aceptar {
            get {
                return ResourceManager.GetString("general.aceptar", resourceCulture);
            }
        }
        
        internal static string general_aplicar {
            get {
                return ResourceManager.GetString("general.aplicar", resourceCulture);
            }
        }
        
        internal static string general_actualizar {
            get {
                return ResourceManager.GetString("general.actualizar", resourceCulture);
            }
        }
        
        internal static string general_asignar {
            get {
                return ResourceManager.GetString("general.asignar", resourceCulture);
            }
        }
        
        internal static string general_seleccionar {
            get {
                return ResourceManager.GetString("general.seleccionar", resourceCulture);
            }
        }
        
        internal static string general_camara {
            get {
                return ResourceManager.GetString("general.camara", resourceCulture);
            }
        }
        
        internal static string general_camaraNoDisponible {
            get {
                return ResourceManager.GetString("general.camaraNoDisponible", resourceCulture);
            }
        }
        
        internal static string general_cancelar {
            get {
                return ResourceManager.GetString("general.cancelar", resourceCulture);
            }
        }
        
        internal static string general_desasignar {
            get {
                return ResourceManager.GetString("general.desasignar", resourceCulture);
            }
        }
        
        internal static string general_elegirOpcion {
            get {
                return ResourceManager.GetString("general.elegirOpcion", resourceCulture);
            }
        }
        
        internal static string general_sinOpciones {
            get {
                return ResourceManager.GetString("general.sinOpciones", resourceCulture);
            }
        }
        
        internal static string general_errorConexion {
            get {
                return ResourceManager.GetString("general.errorConexion", resourceCulture);
            }
        }
        
        internal static string general_errorInterno {
            get {
                return ResourceManager.GetString("general.errorInterno", resourceCulture);
            }
        }
        
        internal static string general_falloConexion {
            get {
                return ResourceManager.GetString("general.falloConexion", resourceCulture);
            }
        }
        
        internal static string general_galeria {
            get {
                return ResourceManager.GetString("general.galeria", resourceCulture);
            }
        }
        
        internal static string general_galeriaNoDisponible {
            get {
                return ResourceManager.GetString("general.galeriaNoDisponible", resourceCulture);
            }
        }
        
        internal static string general_noConexion {
            get {
                return ResourceManager.GetString("general.noConexion", resourceCulture);
            }
        }
        
        internal static string general_paginaNoEncontrada {
            get {
                return ResourceManager.GetString("general.paginaNoEncontrada", resourceCulture);
            }
        }
        
        internal static string general_retirar {
            get {
                return ResourceManager.GetString("general.retirar", resourceCulture);
            }
        }
        
        internal static string general_timeout {
            get {
                return ResourceManager.GetString("general.timeout", resourceCulture);
            }
        }
        
        internal static string general_noElementosAMostrar {
            get {
                return ResourceManager.GetString("general.noElementosAMostrar", resourceCulture);
            }
        }
        
        internal static string general_cargando {
            get {
                return ResourceManager.GetString("general.cargando", resourceCulture);
            }
        }
        
        internal static string general_atras {
            get {
                return ResourceManager.GetString("general.atras", resourceCulture);
            }
        }
        
        internal static string general_cerrar {
            get {
                return ResourceManager.GetString("general.cerrar", resourceCulture);
            }
        }
        
        internal static string general_exploradorNoDisponible {
            get {
                return ResourceManager.GetString("general.exploradorNoDisponible", resourceCulture);
            }
        }
        
        internal static string general_tamanoMaximoFicheroSuperado {
            get {
                return ResourceManager.GetString("general.tamanoMaximoFicheroSuperado", resourceCulture);
            }
        }
        
        internal static string login_campoPdwVacio {
            get {
                return ResourceManager.GetString("login.campoPdwVacio", resourceCulture);
            }
        }
        
        internal static string login_campoServidorVacio {
            get {
                return ResourceManager.GetString("login.campoServidorVacio", resourceCulture);
            }
        }
        
        internal static string login_campoUsuarioVacio {
            get {
                return ResourceManager.GetString("login.campoUsuarioVacio", resourceCulture);
            }
        }
        
        internal static string login_entrar {
            get {
                return ResourceManager.GetString("login.entrar", resourceCulture);
            }
        }
        
        internal static string login_errorBorrarDatosSesion {
            get {
                return ResourceManager.GetString("login.errorBorrarDatosSesion", resourceCulture);
            }
        }
        
        internal static string login_errorGuardarDatosSesion {
            get {
                return ResourceManager.GetString("login.errorGuardarDatosSesion", resourceCulture);
            }
        }
        
        internal static string login_errorObtenerSesion {
            get {
                return ResourceManager.GetString("login.errorObtenerSesion", resourceCulture);
            }
        }
        
        internal static string login_guardarPwd {
            get {
                return ResourceManager.GetString("login.guardarPwd", resourceCulture);
            }
        }
        
        internal static string login_politicaNoAceptada {
            get {
                return ResourceManager.GetString("login.politicaNoAceptada", resourceCulture);
            }
        }
        
        internal static string login_politicaPrivacidad {
            get {
                return ResourceManager.GetString("login.politicaPrivacidad", resourceCulture);
            }
        }
        
        internal static string login_pwd {
            get {
                return ResourceManager.GetString("login.pwd", resourceCulture);
            }
        }
        
        internal static string login_servidor {
            get {
                return ResourceManager.GetString("login.servidor", resourceCulture);
            }
        }
        
        internal static string login_servidorIncorrecto {
            get {
                return ResourceManager.GetString("login.servidorIncorrecto", resourceCulture);
            }
        }
        
        internal static string login_usuario {
            get {
                return ResourceManager.GetString("login.usuario", resourceCulture);
            }
        }
        
        internal static string login_loginCorporativo {
            get {
                return ResourceManager.GetString("login.loginCorporativo", resourceCulture);
            }
        }
        
        internal static string login_loginServidor {
            get {
                return ResourceManager.GetString("login.loginServidor", resourceCulture);
            }
        }
        
        internal static string menuLateral_titulo {
            get {
                return ResourceManager.GetString("menuLateral.titulo", resourceCulture);
            }
        }
        
        internal static string menuLateral_acercaDe {
            get {
                return ResourceManager.GetString("menuLateral.acercaDe", resourceCulture);
            }
        }
        
        internal static string menuLateral_cerrarSesion {
            get {
                return ResourceManager.GetString("menuLateral.cerrarSesion", resourceCulture);
            }
        }
        
        internal static string menuLateral_contacto {
            get {
                return ResourceManager.GetString("menuLateral.contacto", resourceCulture);
            }
        }
        
        internal static string permisos_appNoTienePermisoCamara {
            get {
                return ResourceManager.GetString("permisos.appNoTienePermisoCamara", resourceCulture);
            }
        }
        
        internal static string permisos_appNoTienePermisoGaleriaCamara {
            get {
                return ResourceManager.GetString("permisos.appNoTienePermisoGaleriaCamara", resourceCulture);
            }
        }
        
        internal static string permisos_appNoTienePermisoLocalizacion {
            get {
                return ResourceManager.GetString("permisos.appNoTienePermisoLocalizacion", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_servidorIncorrecto {
            get {
                return ResourceManager.GetString("serviciosWeb.error.servidorIncorrecto", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_errorConexion {
            get {
                return ResourceManager.GetString("serviciosWeb.error.errorConexion", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_errorInterno {
            get {
                return ResourceManager.GetString("serviciosWeb.error.errorInterno", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_errorServidor {
            get {
                return ResourceManager.GetString("serviciosWeb.error.errorServidor", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_falloConexion {
            get {
                return ResourceManager.GetString("serviciosWeb.error.falloConexion", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_noConexion {
            get {
                return ResourceManager.GetString("serviciosWeb.error.noConexion", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_paginaNoEncontrada {
            get {
                return ResourceManager.GetString("serviciosWeb.error.paginaNoEncontrada", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_timeout {
            get {
                return ResourceManager.GetString("serviciosWeb.error.timeout", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_unauthorized {
            get {
                return ResourceManager.GetString("serviciosWeb.error.unauthorized", resourceCulture);
            }
        }
        
        internal static string serviciosWeb_error_unauthorizedLogin {
            get {
                return ResourceManager.GetString("serviciosWeb.error.unauthorizedLogin", resourceCulture);
            }
        }
        
        internal static string visualizadorImagen_noFoto {
            get {
                return ResourceManager.GetString("visualizadorImagen.noFoto", resourceCulture);
            }
        }
        
        internal static string visualizadorImagen_tituloEliminarImagen {
            get {
                return ResourceManager.GetString("visualizadorImagen.tituloEliminarImagen", resourceCulture);
            }
        }
        
        internal static string visualizadorImagen_preguntaEliminarImagen {
            get {
                return ResourceManager.GetString("visualizadorImagen.preguntaEliminarImagen", resourceCulture);
            }
        }
        
        internal static string lectorNFC_escrituraNoSoportada {
            get {
                return ResourceManager.GetString("lectorNFC.escrituraNoSoportada", resourceCulture);
            }
        }
        
        internal static string lectorNFC_mensajeAcercarDispositivo {
            get {
                return ResourceManager.GetString("lectorNFC.mensajeAcercarDispositivo", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorLectura {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorLectura", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorTagVacio {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorTagVacio", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorTagSoloEscritura {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorTagSoloEscritura", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorCapacidadTag {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorCapacidadTag", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorTagNoEncontrado {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorTagNoEncontrado", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorInformacionTag {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorInformacionTag", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorTagNoCompatible {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorTagNoCompatible", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorTagNoCompatibleNDEF {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorTagNoCompatibleNDEF", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorEscritura {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorEscritura", resourceCulture);
            }
        }
        
        internal static string lectorNFC_lecturaCorrecta {
            get {
                return ResourceManager.GetString("lectorNFC.lecturaCorrecta", resourceCulture);
            }
        }
        
        internal static string lectorNFC_escrituraCorrecta {
            get {
                return ResourceManager.GetString("lectorNFC.escrituraCorrecta", resourceCulture);
            }
        }
        
        internal static string lectorNFC_borradoCorrecto {
            get {
                return ResourceManager.GetString("lectorNFC.borradoCorrecto", resourceCulture);
            }
        }
        
        internal static string lectorNFC_titulo {
            get {
                return ResourceManager.GetString("lectorNFC.titulo", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_lectorNoSoportado {
            get {
                return ResourceManager.GetString("lectorNFC.error.lectorNoSoportado", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_lectorNoDisponible {
            get {
                return ResourceManager.GetString("lectorNFC.error.lectorNoDisponible", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_lectorNoHabilitado {
            get {
                return ResourceManager.GetString("lectorNFC.error.lectorNoHabilitado", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_tagNoEncontrado {
            get {
                return ResourceManager.GetString("lectorNFC.error.tagNoEncontrado", resourceCulture);
            }
        }
        
        internal static string lectorNFC_error_errorAbrirLector {
            get {
                return ResourceManager.GetString("lectorNFC.error.errorAbrirLector", resourceCulture);
            }
        }
        
        internal static string listaSelector_seleccionarElemento {
            get {
                return ResourceManager.GetString("listaSelector.seleccionarElemento", resourceCulture);
            }
        }
        
        internal static string selectorEspacios_error_abrirNivelListaEspacioso {
            get {
                return ResourceManager.GetString("selectorEspacios.error.abrirNivelListaEspacioso", resourceCulture);
            }
        }
        
        internal static string listaSelectorEspacios_seleccionarEspacio {
            get {
                return ResourceManager.GetString("listaSelectorEspacios.seleccionarEspacio", resourceCulture);
            }
        }
        
        internal static string permisos_appNoTienePermisoAlmacenamiento {
            get {
                return ResourceManager.GetString("permisos.appNoTienePermisoAlmacenamiento", resourceCulture);
            }
        }
        
        internal static string paginaPrincipal_valorConstanteNulo {
            get {
                return ResourceManager.GetString("paginaPrincipal.valorConstanteNulo", resourceCulture);
            }
        }
        
        internal static string preferencias_titulo {
            get {
                return ResourceManager.GetString("preferencias.titulo", resourceCulture);
            }
        }
        
        internal static string preferencias_filtroInmueble {
            get {
                return ResourceManager.GetString("preferencias.filtroInmueble", resourceCulture);
            }
        }
        
        internal static string preferencias_placeholderSelectorInmueble {
            get {
                return ResourceManager.GetString("preferencias.placeholderSelectorInmueble", resourceCulture);
            }
        }
        
        internal static string preferencias_otsCerradas {
            get {
                return ResourceManager.GetString("preferencias.otsCerradas", resourceCulture);
            }
        }
        
        internal static string preferencias_fechaVisualizacion {
            get {
                return ResourceManager.GetString("preferencias.fechaVisualizacion", resourceCulture);
            }
        }
        
        internal static string preferencias_placeholderFechaVisualizacion {
            get {
                return ResourceManager.GetString("preferencias.placeholderFechaVisualizacion", resourceCulture);
            }
        }
        
        internal static string preferencias_mostrarAsuntoOTNoProgramada {
            get {
                return ResourceManager.GetString("preferencias.mostrarAsuntoOTNoProgramada", resourceCulture);
            }
        }
        
        internal static string preferencias_tipoDocumento {
            get {
                return ResourceManager.GetString("preferencias.tipoDocumento", resourceCulture);
            }
        }
        
        internal static string preferencias_placeHolderSelectorTipoDocumento {
            get {
                return ResourceManager.GetString("preferencias.placeHolderSelectorTipoDocumento", resourceCulture);
            }
        }
        
        internal static string listaSelectorEspacio_titulo {
            get {
                return ResourceManager.GetString("listaSelectorEspacio.titulo", resourceCulture);
            }
        }
        
        internal static string menuLateral_preferencias {
            get {
                return ResourceManager.GetString("menuLateral.preferencias", resourceCulture);
            }
        }
        
        internal static string atributosLibres_agrupacionOtros {
            get {
                return ResourceManager.GetString("atributosLibres.agrupacionOtros", resourceCulture);
            }
        }
        
        internal static string menuLateral_registroLog {
            get {
                return ResourceManager.GetString("menuLateral.registroLog", resourceCulture);
            }
        }
        
        internal static string registroLog_titulo {
            get {
                return ResourceManager.GetString("registroLog.titulo", resourceCulture);
            }
        }
        
        internal static string popupRegistroLog_titulo {
            get {
                return ResourceManager.GetString("popupRegistroLog.titulo", resourceCulture);
            }
        }
        
        internal static string popupRegistroLog_motivo {
            get {
                return ResourceManager.GetString("popupRegistroLog.motivo", resourceCulture);
            }
        }
        
        internal static string popupRegistroLog_fecha {
            get {
                return ResourceManager.GetString("popupRegistroLog.fecha", resourceCulture);
            }
        }
        
        internal static string popupRegistroLog_observaciones {
            get {
                return ResourceManager.GetString("popupRegistroLog.observaciones", resourceCulture);
            }
        }
        
        internal static string popupRegistroLog_Error {
            get {
                return ResourceManager.GetString("popupRegistroLog.Error", resourceCulture);
            }
        }
        
        internal static string listaSelectorEspacio_error_consultaSinConexion {
            get {
                return ResourceManager.GetString("listaSelectorEspacio.error.consultaSinConexion", resourceCulture);
            }
        }
    }
}
