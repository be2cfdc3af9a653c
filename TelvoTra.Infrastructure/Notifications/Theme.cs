/*
 * Holds hex colour strings for six designer themes, four per theme: grid background, background,
 * foreground and border brush. The fields are public static and not readonly, so any assignment at
 * runtime changes the colour seen by every later reader.
 */
namespace TelvoTra.Infrastructure.Notifications
{
    public class Theme
    {
        /// <summary>
        /// Dark uses one value for grid background, background and border brush.
        /// </summary>
        public static string Unidesigner_Dark_GridBackground = "#FF353535";
        public static string Unidesigner_Dark_Background = "#FF353535";
        public static string Unidesigner_Dark_Foreground = "#FFEEEEEE";
        public static string Unidesigner_Dark_Borderbrush = "#FF353535";
        public static string Unidesigner_Sophisticated_GridBackground = "#FF1131A1";
        public static string Unidesigner_Sophisticated_Background = "#FFFFFFFF";
        public static string Unidesigner_Sophisticated_Foreground = "#FF000000";
        public static string Unidesigner_Sophisticated_Borderbrush = "#FFF59706";
        /// <summary>
        /// Elegant also shares one value across grid background, background and border brush.
        /// </summary>
        public static string Unidesigner_Elegant_GridBackground = "#FFFFFFFF";
        public static string Unidesigner_Elegant_Background = "#FFFFFFFF";
        public static string Unidesigner_Elegant_Foreground = "#FF000000";
        public static string Unidesigner_Elegant_Borderbrush = "#FFFFFFFF";
        public static string Unidesigner_Clean_GridBackground = "#FFDAD6B9";
        public static string Unidesigner_Clean_Background = "#FFDBEBEB";
        public static string Unidesigner_Clean_Foreground = "#FF000000";
        public static string Unidesigner_Clean_Borderbrush = "#FFFFFFFF";
        /// <summary>
        /// Spark matches Clean in grid background, background and foreground, and differs only in
        /// border brush.
        /// </summary>
        public static string Unidesigner_Spark_GridBackground = "#FFDAD6B9";
        public static string Unidesigner_Spark_Background = "#FFDBEBEB";
        public static string Unidesigner_Spark_Foreground = "#FF000000";
        public static string Unidesigner_Spark_Borderbrush = "#FFF90202";
        public static string Unidesigner_Evolution_GridBackground = "#FFFBDAC5";
        public static string Unidesigner_Evolution_Background = "#FFFFFFFF";
        public static string Unidesigner_Evolution_Foreground = "#FF000000";
        public static string Unidesigner_Evolution_Borderbrush = "#FF1131A1";
    }
}
