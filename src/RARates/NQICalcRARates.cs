/*
 * Runs the NQI module's three risk-adjusted indicators in a fixed order, with a "started"
 * notification before each and a final notification at the end.
 */
using System;

namespace RARates
{
  internal class NQICalcRARates
  {
    private NQIIndicatorRA RA;
    
    private string _moduleName = "NQI";

    public NQICalcRARates()
    {
    }

    // Notification event;
    public event QINotificationEventHandler QINotification;
    // Trigger the notification event;
    protected virtual void Notify(QINotificationEventArgs e)
    {
      // Notifications are raised only when at least one handler is attached.
      if (QINotification != null)
        QINotification(this, e);
    }


    public void CalculateRates()
    {
      // Records which indicator is running so the wrapped exception can name it; 0 means all three
      // finished.
      int stratNumber = -1;

      try
      {
        RA = new NQIIndicatorRA(_moduleName);

        stratNumber = 1;
        Notify(new QINotificationEventArgs(_moduleName, 1, "started"));
        // Arguments are the indicator number, the module, and the Z and X covariate counts.
        RA.NQISetModule(1, _moduleName, 2, 2);

        stratNumber = 2;
        Notify(new QINotificationEventArgs(_moduleName, 2, "started"));
        RA.NQISetModule(2, _moduleName, 30, 30);

        stratNumber = 3;
        Notify(new QINotificationEventArgs(_moduleName, 3, "started"));
        RA.NQISetModule(3, _moduleName, 10, 10);

        stratNumber = 0;
        Notify(new QINotificationEventArgs(_moduleName, 0, "Finishing NQI"));
      }
      catch (Exception ex)
      {
        throw new Exception("Application Exception in NQISetModule; " +
                            "NQI" + stratNumber.ToString(), ex);
      }
    }
  }
}
