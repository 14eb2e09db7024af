/*
 * Keeps one crash report in the application's isolated storage so that it survives until the next
 * run. ReportException replaces any earlier report with the exception's message, type and stack
 * trace, plus the version, time, culture, OS, runtime, device and free-space details. When
 * CheckForPreviousException finds a report, it reads it, deletes it and shows a prompt offering to
 * email the text or cancel. Both methods swallow every exception, so neither can throw into code
 * that is already handling a failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Devices;
using System.Diagnostics;
namespace metrOWE.Helpers
{
    public class LittleWatson
    {
        public static void ReportException(Exception ex, string extra)
        {

            try
            {

                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Delete the previous error just in case it wasn't found on app startup.
                    SafeDeleteFile(store);

                    // Write the error now so that if the app is closed before the user is presented
                    // with an option to send, the error is written to the store.
                    using (TextWriter output = new StreamWriter(store.CreateFile(LittleWatson.filename)))
                    {
                        // An empty or null version string is logged as "Unknown version" rather
                        // than as a bare label.
                        string version = VersionHelper.GetVersion();

                        output.WriteLine("App Version: {0}", string.IsNullOrEmpty(version) ? "Unknown version" : version);
                        output.WriteLine(extra);
                        output.WriteLine(ex.Message);
                        output.WriteLine(ex.GetType().ToString());
                        output.WriteLine(ex.StackTrace);
                        output.WriteLine("-- Other details --");
                        // The "r" pattern writes RFC 1123 form, and after the UTC conversion the
                        // logged time does not depend on the device's time zone.
                        output.WriteLine("Time: {0}", DateTime.Now.ToUniversalTime().ToString("r"));
                        output.WriteLine("Culture: {0}", CultureInfo.CurrentCulture);
                        output.WriteLine("OS  Version: {0}", System.Environment.OSVersion);
                        output.WriteLine("CLR Version: {0}", System.Environment.Version);
                        output.WriteLine("Device Type: {0}", Microsoft.Devices.Environment.DeviceType);
                        try
                        {
                            using (var iss = IsolatedStorageFile.GetUserStoreForApplication())
                            {
                                // AvailableFreeSpace is in bytes, and two float divisions by 1024
                                // give megabytes with three decimals. For example, 5242880 bytes
                                // prints "FreeSpace: 5.000 MB".
                                output.WriteLine("FreeSpace: {0:f3} MB", iss.AvailableFreeSpace / 1024f / 1024f);
                            }
                        }
                        catch
                        {
                            // Querying the free space may fail on some devices; it is optional information.
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Error handling left blank deliberately.  We're already processing another exception
                // so there's no point trying to handle the new exception.
            }
        }

        private const string filename = "LittleWatson.txt";
        private const string neverFilename = "IgnoreLittleWatson.txt";


        /// <summary>
        /// Returns true once a saved report has been read, even if building or showing the prompt
        /// fails afterwards. Returns false when no report exists or when reading it fails.
        /// </summary>
        public static bool CheckForPreviousException()
        {
            bool isNewException = false;
            try
            {

                string contents = null;

                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(LittleWatson.filename))
                    {
                        // FileShare.None keeps other openers out while the whole report is read
                        // into contents.
                        using (TextReader input = new StreamReader(store.OpenFile(LittleWatson.filename, FileMode.Open, FileAccess.Read, FileShare.None)))
                        {
                            contents = input.ReadToEnd();
                        }
                        // Delete file now that we've read it
                        SafeDeleteFile(store);
                    }
                }

                // contents stays null when no file exists, so no prompt is built and the method
                // returns false.
                if (contents != null)
                {
                    isNewException = true;

                    var mp = new MessagePrompt();
                    mp.Title = "A crash happened previously";
                    mp.IsAppBarVisible = false;
                    mp.Body = new TextBlock(){Text="Will you help improve Metrowe by sending the error to the developer?",TextWrapping=TextWrapping.Wrap};
                    
                    
                    var cancelButton = new Button { Content = "Cancel" };
                        var sendButton = new Button { Content = "Send Error Details" };
                        // The handler captures contents, so the report text is still available for
                        // the email after the file has been deleted.
                        sendButton.Click += (s, a) => DispatcherHelper.SafeDispatch(()=>
                        {
                            var emailTask = new EmailComposeTask();
                            emailTask.To = "bugreports@metrowe-support.example";
                            emailTask.Subject = "Bug Report for Metrowe";
                            emailTask.Body = contents;
                            emailTask.Show();
                        });
                    cancelButton.Click += (s, a) => DispatcherHelper.SafeDispatch(()=>mp.Hide());
                    mp.ActionPopUpButtons.Clear();
                    mp.ActionPopUpButtons.Add(sendButton);
                    mp.ActionPopUpButtons.Add(cancelButton);
                    // Show runs inside the dispatched delegate, so failures there are covered by
                    // its own empty catch.
                    DispatcherHelper.SafeDispatch(()=>
                    {
                        try{mp.Show();}
                        catch{}
                    });

                }

            }
            catch (Exception)
            {
                // Error handling left blank deliberately.
            }
            finally
            {
                // The finally deletes the report again even when reading or building the prompt
                // threw, so one bad report cannot come back on every start.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    SafeDeleteFile(store);
            }

            return isNewException;

        }


        /// <summary>
        /// Ignores any error DeleteFile raises, so callers can call it whether or not the report
        /// file exists.
        /// </summary>
        private static void SafeDeleteFile(IsolatedStorageFile store)
        {
            try
            {
                store.DeleteFile(filename);
            }
            catch (Exception)
            {
                // Error handling left blank deliberately.
            }
        }
    }
}
