namespace UConnector.Server.Licensing {
	internal enum LicenseStatus {
		/// <summary>
		/// License valid
		/// </summary>
		Valid = 0,
		/// <summary>
		/// Key could not be authenticated
		/// </summary>
		InvalidKey = 1,
		/// <summary>
		/// License was rejected by the authentication server
		/// </summary>
		Invalid = 2,
		/// <summary>
		/// Too many license authentications
		/// </summary>
		AuthenticationsExceeded = 3,
		/// <summary>
		/// Key file not found
		/// </summary>
		KeyMissing = 4
	}
}
