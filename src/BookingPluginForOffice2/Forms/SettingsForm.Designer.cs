namespace BookingPluginForOffice2.Forms
{
    partial class SettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.loginLabel = new System.Windows.Forms.Label();
            this.loginTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.apiUrlLabel = new System.Windows.Forms.Label();
            this.apiUrlTextBox = new System.Windows.Forms.TextBox();
            this.windowsUserLabel = new System.Windows.Forms.Label();
            this.sendWorkingTimeCheckBox = new System.Windows.Forms.CheckBox();
            this.sendAppointmentsCheckBox = new System.Windows.Forms.CheckBox();
            this.showSummaryCheckBox = new System.Windows.Forms.CheckBox();
            this.proxyNeededCheckBox = new System.Windows.Forms.CheckBox();
            this.timeoutEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.timeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.extendedLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.outlookGroupBox = new System.Windows.Forms.GroupBox();
            this.syncOnlySelectedCategoriesCheckBox = new System.Windows.Forms.CheckBox();
            this.calendarCategoriesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.syncPrivateAppointmentsCheckBox = new System.Windows.Forms.CheckBox();
            this.syncPrivateEmailsCheckBox = new System.Windows.Forms.CheckBox();
            this.sendEmailsCheckBox = new System.Windows.Forms.CheckBox();
            this.allSyncEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.allStartupSyncEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.errorLabel = new System.Windows.Forms.Label();
            this.documentsButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.outlookGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // loginLabel
            // 
            this.loginLabel.AutoSize = true;
            this.loginLabel.Location = new System.Drawing.Point(12, 15);
            this.loginLabel.Name = "loginLabel";
            this.loginLabel.TabIndex = 0;
            this.loginLabel.Text = "Login";
            // 
            // loginTextBox
            // 
            this.loginTextBox.Location = new System.Drawing.Point(130, 12);
            this.loginTextBox.Name = "loginTextBox";
            this.loginTextBox.Size = new System.Drawing.Size(278, 20);
            this.loginTextBox.TabIndex = 1;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(12, 43);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 2;
            this.passwordLabel.Text = "Password";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(130, 40);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(278, 20);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // apiUrlLabel
            // 
            this.apiUrlLabel.AutoSize = true;
            this.apiUrlLabel.Location = new System.Drawing.Point(12, 71);
            this.apiUrlLabel.Name = "apiUrlLabel";
            this.apiUrlLabel.TabIndex = 4;
            this.apiUrlLabel.Text = "Service URL";
            // 
            // apiUrlTextBox
            // 
            this.apiUrlTextBox.Location = new System.Drawing.Point(130, 68);
            this.apiUrlTextBox.Name = "apiUrlTextBox";
            this.apiUrlTextBox.Size = new System.Drawing.Size(278, 20);
            this.apiUrlTextBox.TabIndex = 5;
            // 
            // windowsUserLabel
            // 
            this.windowsUserLabel.AutoSize = true;
            this.windowsUserLabel.Location = new System.Drawing.Point(12, 96);
            this.windowsUserLabel.Name = "windowsUserLabel";
            this.windowsUserLabel.TabIndex = 6;
            this.windowsUserLabel.Visible = false;
            // 
            // sendWorkingTimeCheckBox
            // 
            this.sendWorkingTimeCheckBox.AutoSize = true;
            this.sendWorkingTimeCheckBox.Location = new System.Drawing.Point(12, 120);
            this.sendWorkingTimeCheckBox.Name = "sendWorkingTimeCheckBox";
            this.sendWorkingTimeCheckBox.TabIndex = 7;
            this.sendWorkingTimeCheckBox.Text = "Send working time";
            // 
            // sendAppointmentsCheckBox
            // 
            this.sendAppointmentsCheckBox.AutoSize = true;
            this.sendAppointmentsCheckBox.Location = new System.Drawing.Point(210, 120);
            this.sendAppointmentsCheckBox.Name = "sendAppointmentsCheckBox";
            this.sendAppointmentsCheckBox.TabIndex = 8;
            this.sendAppointmentsCheckBox.Text = "Send appointments";
            // 
            // showSummaryCheckBox
            // 
            this.showSummaryCheckBox.AutoSize = true;
            this.showSummaryCheckBox.Location = new System.Drawing.Point(12, 146);
            this.showSummaryCheckBox.Name = "showSummaryCheckBox";
            this.showSummaryCheckBox.TabIndex = 9;
            this.showSummaryCheckBox.Text = "Show summary";
            // 
            // proxyNeededCheckBox
            // 
            this.proxyNeededCheckBox.AutoSize = true;
            this.proxyNeededCheckBox.Location = new System.Drawing.Point(210, 146);
            this.proxyNeededCheckBox.Name = "proxyNeededCheckBox";
            this.proxyNeededCheckBox.TabIndex = 10;
            this.proxyNeededCheckBox.Text = "Use the system proxy";
            // 
            // timeoutEnabledCheckBox
            // 
            this.timeoutEnabledCheckBox.AutoSize = true;
            this.timeoutEnabledCheckBox.Location = new System.Drawing.Point(12, 172);
            this.timeoutEnabledCheckBox.Name = "timeoutEnabledCheckBox";
            this.timeoutEnabledCheckBox.TabIndex = 11;
            this.timeoutEnabledCheckBox.Text = "Timeout (seconds)";
            this.timeoutEnabledCheckBox.CheckedChanged += new System.EventHandler(this.TimeoutEnabledCheckBox_CheckedChanged);
            // 
            // timeoutNumericUpDown
            // 
            this.timeoutNumericUpDown.Location = new System.Drawing.Point(210, 171);
            this.timeoutNumericUpDown.Name = "timeoutNumericUpDown";
            this.timeoutNumericUpDown.Size = new System.Drawing.Size(80, 20);
            this.timeoutNumericUpDown.TabIndex = 12;
            this.timeoutNumericUpDown.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.timeoutNumericUpDown.Enabled = false;
            // 
            // extendedLoggingCheckBox
            // 
            this.extendedLoggingCheckBox.AutoSize = true;
            this.extendedLoggingCheckBox.Location = new System.Drawing.Point(12, 198);
            this.extendedLoggingCheckBox.Name = "extendedLoggingCheckBox";
            this.extendedLoggingCheckBox.TabIndex = 13;
            this.extendedLoggingCheckBox.Text = "Extended logging";
            // 
            // outlookGroupBox
            // 
            this.outlookGroupBox.Location = new System.Drawing.Point(12, 226);
            this.outlookGroupBox.Name = "outlookGroupBox";
            this.outlookGroupBox.Size = new System.Drawing.Size(396, 244);
            this.outlookGroupBox.TabIndex = 14;
            this.outlookGroupBox.Text = "Outlook";
            this.outlookGroupBox.Controls.Add(this.syncOnlySelectedCategoriesCheckBox);
            this.outlookGroupBox.Controls.Add(this.calendarCategoriesCheckedListBox);
            this.outlookGroupBox.Controls.Add(this.syncPrivateAppointmentsCheckBox);
            this.outlookGroupBox.Controls.Add(this.syncPrivateEmailsCheckBox);
            this.outlookGroupBox.Controls.Add(this.sendEmailsCheckBox);
            this.outlookGroupBox.Controls.Add(this.allSyncEnabledCheckBox);
            this.outlookGroupBox.Controls.Add(this.allStartupSyncEnabledCheckBox);
            // 
            // syncOnlySelectedCategoriesCheckBox
            // 
            this.syncOnlySelectedCategoriesCheckBox.AutoSize = true;
            this.syncOnlySelectedCategoriesCheckBox.Location = new System.Drawing.Point(10, 20);
            this.syncOnlySelectedCategoriesCheckBox.Name = "syncOnlySelectedCategoriesCheckBox";
            this.syncOnlySelectedCategoriesCheckBox.TabIndex = 15;
            this.syncOnlySelectedCategoriesCheckBox.Text = "Sync only the selected calendar categories";
            // 
            // calendarCategoriesCheckedListBox
            // 
            this.calendarCategoriesCheckedListBox.CheckOnClick = true;
            this.calendarCategoriesCheckedListBox.Location = new System.Drawing.Point(10, 46);
            this.calendarCategoriesCheckedListBox.Name = "calendarCategoriesCheckedListBox";
            this.calendarCategoriesCheckedListBox.Size = new System.Drawing.Size(376, 90);
            this.calendarCategoriesCheckedListBox.TabIndex = 16;
            // 
            // syncPrivateAppointmentsCheckBox
            // 
            this.syncPrivateAppointmentsCheckBox.AutoSize = true;
            this.syncPrivateAppointmentsCheckBox.Location = new System.Drawing.Point(10, 142);
            this.syncPrivateAppointmentsCheckBox.Name = "syncPrivateAppointmentsCheckBox";
            this.syncPrivateAppointmentsCheckBox.TabIndex = 17;
            this.syncPrivateAppointmentsCheckBox.Text = "Sync private appointments";
            // 
            // syncPrivateEmailsCheckBox
            // 
            this.syncPrivateEmailsCheckBox.AutoSize = true;
            this.syncPrivateEmailsCheckBox.Location = new System.Drawing.Point(10, 166);
            this.syncPrivateEmailsCheckBox.Name = "syncPrivateEmailsCheckBox";
            this.syncPrivateEmailsCheckBox.TabIndex = 18;
            this.syncPrivateEmailsCheckBox.Text = "Sync private e-mails";
            // 
            // sendEmailsCheckBox
            // 
            this.sendEmailsCheckBox.AutoSize = true;
            this.sendEmailsCheckBox.Location = new System.Drawing.Point(10, 190);
            this.sendEmailsCheckBox.Name = "sendEmailsCheckBox";
            this.sendEmailsCheckBox.TabIndex = 19;
            this.sendEmailsCheckBox.Text = "Send e-mails";
            // 
            // allSyncEnabledCheckBox
            // 
            this.allSyncEnabledCheckBox.AutoSize = true;
            this.allSyncEnabledCheckBox.Location = new System.Drawing.Point(10, 214);
            this.allSyncEnabledCheckBox.Name = "allSyncEnabledCheckBox";
            this.allSyncEnabledCheckBox.TabIndex = 20;
            this.allSyncEnabledCheckBox.Text = "Periodic sync";
            this.allSyncEnabledCheckBox.ThreeState = true;
            // 
            // allStartupSyncEnabledCheckBox
            // 
            this.allStartupSyncEnabledCheckBox.AutoSize = true;
            this.allStartupSyncEnabledCheckBox.Location = new System.Drawing.Point(200, 214);
            this.allStartupSyncEnabledCheckBox.Name = "allStartupSyncEnabledCheckBox";
            this.allStartupSyncEnabledCheckBox.TabIndex = 21;
            this.allStartupSyncEnabledCheckBox.Text = "Sync at start-up";
            this.allStartupSyncEnabledCheckBox.ThreeState = true;
            // 
            // errorLabel
            // 
            this.errorLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.errorLabel.ForeColor = System.Drawing.Color.Red;
            this.errorLabel.Location = new System.Drawing.Point(12, 476);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(396, 36);
            this.errorLabel.TabIndex = 22;
            // 
            // documentsButton
            // 
            this.documentsButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.documentsButton.Location = new System.Drawing.Point(12, 518);
            this.documentsButton.Name = "documentsButton";
            this.documentsButton.Size = new System.Drawing.Size(90, 26);
            this.documentsButton.TabIndex = 23;
            this.documentsButton.Text = "Documents...";
            this.documentsButton.UseVisualStyleBackColor = true;
            this.documentsButton.Click += new System.EventHandler(this.DocumentsButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.okButton.Location = new System.Drawing.Point(252, 518);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 26);
            this.okButton.TabIndex = 24;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(333, 518);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 26);
            this.cancelButton.TabIndex = 25;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(420, 556);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.documentsButton);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.outlookGroupBox);
            this.Controls.Add(this.extendedLoggingCheckBox);
            this.Controls.Add(this.timeoutNumericUpDown);
            this.Controls.Add(this.timeoutEnabledCheckBox);
            this.Controls.Add(this.proxyNeededCheckBox);
            this.Controls.Add(this.showSummaryCheckBox);
            this.Controls.Add(this.sendAppointmentsCheckBox);
            this.Controls.Add(this.sendWorkingTimeCheckBox);
            this.Controls.Add(this.windowsUserLabel);
            this.Controls.Add(this.apiUrlTextBox);
            this.Controls.Add(this.apiUrlLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.loginTextBox);
            this.Controls.Add(this.loginLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Booking settings";
            this.outlookGroupBox.ResumeLayout(false);
            this.outlookGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label loginLabel;
        private System.Windows.Forms.TextBox loginTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label apiUrlLabel;
        private System.Windows.Forms.TextBox apiUrlTextBox;
        private System.Windows.Forms.Label windowsUserLabel;
        private System.Windows.Forms.CheckBox sendWorkingTimeCheckBox;
        private System.Windows.Forms.CheckBox sendAppointmentsCheckBox;
        private System.Windows.Forms.CheckBox showSummaryCheckBox;
        private System.Windows.Forms.CheckBox proxyNeededCheckBox;
        private System.Windows.Forms.CheckBox timeoutEnabledCheckBox;
        private System.Windows.Forms.NumericUpDown timeoutNumericUpDown;
        private System.Windows.Forms.CheckBox extendedLoggingCheckBox;
        private System.Windows.Forms.GroupBox outlookGroupBox;
        private System.Windows.Forms.CheckBox syncOnlySelectedCategoriesCheckBox;
        private System.Windows.Forms.CheckedListBox calendarCategoriesCheckedListBox;
        private System.Windows.Forms.CheckBox syncPrivateAppointmentsCheckBox;
        private System.Windows.Forms.CheckBox syncPrivateEmailsCheckBox;
        private System.Windows.Forms.CheckBox sendEmailsCheckBox;
        private System.Windows.Forms.CheckBox allSyncEnabledCheckBox;
        private System.Windows.Forms.CheckBox allStartupSyncEnabledCheckBox;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.Button documentsButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
