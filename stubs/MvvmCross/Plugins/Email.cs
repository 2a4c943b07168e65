// Stand-in for MvvmCross 5 (MvvmCross.Plugins.Email): composing an e-mail. There is no mail app
// here: MvxComposeEmailTaskStandIn keeps each composed mail in ComposedEmails, where tests read it.
// The setup registers it as IMvxComposeEmailTask.
using System.Collections.Generic;

namespace MvvmCross.Plugins.Email
{
    public interface IMvxComposeEmailTask
    {
        void ComposeEmail(string to, string cc, string subject, string body, bool isHtml, string dialogTitle);
    }

    public class ComposedEmail
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHtml { get; set; }
        public string DialogTitle { get; set; }
    }

    public class MvxComposeEmailTaskStandIn : IMvxComposeEmailTask
    {
        public List<ComposedEmail> ComposedEmails { get; } = new List<ComposedEmail>();

        public void ComposeEmail(string to, string cc, string subject, string body, bool isHtml, string dialogTitle)
        {
            lock (ComposedEmails)
            {
                ComposedEmails.Add(new ComposedEmail
                {
                    To = to, Cc = cc, Subject = subject, Body = body, IsHtml = isHtml, DialogTitle = dialogTitle
                });
            }
        }
    }
}
