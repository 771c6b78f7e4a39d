/*
 * Runs notifier lookups one at a time on a single background worker and shows any returned web
 * address in a dialog. RunService starts the worker directly or, while it is busy, queues the
 * request type unless that type is already waiting. Each run builds a fresh RegSys from the day
 * limits stored by Init, so Init should come first. The completion handler shows the page and then
 * starts the next queued request.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Support = Ralbevel.Common;
using System.ComponentModel;
using System.Collections;

namespace Ralbevel.Common
{
    class ServiceManager
    {
        /// <summary>
        /// Holds the RegSys of the current run; it is disposed when that run ends.
        /// </summary>
        RegSys mainRegSys;

        int maxDemoDays;
        int maxTrialDays;

        BackgroundWorker requestBackgroundWorker = new BackgroundWorker();
        Queue requestQueue = new Queue();

        private ServiceManager()
        {
            requestBackgroundWorker.DoWork += new DoWorkEventHandler(requestBackgroundWorker_DoWork);
            requestBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(requestBackgroundWorker_RunWorkerCompleted);
        }

        public bool Init(int iMaxDemoDays, int iMaxTrialDays)
        {
            maxDemoDays = iMaxDemoDays;
            maxTrialDays = iMaxTrialDays;

            return true;
        }

        public void CheckForService()
        {
            RunService(RegSys.NotifierType.SERVICE);
        }

        public void CheckForUpgrade()
        {
            RunService(RegSys.NotifierType.UPGRADE);
        }
        public void CheckForPlugin()
        {
            RunService(RegSys.NotifierType.PLUGIN);
        }

        public void RunService(RegSys.NotifierType type)
        {
            if (requestBackgroundWorker.IsBusy)
            {
                // Queue.Contains compares boxed enum values by Equals, so a request for a type
                // that is already waiting is dropped.
                if (!requestQueue.Contains( type))
                    requestQueue.Enqueue(type);
            }
            else
            {
                requestBackgroundWorker.RunWorkerAsync(type);
            }
        }

        void requestBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            using (mainRegSys = new RegSys( maxDemoDays, maxTrialDays))
            {
                RegSys.NotifierType type = (RegSys.NotifierType)e.Argument;
                // A type with no case leaves e.Result null, and the completion handler then shows
                // nothing.
                switch (type)
                {
                    case RegSys.NotifierType.SERVICE:
                        e.Result = mainRegSys.ServiceNotifierUrl;
                        break;

                    case RegSys.NotifierType.UPGRADE:
                        e.Result = mainRegSys.UpgradeNotifierUrl;
                        break;

                    case RegSys.NotifierType.PLUGIN:
                        e.Result = mainRegSys.PluginNotifierUrl;
                        break;
                }
            }
        }

        void requestBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Trace.WriteLine(e.Error.Message);
            }
 
            // Reading e.Result after an error would rethrow that error, so the error case is
            // mapped to null first.
            string url = e.Error == null ? e.Result as string : null;
            if (!string.IsNullOrEmpty(url))
            {
                // A prefix check only: https and ftps also pass, while any other non-empty result
                // is just traced.
                if (url.StartsWith("http") || url.StartsWith("ftp"))
                {
                    WebWindow browser = new WebWindow();
                    browser.ShowDialog(url);
                }    
            
                else
                {
                    Trace.WriteLine(string.Format("no valid url found"), @"Ralbevel.Common.ServiceManager");
                }
            }   
            
            // ShowDialog blocks until the page window closes, so the next queued request starts
            // only afterwards.
            if (requestQueue.Count>0)
            {
                 requestBackgroundWorker.RunWorkerAsync((RegSys.NotifierType)requestQueue.Dequeue());
            }

      }


        public static readonly ServiceManager Instance = new ServiceManager();

    }
}
