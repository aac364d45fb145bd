/*
 * Stand-in for the Infralution.Licensing library and its licence server, which cannot be had here.
 * It always refuses: no licence is found, installed or authenticated, and no key is made.
 */
using System;

namespace Infralution.Licensing
{
    public class AuthenticatedLicense
    {
        public string ProductInfo { get; set; }
    }

    public class AuthenticationsExceededException : Exception
    {
    }

    public class AuthenticatedLicenseProvider
    {
        public AuthenticatedLicense GetLicense(string licenseParameters, string licenseFile, bool authenticate)
        {
            return null;
        }

        public AuthenticatedLicense AuthenticateKey(string licenseParameters, string key)
        {
            return null;
        }

        public void InstallLicense(string licenseFile, AuthenticatedLicense license)
        {
            throw new InvalidOperationException("No licence can be installed.");
        }

        public bool IsAuthenticated(AuthenticatedLicense license)
        {
            return false;
        }

        public string GetComputerID()
        {
            return Environment.MachineName;
        }
    }
}
