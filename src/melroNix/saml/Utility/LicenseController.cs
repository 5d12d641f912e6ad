namespace melroNix.saml.Utility
{
    public class LicenseController
    {
        /// <summary>
        /// True once a trial has been recorded in the settings, where TrialLicense keeps it.
        /// </summary>
        public static bool isTrialLicenseVerified()
        {
            return !string.IsNullOrEmpty(new Utils(null).getConfig("mo_saml_application_id"));
        }
    }
}
