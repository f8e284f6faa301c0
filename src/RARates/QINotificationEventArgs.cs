using System;

namespace RARates
{
	public delegate void QINotificationEventHandler(object sender, QINotificationEventArgs e);

	public class QINotificationEventArgs : EventArgs
	{
	}
}
