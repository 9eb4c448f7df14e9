// Stand-in for Plugin.Messaging, the phone's SMS sender, which no registry here serves:
// with no phone here, the SMS it sends (number and text) is written to the console that host/ shows.
using System;

namespace Plugin.Messaging
{
    public class CrossMessaging
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();

        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();
    }

    public class SmsMessenger
    {
        public void SendSms(string recipient, string message)
        {
            Console.WriteLine("SMS a " + recipient + ": " + message);
        }
    }
}
