using System;

namespace IXVOFEN.Interfaces
{
    public enum ToastNotificationType
    {
        Info
    }

    /// <summary>
    /// The platform's HUD: a progress indicator with a message, and toasts.
    /// </summary>
    public interface IHUDProvider
    {
        void DisplayProgress(string message);
        void Dismiss();
        void DisplayToast(string message, ToastNotificationType type, string title);
    }

    /// <summary>
    /// Shows the progress with its message while it lives; Dispose dismisses it.
    /// </summary>
    public class HUD : IDisposable
    {
        public HUD(string message)
        {
            App.Current.Hud.DisplayProgress(message);
        }

        public void Dispose()
        {
            App.Current.Hud.Dismiss();
        }
    }
}
