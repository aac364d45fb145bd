/*
 * Carries a license check's status plus the version and edition parsed from its product info.
 */
namespace UConnector.Server.Licensing {
    internal class AuthenticationResult {
        #region Properties

        public decimal Version { get; set; }
        public string Edition { get; set; }
        public LicenseStatus LicenseStatus { get; set; }

        #endregion
    }
}
