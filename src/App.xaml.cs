using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using metrOWE.Helpers;
using metrOWE.Phone;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using AppEvents;

namespace metrOWE
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
            // Must run after the frame is created, since ShowTip and AskToRate dispatch through
            // this helper.
            DispatcherHelper.Initialize();

            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Prepare local storage before anything that reads entries; this runs only on a fresh
            // launch, not on reactivation.
            PhoneState.Instance.createDbIfEmpty(0);

            InitializeEventClient();
         
            // Tilt is enabled on the root frame so it applies to pages hosted in it.
            TiltEffect.SetIsTiltEnabled(RootFrame, true);
            
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            InitializeEventClient();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {

        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
 
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Record the failure so it can be reported later; this runs whether or not a debugger
            // is attached.
            LittleWatson.ReportException(e.Exception, "RootFrame_NavigationFailed");
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Record the exception so it can be reported later; e.Handled is not set, so the app
            // still terminates.
            LittleWatson.ReportException(e.ExceptionObject, "UnHandled");
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guard so the frame and its handlers are created and attached only once.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // Rendering is deferred until the first navigation completes;
            // CompleteInitializePhoneApplication then sets RootVisual and removes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        /// <summary>
        /// Called on both launch and activation, so a fresh client and rule set is created each
        /// time the app comes to the foreground.
        /// </summary>
        private void InitializeEventClient()
        {
            // Create a new client first; the rules below are added to AppEventsClient.Current, so
            // they attach to this client.
            AppEventsClient.New();

            // Offer a rating only after at least two "entry-added" events and one "paid" event,
            // and never once "rated" has fired.
            AppEventsClient.Current.Add(Rule.When("rate-app", (el)=> {
                return el.Any((e) =>
                {
                    return e.Name == "entry-added" && e.Occurrrences.Count >= 2;
                }) && el.Any((e) =>
                {
                    return e.Name == "paid";
                }) && !el.Any((e) =>
                {
                    return e.Name == "rated";
                });
            })
            .Do((r)=> {
                App.AskToRate();
            }));

            // Show the tip only while "mainpage" has exactly one occurrence, i.e. the first visit,
            // and only if "tipped" has never fired.
            AppEventsClient.Current.Add(Rule.When("show-tip", (el)=> {
                return el.Any((e) =>
                {
                    return e.Name == "mainpage" && e.Occurrrences.Count == 1;
                }) && !el.Any((e) =>
                {
                    return e.Name == "tipped";
                });
            })
            .Do((r)=> {
                App.ShowTip();
            }));
        }

        public static void ShowTip()
        {
            // Fire "tipped" before showing the prompt so the rule stops matching and the tip is
            // not repeated.
            AppEventsClient.Current.Fire("tipped", false, true);

            MessagePrompt mp = new MessagePrompt()
            {
                Title = "Welcome to Metrowe",
                IsAppBarVisible = false,
                Message = "Metrowe helps you keep track of money you have borrowed or lent. \r\n\r\nAdd entries using the + button on the main page.\r\n\r\nTap and hold to pay off entires or tap the tick on the entry screen.\r\n\r\nThe top right of the screen shows your total balance.",
            };

            // Rule actions may run off the UI thread, so showing the prompt goes through the
            // dispatcher.
            DispatcherHelper.SafeDispatch(() =>
            {
                mp.Show();
            });
        }

        public static void AskToRate()
        {
            // Fire "rated" before the prompt is built or shown, so the rule is satisfied and the
            // prompt is not offered again even if the user dismisses it.
            AppEventsClient.Current.Fire("rated", false, true);

            MessagePrompt mp = new MessagePrompt()
            {
                Title = "Review Metrowe",
                IsAppBarVisible = false,
                Message = "If you have enjoyed playing Metrowe please rate it in the Marketplace. More ratings means more users and more users means more features!",
            };

            var rateButton = new System.Windows.Controls.Button()
            {
                Content = "Rate and Review"
            };

            rateButton.Click += (sender, e) =>
            {
                // The review task is started through the dispatcher so it runs on the UI thread.
                DispatcherHelper.SafeDispatch(() =>
                {
                    MarketplaceReviewTask mrt = new MarketplaceReviewTask();
                    mrt.Show();
                });
            };

            var dismissButton = new System.Windows.Controls.Button()
            {
                Content = "Dismiss"
            };

            dismissButton.Click += (sender, e) =>
                {
                    DispatcherHelper.SafeDispatch(() =>
                    {
                        mp.Hide();
                    });
                };

            // Remove the prompt's default buttons so only Rate and Dismiss are offered.
            mp.ActionPopUpButtons.Clear();
            mp.ActionPopUpButtons.Add(rateButton);
            mp.ActionPopUpButtons.Add(dismissButton);

            DispatcherHelper.SafeDispatch(() =>
            {
                mp.Show();
            });
        }
    }
}
