using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Services;

namespace BookingPluginForOffice2.Forms
{
    /// <summary>
    /// The settings dialog. OK closes it only after the credentials validator accepts the entered
    /// credentials; otherwise the reason stays shown on the form.
    /// </summary>
    public partial class SettingsForm : Form
    {
        private readonly Action _showDocumentsForm;
        private readonly Action<string> _logMessage;
        private readonly ICredentialsValidator _credentialsValidator;
        private List<CalendarCategory> _calendarCategories = new List<CalendarCategory>();
        private string _windowsUserName;

        public SettingsForm(bool isOutlook, Action showDocumentsForm, Action<string> logMessage,
            ICredentialsValidator credentialsValidator)
        {
            InitializeComponent();

            _showDocumentsForm = showDocumentsForm;
            _logMessage = logMessage;
            _credentialsValidator = credentialsValidator;

            documentsButton.Visible = showDocumentsForm != null;

            // Only Outlook has categories and sync options; the other hosts get the shorter form.
            if (!isOutlook)
            {
                outlookGroupBox.Visible = false;
                ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - outlookGroupBox.Height - 6);
            }
        }

        public SettingsForm(Action showDocumentsForm, Action<string> logMessage,
            ICredentialsValidator credentialsValidator)
            : this(false, showDocumentsForm, logMessage, credentialsValidator)
        {
        }

        public string UserLogin
        {
            get => loginTextBox.Text;
            set => loginTextBox.Text = value ?? "";
        }

        public string UserPassword
        {
            get => passwordTextBox.Text;
            set => passwordTextBox.Text = value ?? "";
        }

        public string ApiUrl
        {
            get => apiUrlTextBox.Text;
            set => apiUrlTextBox.Text = value ?? "";
        }

        public bool IsSendWorkingTime
        {
            get => sendWorkingTimeCheckBox.Checked;
            set => sendWorkingTimeCheckBox.Checked = value;
        }

        public bool IsSendAppointments
        {
            get => sendAppointmentsCheckBox.Checked;
            set => sendAppointmentsCheckBox.Checked = value;
        }

        public bool IsShowSummary
        {
            get => showSummaryCheckBox.Checked;
            set => showSummaryCheckBox.Checked = value;
        }

        public bool IsProxyNeeded
        {
            get => proxyNeededCheckBox.Checked;
            set => proxyNeededCheckBox.Checked = value;
        }

        public bool IsTimeoutEnabled
        {
            get => timeoutEnabledCheckBox.Checked;
            set => timeoutEnabledCheckBox.Checked = value;
        }

        public int TimeoutValue
        {
            get => (int)timeoutNumericUpDown.Value;
            set => timeoutNumericUpDown.Value = Math.Max(value, (int)timeoutNumericUpDown.Minimum);
        }

        public bool IsSendHourExtendedLoggingEnabled
        {
            get => extendedLoggingCheckBox.Checked;
            set => extendedLoggingCheckBox.Checked = value;
        }

        /// <summary>
        /// The Windows-user hash; when set, OK checks it instead of the login and password.
        /// </summary>
        public string WindowsUser { get; set; }

        /// <summary>
        /// Shown on the form when set.
        /// </summary>
        public string WindowsUserName
        {
            get => _windowsUserName;
            set
            {
                _windowsUserName = value;
                windowsUserLabel.Text = "Windows user: " + value;
                windowsUserLabel.Visible = !string.IsNullOrWhiteSpace(value);
            }
        }

        public List<CalendarCategory> CalendarCategories
        {
            get => _calendarCategories;
            set
            {
                _calendarCategories = value ?? new List<CalendarCategory>();
                calendarCategoriesCheckedListBox.Items.Clear();
                foreach (var category in _calendarCategories)
                    calendarCategoriesCheckedListBox.Items.Add(category.Name);
            }
        }

        /// <summary>
        /// The names of the checked categories; never null.
        /// </summary>
        public List<string> SelectedCalendarCategories
        {
            get => calendarCategoriesCheckedListBox.CheckedItems.Cast<string>().ToList();
            set
            {
                for (int i = 0; i < calendarCategoriesCheckedListBox.Items.Count; i++)
                {
                    bool isSelected = value != null && value.Contains((string)calendarCategoriesCheckedListBox.Items[i]);
                    calendarCategoriesCheckedListBox.SetItemChecked(i, isSelected);
                }
            }
        }

        public bool IsSyncOnlySelectedCategories
        {
            get => syncOnlySelectedCategoriesCheckBox.Checked;
            set => syncOnlySelectedCategoriesCheckBox.Checked = value;
        }

        public bool IsSyncPrivateAppointments
        {
            get => syncPrivateAppointmentsCheckBox.Checked;
            set => syncPrivateAppointmentsCheckBox.Checked = value;
        }

        public bool IsSyncPrivateEmails
        {
            get => syncPrivateEmailsCheckBox.Checked;
            set => syncPrivateEmailsCheckBox.Checked = value;
        }

        public bool IsSendEmails
        {
            get => sendEmailsCheckBox.Checked;
            set => sendEmailsCheckBox.Checked = value;
        }

        /// <summary>
        /// Null is the indeterminate state: the periodic syncs are partly on.
        /// </summary>
        public bool? IsAllSyncEnabledCheckBox
        {
            get => FromCheckState(allSyncEnabledCheckBox.CheckState);
            set => allSyncEnabledCheckBox.CheckState = ToCheckState(value);
        }

        /// <summary>
        /// Null is the indeterminate state: the start-up syncs are partly on.
        /// </summary>
        public bool? IsAllStartupSyncEnabledCheckBox
        {
            get => FromCheckState(allStartupSyncEnabledCheckBox.CheckState);
            set => allStartupSyncEnabledCheckBox.CheckState = ToCheckState(value);
        }

        private static bool? FromCheckState(CheckState state)
            => state == CheckState.Indeterminate ? null : state == CheckState.Checked;

        private static CheckState ToCheckState(bool? value)
            => value == null ? CheckState.Indeterminate : value.Value ? CheckState.Checked : CheckState.Unchecked;

        private void TimeoutEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            timeoutNumericUpDown.Enabled = timeoutEnabledCheckBox.Checked;
        }

        private void DocumentsButton_Click(object sender, EventArgs e)
        {
            _showDocumentsForm?.Invoke();
        }

        private async void OkButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            errorLabel.Text = "Checking the credentials...";
            string reason;
            try
            {
                bool isValid = !string.IsNullOrWhiteSpace(WindowsUser)
                    ? await _credentialsValidator.IsUserHashValidAsync(ApiUrl, WindowsUser, IsProxyNeeded,
                        IsTimeoutEnabled, TimeoutValue, CancellationToken.None)
                    : await _credentialsValidator.AreCredentialsValidAsync(ApiUrl, UserLogin, UserPassword,
                        IsProxyNeeded, IsTimeoutEnabled, TimeoutValue, CancellationToken.None);

                if (isValid)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                reason = string.IsNullOrWhiteSpace(ApiUrl) ||
                         (string.IsNullOrWhiteSpace(WindowsUser) &&
                          (string.IsNullOrWhiteSpace(UserLogin) || string.IsNullOrWhiteSpace(UserPassword)))
                    ? "Enter the service URL, login and password."
                    : "The service did not accept the credentials.";
            }
            catch (Exception ex)
            {
                reason = "The credentials could not be checked: " + ex.Message;
            }

            // The dialog may have been cancelled while the check ran.
            if (IsDisposed)
                return;

            errorLabel.Text = reason;
            okButton.Enabled = true;
            _logMessage?.Invoke("Settings not saved: " + reason);
        }
    }
}
