/*
 * Reads the key file from the working directory and runs it through the authentication service. It
 * then turns the returned product info into a version and edition, using defaults when the info is
 * missing or malformed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UConnector.Server.Licensing {
	internal static class LicensingService {
		private static readonly string KEY_FILENAME = "uConnector.key";
		private static readonly string LICENSE_FILENAME = "uConnector.lic";

		
		public static AuthenticationResult AuthenticateLicense() {
			var result = LicenseStatus.KeyMissing;
			var productInfo = "";
			// Without a key file the status stays KeyMissing, and the empty product info yields
			// version 1.0 and edition Developer.
			if(File.Exists(KEY_FILENAME)) {
				var licenseKey = File.ReadAllText(KEY_FILENAME);
				var licensingAuthenticationService = new LicensingAuthenticationService();

				result = licensingAuthenticationService.Authenticate(LICENSE_FILENAME, licenseKey, out productInfo);
			}

			return new AuthenticationResult {
			                                	LicenseStatus = result,
			                                	Version = GetVersion(productInfo),
			                                	Edition = GetEdition(productInfo)
			                                };
		}

		/// <summary>
		/// Expects exactly "version,edition". For example, "2.5,Pro" gives 2.5, while "", a single
		/// part such as "2.5", or a non-numeric first part gives 1.0.
		/// </summary>
		private static decimal GetVersion(string productInfo) {
			if (productInfo == null)
				return 1.0M;

			var splitProductInfo = productInfo.Split(new[] { ',' });

			if (splitProductInfo.Count() != 2)
				return 1.0M;

			var version = 0.0M;
			var versionString = splitProductInfo[0].ToLower();

			if (Decimal.TryParse(versionString, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out version))
				return version;

			return 1.0M;
		}

		/// <summary>
		/// With "2.5,Pro" this returns "pro", lowercased; anything that does not split into two
		/// parts returns Developer.
		/// </summary>
		private static string GetEdition(string productInfo) {
			if (productInfo == null)
				return "Developer";

			var splitProductInfo = productInfo.Split(new[] { ',' });

			if (splitProductInfo.Count() != 2)
				return "Developer";

			return productInfo.Split(new[] {','})[1].ToLower();
		}
	}
}
