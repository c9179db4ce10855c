using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.Interfaz.ot2;

namespace RenleZa.Presentacion.ModeloVista.ot2;

/// <summary>
/// Modelo vista de la ficha de la OT de trabajo.
/// </summary>
public partial class FichaOTModeloVista : BaseModeloVista
{
    private void ObtenerDatosSolapaOTGeneralDeFicha(OT ot)
    {
        ot.FechaInicioReal = FechaInicioReal;
        ot.FechaFinReal = FechaFinReal;
        ot.ComentariosTecnico = ComentariosTecnico;
        ot.EstadoOT = EstadoOT;
        ot.OTSubestado = OTSubestado;
        ot.IdEspacio = IdEspacio;
        ot.NombreIdentificadorEspacio = NombreIdentificadorEspacio;
        ot.IdFamilia = IdFamilia;
        ot.NombreFamilia = NombreFamilia;
        ot.NombreRecursivoFamilia = NombreRecursivoFamilia;
        ot.IdServicioTipo = IdTipoServicio;
        ot.NombreServicioTipo = TipoServicio;
        ot.IdZona = IdZona;
        ot.NombreZona = NombreZona;
        ot.NombreIdentificadorZona = NombreIdentificadorZona;
        ot.PendienteSinc = PendienteSincronizar;

        // The finish coordinates are only overwritten when a location is available. Otherwise the
        // values already on the OT are kept.
        if (Localizacion is not null)
        {
            // X holds the longitude and Y the latitude.
            ot.CoordenadaXFinalizacion = Localizacion.Longitude;
            ot.CoordenadaYFinalizacion = Localizacion.Latitude;
        }

        // Los datos de finalización solo se informan en los estados 4 y 6
        if (EstadoOT?.Id == 4L ||
            EstadoOT?.Id == 6L)
        {
            ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT;
            ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT;
        }
    }

    private void ObtenerDatosSolapaOTTareasDeFicha(OT ot)
    {
        // Actualizar Tareas asociadas a la OT
        ot.OTTareas = Tareas.Select(interfaz => interfaz.GetOTTarea()).ToList();
    }
    /// <summary>
    /// Contributes nothing to the OT.
    /// </summary>
    private void ObtenerDatosSolapaOTAplicarADeFicha(OT ot)
    {
    }
    /// <summary>
    /// Gathers documents from the three lists (documents, images, other files). An entry with an Id
    /// or an IdApp is treated as already stored and is passed through unchanged. One with neither
    /// is saved locally first. Every entry ends up in ot.Documents either way.
    /// </summary>
    private async Task ObtenerDatosSolapaOTDocumentosDeFicha(OT ot)
    {
        List<Nucleo.Modelo.Documento> documentos = [];
        List<InterfazDocumento> ficherosSinGuardar = [];

        documentos.AddRange(ListaDocumentos
            .Where(idocumento => idocumento.GetDocumento().Id is not null || idocumento.GetDocumento().IdApp is not null)
            .Select(idocumento => idocumento.GetDocumento())
            .ToList());
        documentos.AddRange(ListaImagenes
            .Where(idocumento => idocumento.GetDocumento().Id is not null || idocumento.GetDocumento().IdApp is not null)
            .Select(idocumento => idocumento.GetDocumento())
            .ToList());
        documentos.AddRange(ListaOtrosArchivos
            .Where(idocumento => idocumento.GetDocumento().Id is not null || idocumento.GetDocumento().IdApp is not null)
            .Select(idocumento => idocumento.GetDocumento())
            .ToList());

        // Obtenemos los ficheros sin guardar
        ficherosSinGuardar.AddRange(ListaDocumentos
            .Where(idocumento => idocumento.GetDocumento().Id is null && idocumento.GetDocumento().IdApp is null)
            .ToList());
        ficherosSinGuardar.AddRange(ListaImagenes
            .Where(idocumento => idocumento.GetDocumento().Id is null && idocumento.GetDocumento().IdApp is null)
            .ToList());
        ficherosSinGuardar.AddRange(ListaOtrosArchivos
            .Where(idocumento => idocumento.GetDocumento().Id is null && idocumento.GetDocumento().IdApp is null)
            .ToList());

        // A new attachment has neither Id nor IdApp. It is written to local storage before being
        // added, so the OT only receives documents that have a local file.
        foreach (InterfazDocumento interfaz in ficherosSinGuardar)
        {
            ServicioDocumento servicioDocumento = new();
            Nucleo.Modelo.Documento documentoSinGuardar = interfaz.GetDocumento();

            // Images hold their content as an ImageSource, so it is turned into a stream and
            // saved. Any other document is copied from its existing file.
            if (documentoSinGuardar is Nucleo.Modelo.Documento<ImageSource> documentoImagen)
            {
                MemoryStream memoryStream = Codificador.ImageSourceToMemoryStream(documentoImagen.Contenido);
                await servicioDocumento.GuardarArchivoEnLocal(documentoSinGuardar, memoryStream);
            }
            else
            {
                await servicioDocumento.CopiarArchivoEnLocal(documentoSinGuardar);
            }

            documentos.Add(documentoSinGuardar);
        }

        ot.Documentos = documentos;
    }
    /// <summary>
    /// The deleted records are appended after the current ones, so the OT carries the removals as
    /// well as the live entries.
    /// </summary>
    private void ObtenerDatosSolapaOTRegistroHorasTecnicoDeFicha(OT ot)
    {
        ot.OTRegistrosHorasTecnicos = RegistrosHorasTecnicos.Select(interfaz => interfaz.GetOTRegistroHorasTecnico()).ToList();
        ot.OTRegistrosHorasTecnicos.AddRange(RegistrosHorasTecnicosEliminados);
    }
    /// <summary>
    /// Deleted objects are added after the current ones, so the OT also carries the removals.
    /// </summary>
    private void ObtenerDatosSolapaOTObjetosDeFicha(OT ot)
    {
        ot.OTObjetos = Objetos.ToList();
        ot.OTObjetos.AddRange(ObjetosEliminados);
    }
    /// <summary>
    /// Deleted materials are added after the current ones, so the OT also carries the removals.
    /// </summary>
    private void ObtenerDatosSolapaOTMaterialesDeFicha(OT ot)
    {
        ot.OTMateriales = Materiales.Select(interfaz => interfaz.GetOTMaterial()).ToList();
        ot.OTMateriales.AddRange(MaterialesEliminados);
    }
    private void ObtenerDatosSolapaOTAtributosLibresDeFicha(OT ot)
    {
        ot.AtributosLibres = AtributosLibres;
    }
    /// <summary>
    /// Takes a copy of the trace list, so later changes to ListaTrazas do not reach the OT.
    /// </summary>
    private void ObtenerDatosTrazasOTDeFichaDeFicha(OT ot)
    {
        ot.OTTrazas = ListaTrazas.ToList();
    }

