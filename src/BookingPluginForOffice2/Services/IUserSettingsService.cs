/*
 * Declares access to user settings: reading the current settings, running configuration with
 * optional callbacks and an optional Outlook category list, and saving the enabled flag.
 */
using System;
using BookingPluginForOffice2.Enums;
using BookingPluginForOffice2.Models;
using Microsoft.Office.Interop.Outlook;

namespace BookingPluginForOffice2.Services
{
    public interface IUserSettingsService
    {
        PluginType PluginType { get; set; }

        UserSettings GetCurrentUserSettings();

        UserSettings ConfigureUserSettings(
            Action showDocumentsForm = null,
            Categories calendarCategories = null,
            Action afterSuccessfullySaveAction = null);

        void SaveIsAddInEnabled(bool value);
    }
}
