// Stand-in for the Xam.Plugins.Messaging package (not served): the phone would hand a call or a
// mail to another app; here the dialer and the mail composer print what they were given.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static bool IsSupported => true;

        public static IMessaging Current { get; } = new Messaging();
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }

        IEmailTask EmailMessenger { get; }
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number);
    }

    public interface IEmailTask
    {
        void SendEmail(IEmailMessage email);
    }

    public interface IEmailMessage
    {
        IList<string> Recipients { get; }
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string recipient)
        {
            _message.Recipients.Add(recipient);
            return this;
        }

        public IEmailMessage Build() => _message;

        class EmailMessage : IEmailMessage
        {
            public IList<string> Recipients { get; } = new List<string>();
        }
    }

    class Messaging : IMessaging, IPhoneCallTask, IEmailTask
    {
        public IPhoneCallTask PhoneDialer => this;

        public IEmailTask EmailMessenger => this;

        /// <summary>
        /// Always true in this stub, whereas the real plugin reports whether the device can place
        /// calls.
        /// </summary>
        public bool CanMakePhoneCall => true;

        /// <summary>
        /// Only prints the number, whereas the real plugin opens the phone's dialer.
        /// </summary>
        public void MakePhoneCall(string number)
        {
            Console.WriteLine($"[dial] {number}");
        }

        public void SendEmail(IEmailMessage email)
        {
            Console.WriteLine($"[mail] to {string.Join(", ", email.Recipients)}");
        }
    }
}
