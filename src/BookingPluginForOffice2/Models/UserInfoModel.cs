namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// First and last name of the user.
    /// </summary>
    public class UserInfoModel {
        /// <summary>
        /// User first name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// User last name
        /// </summary>
        public string LastName { get; set; }
    }
}
