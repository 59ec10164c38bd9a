using BookingPluginForOffice2.Enums;

namespace BookingPluginForOffice2.Models {
    /// <summary>
    /// Microsoft Office Document.
    /// </summary>
    public class OfficeDocument {
        /// <summary>
        /// Document Name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Document Path.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Helper Type.
        /// </summary>
        public HelperType HelperType { get; set; }

        /// <summary>
        /// Document Reference.
        /// </summary>
        public object DocumentReference { get; set; }

        /// <summary>
        /// HelperInfo3 field
        /// </summary>
        public string CustomField { get; set; }
    }
}
