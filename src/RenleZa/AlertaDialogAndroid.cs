/*
 * Shows a native AppCompat yes/no/cancel dialog and gives the caller a Task that completes with
 * the label of the button the user chose. The dialog is built on the activity MAUI reports as
 * current. Its three buttons are tinted with a colour from the app's resource dictionary. The
 * method returns right after showing the dialog, so callers must await the Task to get the answer.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Extensiones;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui.Handlers;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Controls.UserDialogs.Maui;
using Java.Lang;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Java.Util;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;

namespace RenleZa;

public class AlertaDialogAndroid : IAlertaDialog
{
    public Task<string> Display(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar)
    {
        // The three button handlers set the result, and cancelling gives the cancel label. Each one returns its own label, so
        // callers compare against the strings they passed in. Two equal labels cannot be told
        // apart.
        var taskCompletionSource = new TaskCompletionSource<string>();

        // The builder needs an Activity context; Platform.CurrentActivity is the activity MAUI is
        // tracking when this method runs.
        AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);

        alert.SetTitle(titulo);
        alert.SetMessage(mensaje);
        alert.SetPositiveButton(textoSi, (senderAlert, args) =>
        {
            taskCompletionSource.SetResult(textoSi);
        });

        alert.SetNegativeButton(textoNo, (senderAlert, args) =>
        {
            taskCompletionSource.SetResult(textoNo);
        });

        // The neutral button is used for the cancel choice, so it appears beside the yes and no
        // buttons rather than replacing one of them.
        alert.SetNeutralButton(textoCancelar, (senderAlery, args) =>
        {
            taskCompletionSource.SetResult(textoCancelar);
        });

        AndroidX.AppCompat.App.AlertDialog dialog = alert.Create();
        // Dismissing with back or an outside tap raises CancelEvent instead of a button handler.
        // TrySetResult returns false rather than throwing if a result has already been set.
        dialog.CancelEvent += (sender, args) => taskCompletionSource.TrySetResult(textoCancelar);
        
        // The button lookups may give null, which is why each tint below uses the null-conditional
        // operator.
        Android.Widget.Button btnDefaultPositive = dialog.GetButton((int)DialogButtonType.Positive);
        Android.Widget.Button btnDefaultNegative = dialog.GetButton((int)DialogButtonType.Negative);
        Android.Widget.Button btnDefaultNeutro = dialog.GetButton((int)DialogButtonType.Neutral);

        // The indexer looks up the key exactly as written. The resource must be a
        // Microsoft.Maui.Graphics.Color, or the cast throws.
        Microsoft.Maui.Graphics.Color color = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["LilaOBNEVO"];
        
        // MAUI colour channels run from 0 to 1 and are scaled to 0–255 with truncation. For
        // example, 0.5 × 255 = 127.5 becomes 127. Alpha is not passed, so the resulting colour is
        // fully opaque.
        Android.Graphics.Color colorMinorista = new Android.Graphics.Color((int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255));
        
        btnDefaultPositive?.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(colorMinorista));
        btnDefaultNegative?.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(colorMinorista));
        btnDefaultNeutro?.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(colorMinorista));
        
        dialog?.Show();
        
        return taskCompletionSource.Task;
        
    }
}
