/*
 * Gives the rest of the app typed access to shared colors and to files embedded in this assembly.
 * Colors are looked up by key in the application's resource dictionary and cast to Color. Images
 * and streams are found by building a manifest name from a prefix plus a file name. The resource
 * dictionary must hold every key listed here before the class is first used, because the readonly
 * fields are filled during type initialization.
 */
using System.Reflection;

namespace RenleZa.Recursos
{
    public static class RecursosInfo
    {
        /// <summary>
        /// This prefix is used only for images, giving names such as "Recursos.logo.png". Streams
        /// use the full namespace instead, so the two helpers resolve different manifest names for
        /// the same file name.
        /// </summary>
        private const string ResourcesPath = "Recursos";
        /// <summary>
        /// The class is declared inside a namespace, so Namespace is not null here.
        /// </summary>
        private static readonly string NameSpace = typeof(RecursosInfo).Namespace!;
        /// <summary>
        /// This is the assembly that contains this class, and both helpers read their resources
        /// from it.
        /// </summary>
        private static readonly Assembly ResourceAssembly = typeof(RecursosInfo).GetTypeInfo().Assembly;

        #region Estilos
        /// <summary>
        /// These properties read the dictionary again on every access, so a value replaced at run
        /// time is seen. A missing key or a value that is not a Color throws at the point of
        /// access.
        /// </summary>
        public static Color LilaOBNEVO => (Color)Application.Current!.Resources["LilaOBNEVO"];
        public static Color NaranjaOBNEVO => (Color)Application.Current!.Resources["NaranjaOBNEVO"];
        public static Color GrisRenrotix => (Color)Application.Current!.Resources["GrisRenrotix"];
        #endregion

        /// <summary>
        /// For example, "logo.png" is looked up as "Recursos.logo.png" in ResourceAssembly.
        /// </summary>
        private static ImageSource ImageSourceFromResource(string resourceName) =>
            ImageSource.FromResource($"{ResourcesPath}.{resourceName}", ResourceAssembly);

        /// <summary>
        /// The manifest name is the class namespace plus the file name. For example,
        /// "nfc_animation.json" becomes "RenleZa.Recursos.nfc_animation.json". If no resource has
        /// that name, the call returns null, and the null-forgiving operator passes that null on to
        /// the caller.
        /// </summary>
        private static Stream StreamFromResource(string resourceName) =>
            ResourceAssembly.GetManifestResourceStream($"{NameSpace}.{resourceName}")!;

        /// <summary>
        /// Each read opens a new stream, which the caller owns and should dispose. Reading it also
        /// triggers type initialization, so all the color fields below must resolve first.
        /// </summary>
        public static Stream AnimationNFC => StreamFromResource("nfc_animation.json");
        public static Stream AnimationOkNFC => StreamFromResource("nfc_ok_animation.json");

        /// <summary>
        /// Static readonly fields are evaluated once, during type initialization. If
        /// Application.Current is null, or any key is missing, the type fails with
        /// TypeInitializationException and stays unusable. Later changes to the dictionary are not
        /// reflected, unlike the properties above.
        /// </summary>
        public static readonly Color GrisClaro = (Color)Application.Current!.Resources["GrisClaro"];
        public static readonly Color LilaClaroOBNEVO = (Color)Application.Current!.Resources["LilaClaroOBNEVO"];
        public static readonly Color RojoOBNEVO = (Color)Application.Current!.Resources["RojoOBNEVO"];

        /// <summary>
        /// Each field name matches its dictionary key exactly, so renaming a key in the resources
        /// requires the same change here.
        /// </summary>
        public static readonly Color AzulRenrotix = (Color)Application.Current!.Resources["AzulRenrotix"];
        public static readonly Color AzulClaroRenrotix = (Color)Application.Current!.Resources["AzulClaroRenrotix"];
        public static readonly Color AzulHumoRenrotix = (Color)Application.Current!.Resources["AzulHumoRenrotix"];
        public static readonly Color AzulCieloRenrotix = (Color)Application.Current!.Resources["AzulCieloRenrotix"];
        public static readonly Color AzulFuerteRenrotix = (Color)Application.Current!.Resources["AzulFuerteRenrotix"];
        public static readonly Color BlancoAzuladoRenrotix = (Color)Application.Current!.Resources["BlancoAzuladoRenrotix"];
        public static readonly Color GrisClaroRenrotix = (Color)Application.Current!.Resources["GrisClaroRenrotix"];
        public static readonly Color GrisOscuroRenrotix = (Color)Application.Current!.Resources["GrisOscuroRenrotix"];
        public static readonly Color RenrotixBlanco = (Color)Application.Current!.Resources["RenrotixBlanco"];
        public static readonly Color RenrotixAzul0 = (Color)Application.Current!.Resources["RenrotixAzul0"];
        public static readonly Color RenrotixAzul1 = (Color)Application.Current!.Resources["RenrotixAzul1"];
        public static readonly Color RenrotixAzul2 = (Color)Application.Current!.Resources["RenrotixAzul2"];
        public static readonly Color RenrotixAzul3 = (Color)Application.Current!.Resources["RenrotixAzul3"];
        public static readonly Color RenrotixAzul4 = (Color)Application.Current!.Resources["RenrotixAzul4"];

        /// <summary>
        /// All five keys in this group are resolved together with every other field. One absent key
        /// fails the whole class, not just this field.
        /// </summary>
        public static readonly Color PastelRed = (Color)Application.Current!.Resources["PastelRed"];
        public static readonly Color PastelOrange = (Color)Application.Current!.Resources["PastelOrange"];
        public static readonly Color PastelYellow = (Color)Application.Current!.Resources["PastelYellow"];
        public static readonly Color PastelGreen = (Color)Application.Current!.Resources["PastelGreen"];
        public static readonly Color PastelBlue = (Color)Application.Current!.Resources["PastelBlue"];

        public static readonly Color WinePurple = (Color)Application.Current!.Resources["WinePurple"];
        public static readonly Color WineWine = (Color)Application.Current!.Resources["WineWine"];
        public static readonly Color WineRed = (Color)Application.Current!.Resources["WineRed"];
        public static readonly Color WineOrange = (Color)Application.Current!.Resources["WineOrange"];
        public static readonly Color WineYellow = (Color)Application.Current!.Resources["WineYellow"];

        public static readonly Color SumerRed = (Color)Application.Current!.Resources["SumerRed"];
        public static readonly Color SumerOrange = (Color)Application.Current!.Resources["SumerOrange"];
        public static readonly Color SumerYellow = (Color)Application.Current!.Resources["SumerYellow"];
        public static readonly Color SumerSkyBlue = (Color)Application.Current!.Resources["SumerSkyBlue"];
        public static readonly Color SumerSeaBlue = (Color)Application.Current!.Resources["SumerSeaBlue"];

        /// <summary>
        /// These values are fixed at first use of the class, so they cannot follow a theme switch
        /// made afterward.
        /// </summary>
        public static readonly Color VerdeCorrecto = (Color)Application.Current!.Resources["VerdeCorrecto"];
        public static readonly Color VerdeCorrectoFuerte = (Color)Application.Current!.Resources["VerdeCorrectoFuerte"];

        /// <summary>
        /// The same cast rule applies here: the dictionary entry must be a Color, not a brush or a
        /// string.
        /// </summary>
        public static readonly Color RojoIncorrecto = (Color)Application.Current!.Resources["RojoIncorrecto"];
        public static readonly Color RojoIncorrectoFuerte = (Color)Application.Current!.Resources["RojoIncorrectoFuerte"];
    }
}
