using System;

namespace IXVOFEN.Interfaces
{
    /// <summary>
    /// The phone's incoming SMS: the platform raises IncomingMessageReceived for each one.
    /// </summary>
    public interface IIncomingMessageReceiver
    {
        event EventHandler<IncomingMessageEventArgs> IncomingMessageReceived;
    }

    public class IncomingMessageEventArgs : EventArgs
    {
        public MessaggioInEntrata MessaggioInEntrata { get; set; }
    }

    public class MessaggioInEntrata
    {
        public string Mittente { get; set; }
        public string TestoMessaggio { get; set; }
        public string Data { get; set; }
    }
}
