using System;

namespace RARates
{
    public delegate void QINotificationEventHandler(object sender, QINotificationEventArgs e);

    /// <summary>
    /// Progress notice of a risk adjustment step: the module, its step (the indicator number) and
    /// a message. The message is part of Status because a closing notice may reuse the number of
    /// the last step (PSI 15).
    /// </summary>
    public class QINotificationEventArgs : EventArgs
    {
        private string status;

        public QINotificationEventArgs(string module, int step, string message)
        {
            status = "Risk adjustment " + module + " " + step.ToString() + ": " + message;
        }

        /// <summary>
        /// Text for the progress display, e.g. "Risk adjustment PSI 9: started".
        /// </summary>
        public string Status
        {
            get { return status; }
        }
    }
}
