/*
 * Backs a page that collects a first name, last name and email for a mailing-list signup and
 * offers buttons that open social profile pages in the browser. The page binds to the public
 * properties and commands. Submitting validates the inputs, calls MailService to add the
 * subscriber, writes the outcome into message and raises change notifications so the view
 * refreshes. Every handler catches its own exceptions, so no failure escapes an async void method.
 */
using RentaVik.Logs;
using RentaVik.Services;
using MailChimp.Net.Core;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace RentaVik.ViewModels
{
    internal class ConnectViewModel : BaseViewModel
    {
        #region properities

        /// <summary>
        /// These are plain auto-properties that raise no change notification by themselves;
        /// UpdateFields announces the ones Submit_Click changes.
        /// </summary>
        public bool showSubmitBtn { set; get; }
        public bool showSuccessMessage { set; get; }
        public bool showErrorMessage { set; get; }
        public string? errMsg { set; get; }
        public string? fName { set; get; }
        public string? lName { set; get; }
        public string? email { set; get; }  
        public string? message { set; get; }

        public ICommand OpenWebCommand { get; }

        /// <summary>
        /// Each read of these properties builds a new Command around the matching handler.
        /// </summary>
        public ICommand instagramtapped => new Command(() => GoToInsta());

        public ICommand twittertapped => new Command(() => GoToTwit());

        public ICommand pinteresttapped => new Command(() => GoToPin());

        public ICommand tiktoktapped => new Command(() => GoToTik());

        public ICommand facebooktapped => new Command(() => GoToFace());

        public ICommand submit_Click => new Command(() => Submit_Click());

        #endregion properities

        #region constructor

        /// <summary>
        /// Sets ConnectColor to a fixed hex value, makes the brand and product colors transparent
        /// and leaves AboutColor empty; the form starts with the submit button shown and no
        /// message.
        /// </summary>
        public ConnectViewModel()
        {
            Title = "Connect";
            BrandColor = System.Drawing.Color.Transparent;
            ProductColor = System.Drawing.Color.Transparent;
            ConnectColor = "#ED1555";
            AboutColor = string.Empty;
            showSubmitBtn = true;
            showSuccessMessage = false;
            showErrorMessage = false;
            CheckNetworkConnnection();
        }

        #endregion constructor

        #region private functions
        
        /// <summary>
        /// Needed after Submit_Click because the bound properties do not notify on their own;
        /// without it the view keeps showing the old message and button state.
        /// </summary>
        private void UpdateFields()
        {
            OnPropertyChanged("showSuccessMessage");
            OnPropertyChanged("showSubmitBtn");
            OnPropertyChanged("message");
        }

        #endregion private functions

        #region events

        /// <summary>
        /// Validation runs in order: every field must have non-whitespace text, and only then is
        /// the email checked against the pattern, so a blank form reports the general message
        /// rather than the email one.
        /// </summary>
        async private void Submit_Click()
        {
            string errMsg = string.Empty;
            bool validFname = false;
            bool validLname = false;
            bool validEmail = false;

            try
            {
                // A value of only spaces, such as "   ", is non-empty but trims to empty and stays
                // invalid.
                if (!string.IsNullOrEmpty(fName))
                {
                    if (!string.IsNullOrEmpty(fName.Trim()))
                        validFname = true;
                }
                if (!string.IsNullOrEmpty(lName))
                {
                    if (!string.IsNullOrEmpty(lName.Trim()))
                        validLname = true;
                }
                if (!string.IsNullOrEmpty(email))
                {
                    if(!string.IsNullOrEmpty(email.Trim()))
                        validEmail = true;
                }

                if (!(validFname && validLname && validEmail))
                {
                    errMsg = "Please specify valid values in all fields.";
                }
                else if (!Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                {
                    errMsg = "Please enter valid email.";
                }
                if (string.IsNullOrEmpty(errMsg))
                {
                    // Resuming on the captured context keeps the following property updates on the
                    // thread that started the handler.
                    bool isSubscriber = await MailService.AddSubscriberToCampaignList(email, fName, lName).ConfigureAwait(true);
                    if (isSubscriber)
                    {
                        message = "Thank you for signing up!";
                        // Hiding the button after a successful signup stops a repeat submission;
                        // after a failure it stays visible so the user can retry.
                        showSubmitBtn = false;
                        showSuccessMessage = true;
                    }
                    else
                    {
                        message = "Sorry, there was a problem subscribing you. Please try again after some time.";
                        // showSuccessMessage controls whether any message is shown, so it is set
                        // for errors as well as for success.
                        showSuccessMessage = true;
                    }
                }
                else
                {
                    message = errMsg;
                    showSuccessMessage = true;
                }
            }
            catch (MailChimpException)
            {
                // Errors reported by the mail library get the same user message as other failures
                // but are not logged.
                message = "Sorry, there was a problem subscribing you. Please try again after some time.";
                showSuccessMessage = true;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "Submit_Click");
                message = "Sorry, there was a problem subscribing you. Please try again after some time.";
                showSuccessMessage = true;
            }

            // Runs after every branch, including both catch blocks, so the view always reflects
            // the outcome.
            UpdateFields();
        }

        /// <summary>
        /// Each social handler opens a fixed profile page in the platform's preferred browser mode;
        /// if opening fails, the error is only logged and the page stays as it is.
        /// </summary>
        async private void GoToInsta()
        {
            string webSite = string.Empty;

            try
            {
                webSite = "https://www.instagram.com/exampleorg/?hl=en";
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(webSite, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "GoToInsta");
            }
        }

        async private void GoToPin()
        {
            string webSite = string.Empty;

            try
            {
                webSite = "https://www.pinterest.com/exampleorg/";
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(webSite, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "GoToPin");
            }
        }

        async private void GoToFace()
        {
            string webSite = string.Empty;

            try
            {
                webSite = "https://www.facebook.com/exampleorg/";
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(webSite, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "GoToFace");
            }
        }

        async private void GoToTwit()
        {
            string webSite = string.Empty;

            try
            {
                webSite = "https://twitter.com/exampleorg";
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(webSite, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "GoToTwit");
            }
        }

        async private void GoToTik()
        {
            string webSite = string.Empty;

            try
            {
                webSite = "https://www.tiktok.com/@exampleorg";
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(webSite, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "ConnectViewModel", "GoToTik");
            }
        }

        #endregion
    }
}
