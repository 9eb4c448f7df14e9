using IXVOFEN.Models;

namespace IXVOFEN.Interfaces
{
    /// <summary>
    /// The platform's notifications.
    /// </summary>
    public interface INotification
    {
        void CancellaNotifiche();
        void GeneraNotifica(Notifica notifica);
    }
}
