namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Calendar category.
    /// </summary>
    public class CalendarCategory {
        /// <summary>
        /// Category name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Category Id - <see cref="Outlook.Categories.GUID"/>
        /// </summary>
        public string Id { get; set; }
    }
}
