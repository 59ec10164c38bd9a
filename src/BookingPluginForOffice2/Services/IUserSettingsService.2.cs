using System.Windows.Forms;

using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.Forms;

using Microsoft.Office.Interop.Outlook;

namespace BookingPluginForOffice2.Services
{
    /// <summary>
    /// Reads and updates the settings of the current user for the host given by PluginType.
    /// </summary>
    public interface IUserSettingsService
    {
        PluginType PluginType { get; set; }

        UserSettings GetCurrentUserSettings();

        /// <summary>
        /// This will redirect the user to specific pages so that
        /// he/she can fill in the missing information.
        /// </summary>
        UserSettings ConfigureUserSettings(System.Action showDocumentsForm = null, Categories calendarCategories = null, System.Action afterSuccessfullySaveAction = null);

        /// <summary>
        /// Persists only the add-in enabled flag, apart from the other settings.
        /// </summary>
        void SaveIsAddInEnabled(bool value);
    }
}
