using System;
using System.Data.SqlClient;
using CPHRE.DataApplicationBlock;

namespace RARates
{
    /// <summary>
    /// Runs each measure in a fixed order and reports progress through QINotification.
    /// </summary>
    class PSICalcRARates
    {

        private PSIIndicatorRA RA = null;

        /***********************
        * All the modules are started here, one after another, in order
        ***********************/
        public void CalculateRates()
        {
            // This is the main function that calls the module by module calcs
            int stepNumber = -1;
            try
            {
                // A new PSIIndicatorRA is created on every call, so nothing carries over from an
                // earlier run.
                RA = new PSIIndicatorRA(_moduleName);

                // stepNumber is set before each Notify and PSISetModule pair, so the wrapped
                // exception names the step that was running; a throw from a notification handler
                // is reported against that same step.
                stepNumber = 2;
                Notify(new QINotificationEventArgs(_moduleName, 2, "started"));
                RA.PSISetModule(PSIIndicator.MHV, _moduleName, 23, 23);   //Rate ID = 23
                stepNumber = 3;
                Notify(new QINotificationEventArgs(_moduleName, 3, "started"));
                RA.PSISetModule(PSIIndicator.PTX, _moduleName, 125, 125);  //Rate ID = 125
                stepNumber = 4;
                Notify(new QINotificationEventArgs(_moduleName, 4, "started"));
                RA.PSISetModule(PSIIndicator.HIP, _moduleName, 87, 87);   //Rate ID = 87
                stepNumber = 6;
                Notify(new QINotificationEventArgs(_moduleName, 6, "started"));
                RA.PSISetModule(PSIIndicator.PDX, _moduleName, 24, 24);   //Rate ID = 24
                stepNumber = 7;
                Notify(new QINotificationEventArgs(_moduleName, 7, "started"));
                RA.PSISetModule(PSIIndicator.PSA, _moduleName, 92, 92);   //Rate ID = 92
                stepNumber = 8;
                Notify(new QINotificationEventArgs(_moduleName, 8, "started"));
                RA.PSISetModule(PSIIndicator.CND, _moduleName, 2, 2);    //Rate ID = 2
                stepNumber = 9;
                Notify(new QINotificationEventArgs(_moduleName, 9, "started"));
                RA.PSISetModule(PSIIndicator.CLC, _moduleName, 72, 72);   //Rate ID = 72
                stepNumber = 10;
                Notify(new QINotificationEventArgs(_moduleName, 10, "started"));
                RA.PSISetModule(PSIIndicator.DAC, _moduleName, 18, 18);   //Rate ID = 18
                stepNumber = 11;
                Notify(new QINotificationEventArgs(_moduleName, 11, "started"));
                RA.PSISetModule(PSIIndicator.HIA, _moduleName, 86, 86);   //Rate ID = 86
                stepNumber = 12;
                Notify(new QINotificationEventArgs(_moduleName, 12, "started"));
                RA.PSISetModule(PSIIndicator.LOW, _moduleName, 108, 108);  //Rate ID = 108
                stepNumber = 13;
                Notify(new QINotificationEventArgs(_moduleName, 13, "started"));
                RA.PSISetModule(PSIIndicator.NEO, _moduleName, 36, 36);   //Rate ID = 36
                stepNumber = 14;
                Notify(new QINotificationEventArgs(_moduleName, 14, "started"));
                RA.PSISetModule(PSIIndicator.GSU, _moduleName, 15, 15);   //Rate ID = 15
                stepNumber = 15;
                Notify(new QINotificationEventArgs(_moduleName, 15, "started"));
                RA.PSISetModule(PSIIndicator.EXH, _moduleName, 99, 99);   //Rate ID = 99

                /*******************
                * CASI indicators
                *******************/
                stepNumber = 42;
                Notify(new QINotificationEventArgs(_moduleName, 42, "started"));
                RA.PSISetModule(PSIIndicator.CHF, _moduleName, 87, 87);
                stepNumber = 43;
                Notify(new QINotificationEventArgs(_moduleName, 43, "started"));
                RA.PSISetModule(PSIIndicator.CDE, _moduleName, 87, 87);
                stepNumber = 44;
                Notify(new QINotificationEventArgs(_moduleName, 44, "started"));
                RA.PSISetModule(PSIIndicator.CNI, _moduleName, 87, 87);
                stepNumber = 45;
                Notify(new QINotificationEventArgs(_moduleName, 45, "started"));
                RA.PSISetModule(PSIIndicator.CPP, _moduleName, 87, 87);
                stepNumber = 46;
                Notify(new QINotificationEventArgs(_moduleName, 46, "started"));
                RA.PSISetModule(PSIIndicator.CRT, _moduleName, 87, 87);

                // stepNumber is reset to 0 here, so a failure raised by a handler of the closing
                // notification is reported as "PSI0" rather than against the last measure.
                stepNumber = 0;
                // The finishing notification reuses step number 15, the same number EXH was
                // announced with, so step number alone does not tell the closing message from the
                // EXH start; handlers must also check the message text.
                Notify(new QINotificationEventArgs(_moduleName, 15, "Finishing PSI"));
            }
            catch (Exception exc)
            {
                // The original exception is kept as InnerException; the message only adds "PSI"
                // followed by the step number, e.g. "PSI42" for CHF.
                throw new Exception("Application Exception in PSISetModule; PSI" + stepNumber.ToString(), exc);
            }

        }

        private QINotificationEventHandler QINotificationEvent;
        public event QINotificationEventHandler QINotification
        {
            add { QINotificationEvent += value; }
            remove { QINotificationEvent -= value; }
        }

        protected virtual void Notify(QINotificationEventArgs e)
        {
            // With no subscribers, notifications are silently dropped and the calculations still
            // run.
            if (QINotificationEvent != null)
            {
                QINotificationEvent(this, e);
            }
        }

        private string _moduleName = "PSI";

       
    }
}
