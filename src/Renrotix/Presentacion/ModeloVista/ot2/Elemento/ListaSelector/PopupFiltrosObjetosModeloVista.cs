/*
 * View model for a popup that edits object-list filters. On construction it copies the shared
 * search text and filter dictionary into bindable properties. The user then edits them by picking
 * a family or classification in selector popups, reading a space from a QR code, or clearing
 * entries. Aplicar writes a fresh dictionary back and tells the caller whether anything beyond the
 * defaults is active. The two Interfaz holders are read in CargarFiltros and written only in
 * GuardarFiltros, so closing without applying leaves them unchanged.
 */
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
	public class PopupFiltrosObjetosModeloVista : BaseModeloVista
	{
		/// <summary>
		/// Holder shared with the caller: read when loading, replaced as a whole when applying; its
		/// "ids_objetos_ot" entry is carried through untouched.
		/// </summary>
		private readonly Interfaz<Dictionary<string, object>> Filtros;
		private Interfaz<string> TextoBusqueda;
		/// <summary>
		/// Callback given true when non-default filters or non-blank search text remain after
		/// applying.
		/// </summary>
		private Action<bool> MarcarEmbudoAlerta;

		public string Nombre
		{
			get => _Nombre;
			set => SetValue(ref _Nombre, value);
		}
		private string _Nombre;

		public string IdEspacio
		{
			get => _IdEspacio;
			set => SetValue(ref _IdEspacio, value);
		}
		private string _IdEspacio;

		public string ReferenciaEspacio
		{
			get => _ReferenciaEspacio;
			set => SetValue(ref _ReferenciaEspacio, value);
		}
		private string _ReferenciaEspacio;

		public string IdFamilia
		{
			get => _IdFamilia;
			set => SetValue(ref _IdFamilia, value);
		}
		private string _IdFamilia;

		public string ReferenciaFamilia
		{
			get => _ReferenciaFamilia;
			set => SetValue(ref _ReferenciaFamilia, value);
		}
		private string _ReferenciaFamilia;

		public string IdClasificacion
		{
			get => _IdClasificacion;
			set => SetValue(ref _IdClasificacion, value);
		}
		private string _IdClasificacion;

		public string ReferenciaClasificacion
		{
			get => _ReferenciaClasificacion;
			set => SetValue(ref _ReferenciaClasificacion, value);
		}
		private string _ReferenciaClasificacion;

		public string Catalogo
		{
			get => _Catalogo;
			set => SetValue(ref _Catalogo, value);
		}
		private string _Catalogo;

		/// <summary>
		/// Expression-bodied getters, so each read of a command property builds a new command
		/// instance.
		/// </summary>
		public ICommand CommandEliminarFiltros => new Command(EliminarFiltros);
		public ICommand CommandLeerQR => new AsyncCommand(LeerQR);
		public ICommand CommandAbrirSelectorFamilia => new Command(AbrirSelectorFamilia);
		public ICommand CommandAbrirSelectorClasificacion => new Command(AbrirSelectorClasificacion);
		public ICommand CommandEliminarEspacio => new Command(EliminarEspacio);
		public ICommand CommandEliminarFamilia => new Command(EliminarFamilia);
		public ICommand CommandEliminarClasificacion => new Command(EliminarClasificacion);
		public ICommand CommandAplicar => new Command(Aplicar);
		public ICommand CommandCerrarPopup => new Command(CerrarPopup);

		public PopupFiltrosObjetosModeloVista(Interfaz<Dictionary<string, object>> interfazFiltros, Interfaz<string> textoBusqueda, Action<bool> MarcarEmbudoAlerta) : base()
		{
			Filtros = interfazFiltros;
			TextoBusqueda = textoBusqueda;
			this.MarcarEmbudoAlerta = MarcarEmbudoAlerta;
			// The returned task is discarded, so the constructor does not wait for the properties
			// to be filled and does not observe a failure in loading.
			_ = LoadDataAsync();
		}

		public override async Task LoadDataAsync()
		{
			await base.LoadDataAsync();
			CargarFiltros();
		}

		private void Aplicar()
        {
            // Proceeds only when DisableClick reports the click was free; if GuardarFiltros
            // throws, the popup stays open and a toast is shown, and the click is re-enabled
            // either way.
            if (DisableClick())
            {
				try
				{
					GuardarFiltros();
					BasePopup.PopPopup();
				}
				catch (Exception e)
				{
					Log.e("Error al aplicar PopupFiltrosVista.", e);
					UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
				}
				finally
				{
					EnableClick();
				}
			}
        }

		private void CerrarPopup()
		{
			if (DisableClick())
			{
				try
				{
					BasePopup.PopPopup();
				}
				catch (Exception e)
				{
					Log.e("Error al cerrar el Popup.", e);
					UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
				}
				finally
				{
					EnableClick();
				}
			}
		}

		private void CargarFiltros()
		{
			// A key missing from the dictionary leaves its property unchanged, which on a new
			// instance means null.
			Nombre = TextoBusqueda.Get();
			var filtros = Filtros.Get();
			if (filtros.TryGetValue("id_espacio", out var idEspacio))
			{
				IdEspacio = idEspacio?.ToString();
			}
			if (filtros.TryGetValue("nombre_referencia_espacio", out var nombrereferenciaespacio))
			{
				ReferenciaEspacio = nombrereferenciaespacio?.ToString();
			}
			if (filtros.TryGetValue("id_familia", out var idFamilia))
			{
				IdFamilia = idFamilia?.ToString();
			}
			if (filtros.TryGetValue("nombre_referencia_familia", out var nombrereferenciafamilia))
			{
				ReferenciaFamilia = nombrereferenciafamilia.ToString();
			}
			if (filtros.TryGetValue("id_clasificacion", out var idClasificacion))
			{
				IdClasificacion = idClasificacion?.ToString();
			}
			if (filtros.TryGetValue("nombre_referencia_clasificacion", out var nombrereferenciaclasificacion))
			{
				ReferenciaClasificacion = nombrereferenciaclasificacion?.ToString();
			}
			if (filtros.TryGetValue("nombre_catalogo", out var nombreCatalogo))
			{
				Catalogo = nombreCatalogo?.ToString();
			}
		}

		private void GuardarFiltros()
		{
			TextoBusqueda.Set(Nombre);
			// Built from scratch rather than edited, so a property cleared to null drops its key
			// instead of leaving a stale value.
			var filtros = new Dictionary<string, object>();
			// Not editable in this popup and not reset by EliminarFiltros, so it survives every
			// apply, converted to string.
			if (Filtros.Get().TryGetValue("ids_objetos_ot", out var ids))
			{
				filtros.Add("ids_objetos_ot", ids?.ToString());
			}
			if (IdEspacio != null)
			{
				filtros.Add("id_espacio", IdEspacio);
			}
			if (ReferenciaEspacio != null)
			{
				filtros.Add("nombre_referencia_espacio", ReferenciaEspacio);
			}
			if (IdFamilia != null)
			{
				filtros.Add("id_familia", IdFamilia);
			}
			if (ReferenciaFamilia != null)
			{
				filtros.Add("nombre_referencia_familia", ReferenciaFamilia);
			}
			if (IdClasificacion != null)
			{
				filtros.Add("id_clasificacion", IdClasificacion);
			}
			if (ReferenciaClasificacion != null)
			{
				filtros.Add("nombre_referencia_clasificacion", ReferenciaClasificacion);
			}
			if (Catalogo != null)
			{
				filtros.Add("nombre_catalogo", Catalogo);
			}
			Filtros.Set(filtros);
			// && binds tighter than ||, so the flag is (non-empty and not default) or search text
			// present. Example: only "ids_objetos_ot" and "nombre_referencia_familia" set gives
			// filtrosPorDefecto true, so the flag is false unless the search text is non-blank.
			MarcarEmbudoAlerta(filtros.Count > 0 && !filtrosPorDefecto(filtros) || !String.IsNullOrWhiteSpace(TextoBusqueda.Get()));
		}

		/// <summary>
		/// Only clears the bound properties; nothing reaches the shared holders until Aplicar runs.
		/// </summary>
		private void EliminarFiltros()
		{
			Nombre = null;
			Catalogo = null;
			EliminarFamilia();
			EliminarClasificacion();
			EliminarEspacio();
		}

		private void EliminarFamilia()
		{
			IdFamilia = null;
			ReferenciaFamilia = null;
		}

		private void EliminarClasificacion()
		{
			IdClasificacion = null;
			ReferenciaClasificacion = null;
		}

		private void AbrirSelectorFamilia()
		{
			// CanClick is checked first and DisableClick is called inside the try, and opening is
			// skipped when the given page type is already the top modal.
			if (CanClick())
			{
				if (!UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(ListaSelectorObjetosVista)))
				{
					try
					{
						DisableClick();
						// The selector reports back through FamiliaSeleccionada; clicks are
						// re-enabled as soon as the push returns, not when a family is chosen.
						BasePopup.PushPopup(new ListaSelectorFamiliaVista(FamiliaSeleccionada));
					}
					catch (Exception e)
					{
						TratarExcepcion(e, "Error al abrir ListaSelectorObjetosVista.");
					}
					finally
					{
						EnableClick();
					}
				}
			}
		}

		private void AbrirSelectorClasificacion()
		{
			if (CanClick())
			{
				if (!UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(ListaSelectorClasificacionFuncionalVista)))
				{
					try
					{
						DisableClick();
						BasePopup.PushPopup(new ListaSelectorClasificacionFuncionalVista(ClasificacionSeleccionada));
					}
					catch (Exception e)
					{
						TratarExcepcion(e, "Error al abrir ListaSelectorObjetosVista.");
					}
					finally
					{
						EnableClick();
					}
				}
			}
		}

		/// <summary>
		/// A null selection clears both the id and its display name.
		/// </summary>
		public void ClasificacionSeleccionada(ClasificacionFuncional clasificacionFuncional)
		{
			IdClasificacion = clasificacionFuncional?.Id?.ToString();
			ReferenciaClasificacion = clasificacionFuncional?.Nombre;
		}

		public void FamiliaSeleccionada(Familia familia)
		{
			IdFamilia = familia?.Id?.ToString();
			ReferenciaFamilia = familia?.Nombre;
		}

		private void EliminarEspacio()
		{
			IdEspacio = null;
			ReferenciaEspacio = null;
		}

		/// <summary>
		/// The reader delivers each scanned code to CodigoQRLeido; a LectorCodigoException shows
		/// its own message, while any other failure is logged and shown as a generic translated
		/// error.
		/// </summary>
		private async Task LeerQR()
		{
			if (DisableClick())
			{
				var lector = new LectorCodigo
				{
					CodigoLeido = CodigoQRLeido
				};
				try
				{
					await lector.AbrirLectorAsync();
				}
				catch (LectorCodigoException e)
				{
					UtilidadesDialogos.Alerta(e.Message);
				}
				catch (Exception e)
				{
					Log.e("Error al abrir el lector de QRs", e);
					UtilidadesDialogos.Alerta(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"));
				}
				finally
				{
					EnableClick();
				}
			}
		}

		/// <summary>
		/// Accepts two formats: the older one, parsed by CodificadorQR into ENTIDAD/ID/TOKEN pairs,
		/// and JSON. The token is checked against a validation string: the raw ID text for the
		/// older format, or Id + Entidad + Nombre concatenated for JSON. Example: Id 12, Entidad
		/// "ESPACIO", Nombre "Sala" gives "12ESPACIOSala".
		/// </summary>
		public async Task<bool> CodigoQRLeido(string codigo)
		{
			var json = new CodigoQRJson();
			string validacionString = null;
			var entidadArray = new string[] { "ESPACIO" };
			try
			{
				if (CodificadorQR.EsQRAntiguo(codigo))
				{
					var qrDic = CodificadorQR.ObtenerQRAntiguo(codigo);
					if (qrDic.TryGetValue("ENTIDAD", out var entidad))
					{
						json.Entidad = entidad;
					}
					if (qrDic.TryGetValue("ID", out var idstr))
					{
						validacionString = idstr;
						// A non-numeric ID throws here and ends in the catch below with the
						// read-error alert.
						json.Id = Convert.ToInt32(idstr);
						// The older format carries no name, so a translated label built from the
						// id is used.
						json.Nombre = Traductor.Traducir("popupFiltrosObjetos.nombreQRAntiguo", json?.Id?.ToString());
					}
					if (qrDic.TryGetValue("TOKEN", out var token))
					{
						json.Token = token;
					}
				}
				else
				{
					json = JsonConvert.DeserializeObject<CodigoQRJson>(codigo);
					validacionString = json.Id + json.Entidad + json.Nombre;
				}
				// Only the "ESPACIO" entity is accepted; a null or other Entidad gives -1 and
				// skips token validation.
				bool isEntidad = System.Array.IndexOf(entidadArray, json.Entidad) >= 0;
				bool esValido = false;
				if (isEntidad)
				{
					esValido = Encriptador.ValidarConMD5(validacionString, json.Token);
				}
				if (isEntidad && esValido)
				{
					IdEspacio = json.Id.ToString();
					// Falls back to the id as display text when the code has no name.
					ReferenciaEspacio = !string.IsNullOrEmpty(json.Nombre) ? json.Nombre : IdEspacio;
				}
				else
				{
					await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.QRinesperado"));
				}
			}
			catch (Exception e)
			{
				Log.e("Error al leer el código QR", e);
				await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.errorLeerQR"));
			}
			// Returns true on every path, including rejected and failed reads.
			return true;
		}
		/// <summary>
		/// Returns true when none of id_familia, id_clasificacion, id_espacio,
		/// nombre_referencia_espacio or nombre_catalogo holds a non-null value. Example: a
		/// dictionary with only "ids_objetos_ot" and "nombre_referencia_clasificacion" returns
		/// true, because neither key is checked.
		/// </summary>
		public static bool filtrosPorDefecto(Dictionary<string, object> filtros)
		{
			var diccionario = filtros;
			if (diccionario.TryGetValue("id_familia", out var idFamilia) && idFamilia != null)
			{
				return false;
			}

			if (diccionario.TryGetValue("id_clasificacion", out var idClaficiacionFuncional) && idClaficiacionFuncional != null)
			{
				return false;
			}

			if (diccionario.TryGetValue("id_espacio", out var idEsapcio) && idEsapcio != null)
			{
				return false;
			}

			if (diccionario.TryGetValue("nombre_referencia_espacio", out var nombreespacio) && nombreespacio != null)
			{
				return false;
			}
			if (diccionario.TryGetValue("nombre_catalogo", out var catalogo) && catalogo != null)
			{
				return false;
			}
			return true;
		}
	}
}
