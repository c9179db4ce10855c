/*
 * Gives the app one static place to reach embedded resources and theme colors. The two NFC
 * animation properties open JSON files embedded in the assembly that holds this class. Every color
 * field is read once from the running application's resource dictionary. A single type initializer
 * sets all static fields in declaration order: the colors first, then NameSpace and
 * ResourceAssembly at the end. As a result, even reading an animation first makes the initializer
 * look up every color key, so Application.Current and its Resources must already be ready.
 */
using System.IO;
using System.Reflection;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Renrotix.Recursos {
  public static class RecursosInfo {
    #region Recursos

    private const string ResourcesPath = "Recursos";

    private static ImageSource ImageSourceFromResource(string resourceName) {
      return ImageSource.FromResource($"{ResourcesPath}.{resourceName}", ResourceAssembly);
    }

    private static Stream StreamFromResource(string resourceName) {
      // The resource name is this class's namespace plus the file name, as in
      // "Renrotix.Recursos.nfc_animation.json". GetManifestResourceStream returns null when no
      // resource has that name.
      return ResourceAssembly.GetManifestResourceStream($"{NameSpace}.{resourceName}");
    }

    /// <summary>
    /// Each read calls StreamFromResource again and so opens a new stream. The caller owns that
    /// stream and must dispose of it, and should check for null in case the embedded file is not
    /// found.
    /// </summary>
    public static Stream AnimationNFC => StreamFromResource("nfc_animation.json");
    /// <summary>
    /// Same pattern as AnimationNFC: each read gives a new stream, or null if the file is not
    /// embedded.
    /// </summary>
    public static Stream AnimationOkNFC => StreamFromResource("nfc_ok_animation.json");
    #endregion Recursos

    #region Colores
    /// <summary>
    /// Each color is cast from the application resource with the same key. A missing key makes the
    /// dictionary lookup throw, and a resource of another type makes the cast throw; either error
    /// surfaces as a TypeInitializationException on the first use of this class. Values are
    /// captured once, so later changes to Application.Current.Resources are not seen here.
    /// </summary>
    public static readonly Color GrisClaro = (Color)Application.Current.Resources["GrisClaro"];
    public static readonly Color AzulRenrotix = (Color)Application.Current.Resources["AzulRenrotix"];
    public static readonly Color AzulClaroRenrotix = (Color)Application.Current.Resources["AzulClaroRenrotix"];
    public static readonly Color AzulHumoRenrotix = (Color)Application.Current.Resources["AzulHumoRenrotix"];
    public static readonly Color AzulCieloRenrotix = (Color)Application.Current.Resources["AzulCieloRenrotix"];
    public static readonly Color AzulFuerteRenrotix = (Color)Application.Current.Resources["AzulFuerteRenrotix"];
    public static readonly Color BlancoAzuladoRenrotix = (Color)Application.Current.Resources["BlancoAzuladoRenrotix"];
    public static readonly Color GrisRenrotix = (Color)Application.Current.Resources["GrisRenrotix"];
    public static readonly Color GrisClaroRenrotix = (Color)Application.Current.Resources["GrisClaroRenrotix"];
    public static readonly Color GrisOscuroRenrotix = (Color)Application.Current.Resources["GrisOscuroRenrotix"];
    public static readonly Color RenrotixBlanco = (Color)Application.Current.Resources["RenrotixBlanco"];
    public static readonly Color RenrotixAzul0 = (Color)Application.Current.Resources["RenrotixAzul0"];
    public static readonly Color RenrotixAzul1 = (Color)Application.Current.Resources["RenrotixAzul1"];
    public static readonly Color RenrotixAzul2 = (Color)Application.Current.Resources["RenrotixAzul2"];
    public static readonly Color RenrotixAzul3 = (Color)Application.Current.Resources["RenrotixAzul3"];
    public static readonly Color RenrotixAzul4 = (Color)Application.Current.Resources["RenrotixAzul4"];
    public static readonly Color PastelRed = (Color)Application.Current.Resources["PastelRed"];
    public static readonly Color PastelOrange = (Color)Application.Current.Resources["PastelOrange"];
    public static readonly Color PastelYellow = (Color)Application.Current.Resources["PastelYellow"];
    public static readonly Color PastelGreen = (Color)Application.Current.Resources["PastelGreen"];
    public static readonly Color PastelBlue = (Color)Application.Current.Resources["PastelBlue"];
    public static readonly Color WinePurple = (Color)Application.Current.Resources["WinePurple"];
    public static readonly Color WineWine = (Color)Application.Current.Resources["WineWine"];
    public static readonly Color WineRed = (Color)Application.Current.Resources["WineRed"];
    public static readonly Color WineOrange = (Color)Application.Current.Resources["WineOrange"];
    public static readonly Color WineYellow = (Color)Application.Current.Resources["WineYellow"];
    public static readonly Color SumerRed = (Color)Application.Current.Resources["SumerRed"];
    public static readonly Color SumerOrange = (Color)Application.Current.Resources["SumerOrange"];
    public static readonly Color SumerYellow = (Color)Application.Current.Resources["SumerYellow"];
    public static readonly Color SumerSkyBlue = (Color)Application.Current.Resources["SumerSkyBlue"];
    public static readonly Color SumerSeaBlue = (Color)Application.Current.Resources["SumerSeaBlue"];

    public static readonly Color VerdeCorrecto = (Color)Application.Current.Resources["VerdeCorrecto"];
    public static readonly Color VerdeCorrectoFuerte = (Color)Application.Current.Resources["VerdeCorrectoFuerte"];
    public static readonly Color RojoIncorrecto = (Color)Application.Current.Resources["RojoIncorrecto"];
    public static readonly Color RojoIncorrectoFuerte = (Color)Application.Current.Resources["RojoIncorrectoFuerte"];
    #endregion Colores

    #region Propiedades profunidad
    /// <summary>
    /// Prefix for the manifest resource names built in StreamFromResource; it is ready before that
    /// method runs because the whole type initializer runs first.
    /// </summary>
    private static readonly string NameSpace =
      typeof(RecursosInfo).Namespace;

    /// <summary>
    /// The assembly that contains this class; the embedded animation files must be built into it
    /// for StreamFromResource to find them.
    /// </summary>
    private static readonly Assembly ResourceAssembly =
      typeof(RecursosInfo).GetTypeInfo().Assembly;
    #endregion Propiedades profunidad
  }
}
