namespace Dorleria.NetExam.Common
{
    /// <summary>
    /// Names and resource paths shared by the program and its data layer.
    /// </summary>
    public static class CommonConfiguration
    {
        /// <summary>
        /// Product name: the folder of the machine-wide data under the vendor's folder, and the
        /// logger's product name.
        /// </summary>
        public const string SoftwareName = "IA Testing";

        /// <summary>
        /// File name of the official catalog (LiteDB) in the machine-wide data folder.
        /// </summary>
        public const string DatabaseName = "catalog.db";

        /// <summary>
        /// Colour scheme folder under /Resources; the reports use the same scheme.
        /// </summary>
        public const string ThemeStyleName = "EmeraldStyle";

        /// <summary>
        /// Images of the colour scheme (logo, no_image), relative to the application.
        /// </summary>
        public const string ThemedImgPath = "/Resources/" + ThemeStyleName + "/Images";

        /// <summary>
        /// Shown where a question has no picture or its picture cannot be loaded.
        /// </summary>
        public const string DefaultImagePath = "/Resources/Images/default_image.png";

        public const string AuthorizationImagePath = "/Resources/Images/authorization.png";

        /// <summary>
        /// Resource name of the splash screen image.
        /// </summary>
        public const string SplashPath = "Resources/Images/splash.png";
    }
}
