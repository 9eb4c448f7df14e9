using IXVOFEN.Interfaces;

namespace IXVOFEN.Extensions
{
    public static class ToastExtensions
    {
        /// <summary>
        /// Shows the text as a toast through the platform's HUD.
        /// </summary>
        public static void ToToast(this string message, ToastNotificationType type = ToastNotificationType.Info, string title = null)
        {
            App.Current.Hud.DisplayToast(message, type, title);
        }
    }
}
