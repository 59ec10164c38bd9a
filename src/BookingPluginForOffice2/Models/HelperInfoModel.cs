/*
 * Pairs an information type with its text value; holds no logic.
 */
namespace BookingPluginForOffice2.Models {
    public class HelperInfoModel {
        /// <summary>
        /// Information type
        /// </summary>
        public EnumHelperInfoType InfoType { get; set; }

        public string Info { get; set; }
    }
}
