/*
 * Decides whether the installed license is usable. It reads a local license file and, when none
 * can be read, authenticates the key with the provider and installs the result. Authenticate
 * drives the flow: it resolves the file name, then reads or installs the license. On a weekly
 * cadence it revalidates the license with the server and deletes the file if the server rejects
 * it. Every call uses the one static provider and the fixed parameter block.
 */
using System;
using System.IO;
using Infralution.Licensing;

namespace UConnector.Server.Licensing {
	internal sealed class LicensingAuthenticationService {
		/// <summary>
		/// Parameter block handed to the provider both when reading a license file and when
		/// authenticating a key.
		/// </summary>
		private const string LICENSE_PARAMETERS = 
				@"<AuthenticatedLicenseParameters>
				  <EncryptedLicenseParameters>
						<ProductName>uConnector</ProductName>
						<RSAKeyValue>
							<Modulus>ls3iwmpzxQPJuO7umtZT4bvHEuaKSmQSAVm4g+xSxTcY/C93G4EFySCZYc6hRI8WGEz7xZcF9xfTm36EOqJHyXHj0Ywb52GuqmSkW9mTzt3Or5Yptird+fSJxA9dIlH8VFTQ1fW3uy5QqOp9f2RJTzKnYYhu5EJ3jXv02cU+p70=</Modulus>
							<Exponent>AQAB</Exponent>
						</RSAKeyValue>
						<DesignSignature>gorRQADCtr+/abd/WWkN1iD8CbtiAQaXj0d7PvvXZ1W+wzhp7oqDUbBJ/dXfXW+HovDvPP75gd0LD+FlD9LJS5sMzSO8DU57mZqHWYvQeyqlCiCK84FxkFfay+3ZWzM5+bN7o4NnfvwjkXIjzi4LmzXKaovb/LiYNJf7tMxuK08=</DesignSignature>
						<RuntimeSignature>IXcf2Xllop9mser6zd2AcC5VBfvGaj6hbRNSh/5YWLnEpRQvXa4hKpgfknhnyzFewgxRy3fTgL98ADtgRgZVZfi7vdVLVsUKrFyhVfDoXdzpJUG6nxS5E33DnYMiFyDgBhLD0ssF95wRz3hKbNF7Id5jIub0CQIE8UJnFzJPF+s=</RuntimeSignature>
						<KeyStrength>7</KeyStrength>
					</EncryptedLicenseParameters>
					<AuthenticationServerURL>http://licensing.example/AuthenticationService.asmx</AuthenticationServerURL>
						<ServerRSAKeyValue>
						<Modulus>4rzOiEezOm4ADgQQ6Lw9Umhr6hm/HlNFVdgd2z9yvc9jl5suKdeUm1/Uyxw/e2ZAbPl9xMMqFspiLMtXZ2lD+lriJTLykOh0uZ1WTVsUAocckJTdGbArj3il8kvV/r9ZOJMHKRUt6ubu/YUxhTbvoTQJ1hCX2CEFIm+nsK4dGxk=</Modulus>
						<Exponent>AQAB</Exponent>
					</ServerRSAKeyValue>
				</AuthenticatedLicenseParameters>";

		private static readonly AuthenticatedLicenseProvider Provider = new AuthenticatedLicenseProvider();

		internal LicenseStatus Authenticate(string licenseFileName, string key, out string productInfo) {
			productInfo = string.Empty;

			licenseFileName = GetLicenseFileName(licenseFileName);

			// A null result means no usable license file was read, so the key is authenticated and
			// installed instead.
			var license = Provider.GetLicense(LICENSE_PARAMETERS, licenseFileName, true);

			if (license == null) {
				try {
					license = InstallLicense(licenseFileName, key);
				}
				catch (AuthenticationsExceededException) {
					return LicenseStatus.AuthenticationsExceeded;
				}
			}

			// Reached with null when key authentication also returned no license.
			if (license == null)
				return LicenseStatus.InvalidKey;

			productInfo = license.ProductInfo;

			// Deleting the file on rejection means the next call reads nothing and
			// re-authenticates from the key.
			if (TimeToRecheckAuthenticationWithServer(licenseFileName)) {
				if(!Provider.IsAuthenticated(license)) {
					File.Delete(GetLicenseFileName(licenseFileName));
					return LicenseStatus.Invalid;
				}
			}

			return LicenseStatus.Valid;
		}

		/// <summary>
		/// True only when the file's creation weekday is today's weekday and its day of year is
		/// earlier. For example, a file created on a Monday, day 10, checked on Monday day 17 gives
		/// true. Checked on the creation day itself, it gives false.
		/// </summary>
		private bool TimeToRecheckAuthenticationWithServer(string licenseFileName) {
			var creationTime = File.GetCreationTime(GetLicenseFileName(licenseFileName));
			if(creationTime.DayOfWeek == DateTime.Now.DayOfWeek) {
				if (creationTime.DayOfYear < DateTime.Now.DayOfYear) {
					return creationTime.Year <= DateTime.Now.Year;
				}
				return false;
			}

			return false;
		}

		private string GetLicenseFileName(string licenseFileName) {
			return string.Format(licenseFileName, Provider.GetComputerID());
		}

		internal AuthenticatedLicense InstallLicense(string licenseFileName, string key) {
			var license = Provider.AuthenticateKey(LICENSE_PARAMETERS, key);

			if(license != null) {
				Provider.InstallLicense(licenseFileName, license);
			}

			return license;
		}
	}
}
