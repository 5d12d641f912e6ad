using System.Collections.Generic;

namespace melroNix.saml.Model
{
    /// <summary>
    /// The dashboard's model: the admin, the trial, the SP endpoints and the configured apps.
    /// </summary>
    public class AppListModel
    {
        public string Baseurl { get; set; }
        public string Pageurl { get; set; }
        public string SPEntityID { get; set; }
        public string ACSURL { get; set; }
        public string SPLogoutURL { get; set; }
        public string FirstInstall { get; set; }
        public string AdminEmail { get; set; }
        public bool IsTrialLicenseExpired { get; set; }
        public Dictionary<string, string> Apps_Dict { get; set; }
        public string MO_SAML_HOSTNAME { get; set; }
        public string IsCustomerRegistered { get; set; }
        public string Expiry_Date { get; set; }
    }
}
