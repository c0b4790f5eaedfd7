/*
 * Decides when to ask the user about updates, shows the question dialog, and queries the update
 * service for the latest version. A caller first runs isCheckUpdateExpired with the app name,
 * which also sets the per-user registry path. It then calls showAskCheckUpdateAlertWindow, whose
 * Yes and No handlers both write the current time to that path, so either answer suppresses the
 * question for 30 days. do_checkUpdateAPI sends an asynchronous GET and hands the reply body to
 * the stored callback, or an empty string on error. All state is static, so only one dialog and
 * one request are tracked at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using Microsoft.Win32;
using CheckUpdateAPI.Properties;

namespace com.dormetro.windows
{
    /// <summary>
    /// 用於工具性質的function集合
    /// </summary>
    public class CheckUpdateAPI
    {
        private const string prefix_regPos = @"SOFTWARE\DORMETRO\";
        public delegate void deleCheckApiResult(string apiResult);
        public delegate void deleYesAction();
        
        private static deleCheckApiResult m_resultCallBackTo=null;
        
        private static string m_machineUUID;
        private static string m_productID;
        private static string m_currVersion;
        private static string m_fileType;
        private static string m_osName;
        private static string m_osType;
        private static string m_lang;
        private static string m_osVersion;
        private static deleYesAction m_yesAction;
        /// <summary>
        /// Set by isCheckUpdateExpired and read by recordNowTime, so the expiry check must run
        /// before the dialog is answered for the time to land under this app's key.
        /// </summary>
        private static string regPos = "";

        /// <summary>
        /// Returns true when the stored time is more than 30 days old, or when the key or value is
        /// missing or cannot be parsed. Example: a check 31 days ago gives TotalDays 31 &gt; 30, so
        /// true; exactly 30 days gives false.
        /// </summary>
        public static bool isCheckUpdateExpired(string appName)
        {
            try
            {
                if (appName == "IW Driver")
                {
                    m_productID = "150";
                }
                else if (appName == "Annotator")
                {
                    m_productID = "137";
                }
                else if (appName == "Visualizer")
                {
                    m_productID = "157";
                }

                regPos = prefix_regPos + appName;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPos);
                if (rk != null)
                {
                    object timeStr = rk.GetValue("lastTimeCheckUpdate");
                    if (timeStr != null)
                    {
                        // The value holds DateTime.Ticks written as a string by recordNowTime, and
                        // both sides use local time.
                        DateTime lastTime = new DateTime(long.Parse(timeStr.ToString()));
                        TimeSpan ts = DateTime.Now.Subtract(lastTime);
                        if (ts.TotalDays> 30)
                        {
                           return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {

                        return true;
                    }
                }
            
            }
            catch(Exception e)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Reads a client id from the machine-wide key. When the key or value is absent or reading
        /// fails, it returns a new random GUID that is not stored, so each such call yields a
        /// different id.
        /// </summary>
        public static string getMachineUUID()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DORMETRO");
               
                if (rk != null)
                {
                    object uuid = rk.GetValue("updateUUID");
                    if (uuid == null)
                    {
                        return Guid.NewGuid().ToString();
                    }
                    return uuid.ToString();
                }

            }
            catch (Exception e)
            {

            }
            return Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Keeps yesAction in a static field, so a second call replaces the action of the first.
        /// The dialog merges the application resources so that app styles apply to it.
        /// </summary>
        public static void showAskCheckUpdateAlertWindow(Window parentWindow, deleYesAction yesAction)
        {
            m_yesAction = yesAction;
            AskCheckUpdateAlertWindow askUpdate = new AskCheckUpdateAlertWindow();
            askUpdate.Owner = parentWindow;
            askUpdate.yesClick = do_yesCheckUpdate;
            askUpdate.noClick = do_noCheckUpdate;
            askUpdate.Resources.MergedDictionaries.Add(Application.Current.Resources);

           
            // A parent that is not Visible gives no useful position to center on, so the dialog is
            // centered on the screen instead.
            if (parentWindow.Visibility!=Visibility.Visible)
            {
                askUpdate.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                askUpdate.Show();
            }
            else
            {
                askUpdate.Show();
                // Centers the dialog over the parent: parent Top 100, parent Height 600 and dialog
                // Height 180 give Top 100 + 300 - 90 = 310.
                askUpdate.Top = parentWindow.Top + parentWindow.Height / 2 - askUpdate.Height / 2;
                askUpdate.Left = parentWindow.Left + parentWindow.Width / 2 - askUpdate.Width / 2;
                askUpdate.Show();
            }

           
        }

        /// <summary>
        /// Stamps the time before running the action, so the 30-day wait restarts even if the
        /// action fails or throws.
        /// </summary>
        private static void do_yesCheckUpdate()
        {
            recordNowTime();
            if(m_yesAction!=null)
            {
                m_yesAction();
            }
        }
        private static void do_noCheckUpdate()
        {
            recordNowTime();
        }

        private static void recordNowTime()
        {
            try
            {
                // The key is opened writable but never created, so if it does not exist no time is
                // saved and the question is asked again next time.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regPos, true);
                if (rk != null)
                {
                    rk.SetValue("lastTimeCheckUpdate",DateTime.Now.Ticks.ToString());            
                }
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// 向官網check update 新版本
        /// </summary>
        /// <param name="resultCallBackTo">查詢成功後,呼叫的目標函式</param>
        public static void do_checkUpdateAPI(deleCheckApiResult resultCallBackTo, string machineUUID,string productID, string currVersion,string fileType,string osName, string osType, string lang,string osVersion)
        {
            // The callback is kept statically and read by apiCheckResponse, so a new call
            // redirects the result of a request still in flight.
            callBackCheckApiResult = resultCallBackTo;
        
            try
            {
                // Each argument fills its placeholder as given; client_id carries machineUUID.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(string.Format(Settings.Default.UpdateApiUrl + "?" +
                       "product_id={0}&version={1}&" +
                       "type={2}&platform={3}&" +
                       "arch={4}&client_id={5}&lang={6}&os_version={7}",
                       productID, currVersion, fileType, osName, osType, machineUUID, lang, osVersion)));
                request.Headers["DORMETRO-API-KEY"] = "YOUR_API_KEY";
                request.Timeout = 15000;
                // Returns at once, and apiCheckResponse runs later. Errors while building the
                // request are swallowed, and the callback is then never called.
                request.BeginGetResponse(new AsyncCallback(apiCheckResponse), request);

            }
            catch
            {
            };


        }
        
        private static deleCheckApiResult callBackCheckApiResult = null;


        /// <summary>
        /// 檢查更新的結果callback
        /// </summary>
        /// <param name="asynchronousResult"></param>
        private static void apiCheckResponse(IAsyncResult asynchronousResult)
        {
            // Runs on a thread-pool thread, so the callback must marshal to the UI thread before
            // it touches windows. A 200 reply with a non-empty body passes the body on. Any
            // exception, including the one EndGetResponse throws for error status codes, passes an
            // empty string, unless the callback itself already ran and threw. An empty body calls
            // nothing.
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
            HttpWebResponse response = null;
            bool answered = false;
            
            try
            {
                response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    
                    string responseBody = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (responseBody != "")
                    {
                        if (callBackCheckApiResult != null)
                        {
                            answered = true;
                            callBackCheckApiResult(responseBody);
                        }
                    }
                } 
                
                // Close the response stream
                if (response != null)
                {
                    response.Dispose();
                }
                response = null;
            }
            catch(Exception e)
            {
                if (response != null)
                {
                    response.Dispose();
                }
                if (callBackCheckApiResult != null && !answered)
                {
                    callBackCheckApiResult("");
                }
            }
            

            // Abort runs on every path and releases the connection after the callback has
            // returned.
            if (request != null)
            {
                request.Abort();
            }
            request = null;
        }


    }
    
}