    /// <summary>
    /// Marca el modelo como modificado al recibir una modificación en las
    /// Tareas Asociadas.
    /// </summary>
    public void MarcarModificadaTareas()
    {
        // Changes raised while the tasks are being loaded do not mark the OT as modified.
        if (!CargandoTareas)
        {
            OTModificada = true;
        }
    }

    /// <summary>
    /// Marca el modelo como modificado al recibir una modificación en
    /// los registros de horas de técnico.
    /// </summary>
    private void MarcarModificadaRegistroHorasTecnicos()
    {
        // Changes raised while the records are being loaded are ignored, so loading does not flag
        // unsaved changes.
        if (!CargandoRegistroHorasTecnicos)
        {
            OTModificada = true;
        }
    }

    /// <summary>
    /// Marca el modelo como modificado al recibir una modificación en
    /// los materiales.
    /// </summary>
    private void MarcarModificadaMateriales()
    {
        // Changes raised while the materials are being loaded do not mark the OT as modified.
        if (!CargandoMateriales)
        {
            OTModificada = true;
        }
    }

    /// <summary>
    /// Marca el modelo como modificado al recibir una modificación en
    /// los objetos asociados a la OT.
    /// </summary>
    private void MarcarModificadaObjetos()
    {
        // Unlike the other lists, there is no loading check here. Any change to the objects marks
        // the OT as modified and reloads the first object.
        OTModificada = true;

        CargarPrimerObjeto(null, null);
    }

    /// <summary>
    ///     Informa el motivo de la parada en caso de que se haya asociado un estado a la OT.
    /// </summary>
    /// <param name="otSubestado">Estado del OT a informar.</param>
    private void InformarMotivoParada(OTSubestado otSubestado)
    {
        // The subestado chosen as the stoppage reason replaces the current one. It reaches the OT
        // when the general tab data is gathered.
        OTSubestado = otSubestado;
    }
}
