/*
 * Builds the service menu dialog entirely in code: the constructor fills the client ID and secret
 * from storage and shows the stored user and token expiry, Save writes the two boxes back to
 * storage, and Sign in awaits the authorization service and then re-reads the user line from
 * storage. ServiceMenuViewManager shows it modally on its own STA thread, and the Load handler
 * installs DialogSynchronizationContext there so the awaited sign-in resumes on that thread.
 * Failures from saving or signing in go to the status label and the logger and do not leave the
 * dialog.
 */
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using System;
using System.Threading;
using System.Windows.Forms;

namespace SOLRITRA.Integration.ServiceMenu
{
    /// <summary>
    /// The service menu dialog: the client ID and secret, the sign-in, and the current user with the
    /// token expiry.
    /// </summary>
    internal class ServiceMenuForm : Form
    {
        /// <summary>
        /// Injected services; storage is read already in the constructor, so it has to be usable
        /// before the form is shown.
        /// </summary>
        private readonly IDataStorageService _dataStorageService;
        private readonly IAuthorizationService _authorizationService;
        private readonly ISolritraLogger _logger;

        /// <summary>
        /// Field initializers run before the constructor body, so every control exists when the
        /// constructor lays them out and fills them.
        /// </summary>
        private readonly TextBox _clientId = new TextBox { Name = "clientId", Width = 280 };
        /// <summary>
        /// The password character hides the secret on screen only; Text still returns it as typed.
        /// </summary>
        private readonly TextBox _clientSecret = new TextBox { Name = "clientSecret", Width = 280, UseSystemPasswordChar = true };
        private readonly TextBox _username = new TextBox { Name = "username", Width = 280 };
        private readonly TextBox _password = new TextBox { Name = "password", Width = 280, UseSystemPasswordChar = true };
        /// <summary>
        /// AutoSize lets these labels grow to fit the user line and error messages, which vary in
        /// length.
        /// </summary>
        private readonly Label _currentUser = new Label { Name = "currentUser", AutoSize = true };
        private readonly Label _status = new Label { Name = "status", AutoSize = true };

        public ServiceMenuForm(IDataStorageService dataStorageService, IAuthorizationService authorizationService, ISolritraLogger logger)
        {
            _dataStorageService = dataStorageService;
            _authorizationService = authorizationService;
            _logger = logger;

            Name = "ServiceMenu";
            Text = "SOLRITRA: Service Menu";
            AutoSize = true;
            // With AutoSize and GrowAndShrink the form fits the layout panel; FixedDialog stops
            // the user resizing it.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Load fires after the window handle exists, which BeginInvoke in that context needs;
            // the context then becomes current on this thread for the click handlers' awaits.
            Load += (sender, e) => SynchronizationContext.SetSynchronizationContext(new DialogSynchronizationContext(this));

            var save = new Button { Name = "save", Text = "Save", AutoSize = true };
            save.Click += SaveSecret;
            var signIn = new Button { Name = "signIn", Text = "Sign in", AutoSize = true };
            signIn.Click += SignIn;
            // DialogResult Cancel ends ShowDialog without a handler, and CancelButton maps the
            // Escape key to the same button.
            var close = new Button { Name = "close", Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            CancelButton = close;

            // Two columns fill row by row in Add order, caption then control; blank labels pad the
            // first column before each button, so inserting one control shifts every later pair.
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
            layout.Controls.Add(new Label { Text = "Client ID", AutoSize = true });
            layout.Controls.Add(_clientId);
            layout.Controls.Add(new Label { Text = "Client Secret", AutoSize = true });
            layout.Controls.Add(_clientSecret);
            layout.Controls.Add(new Label());
            layout.Controls.Add(save);
            layout.Controls.Add(new Label { Text = "User name", AutoSize = true });
            layout.Controls.Add(_username);
            layout.Controls.Add(new Label { Text = "Password", AutoSize = true });
            layout.Controls.Add(_password);
            layout.Controls.Add(new Label());
            layout.Controls.Add(signIn);
            layout.Controls.Add(_currentUser);
            // Spanning both columns gives the user line and the status line a row each with no
            // partner control.
            layout.SetColumnSpan(_currentUser, 2);
            layout.Controls.Add(_status);
            layout.SetColumnSpan(_status, 2);
            layout.Controls.Add(new Label());
            layout.Controls.Add(close);
            Controls.Add(layout);

            // The returned secret is dereferenced at once, so storage must return a non-null one;
            // an exception here leaves the constructor and is rethrown to ShowServiceMenu's
            // caller.
            var secret = _dataStorageService.GetApplicationSecret();
            _clientId.Text = secret.ClientId;
            _clientSecret.Text = secret.ClientSecret;
            ShowCurrentUser();
            _logger.Info("Service menu opened");
        }

        private void ShowCurrentUser()
        {
            // Reads both values from storage on every call, so it shows what storage holds after
            // the last save or sign-in, not the value Authorize returned.
            _currentUser.Text = $"Current user: {_dataStorageService.GetCurrentUsername()}, token expires: {_dataStorageService.GetTokenDateExpire()}";
        }

        private void SaveSecret(object sender, EventArgs e)
        {
            try
            {
                // The boxes are saved as typed, empty strings included.
                _dataStorageService.SaveApplicationSecret(new AppSecret { ClientId = _clientId.Text, ClientSecret = _clientSecret.Text });
                _status.Text = "Client ID and client secret saved";
                _logger.Info("Service menu: client ID and client secret saved");
            }
            catch (Exception ex)
            {
                // The message is shown and logged, and the dialog stays open for another try.
                _status.Text = ex.Message;
                _logger.Error($"Service menu: client ID and client secret not saved: {ex.Message}");
            }
        }

        /// <summary>
        /// Authorize is awaited, so its continuations come back to this dialog's thread while the
        /// dialog keeps running.
        /// </summary>
        private async void SignIn(object sender, EventArgs e)
        {
            // Set before the await so the label changes while Authorize runs; the button stays
            // enabled, so a second click starts a second sign-in.
            _status.Text = "Signing in...";
            try
            {
                var expire = await _authorizationService.Authorize(_username.Text, _password.Text);
                _status.Text = $"Signed in, token expires: {expire}";
                _logger.Info($"Service menu: {_username.Text} signed in, token expires {expire}");
            }
            catch (Exception ex)
            {
                // An exception escaping an async void handler would be raised on the
                // synchronization context rather than to any caller, so every failure is caught
                // here.
                _status.Text = ex.Message;
                _logger.Error($"Service menu: sign-in failed: {ex.Message}");
            }

            // Runs after success and failure alike, so the user line matches storage after every
            // attempt.
            ShowCurrentUser();
        }
    }
}
