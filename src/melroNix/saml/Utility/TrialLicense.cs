/*
 * Keeps a trial end time, encrypted with Utils, under the config key "mo_saml_application_id".
 * setExpiryDate stores fourteen days from now, capped at the static expirydate. getExpirydate
 * decrypts that value, or returns "" when it is unset. isTrialLicenseExpired parses it and reports
 * not expired only while the current time is within both limits.
 */
using melroNix.saml.Utility;
using Newtonsoft.Json;
using System;
using Microsoft.Extensions.Configuration;

namespace melroNix.saml.Utility
{
    public class TrialLicense
    {
        public static DateTime expirydate = new DateTime(2024, 12, 31, 23, 59, 59);
        private IConfiguration configuration;
        public TrialLicense(IConfiguration configuration)
        {
            this.configuration = configuration;
        }
        public string getExpirydate()
        {
            Utils utils = new Utils(configuration);
            string checkTime = utils.getConfig("mo_saml_application_id");
            if (!string.IsNullOrEmpty(checkTime))
            { 
                checkTime = Utils.decrypt(checkTime);
                return checkTime;
            }
            return "";
        }

        public void setExpiryDate()
        {
            Utils utils = new Utils(configuration);
            // Example: an install made near the cap stores the cap itself, not fourteen days
            // ahead.
            DateTime customExpiryDate = DateTime.UtcNow.AddDays(14);
            if(customExpiryDate>expirydate)
            {
                customExpiryDate = expirydate;
            }
            string Trialexpire = Utils.encrypt(customExpiryDate.ToString());
            utils.updateConfig("mo_saml_application_id", Trialexpire);
        }
        public bool isTrialLicenseExpired()
        {
            string checkExpiry = getExpirydate();
            if (!string.IsNullOrEmpty(checkExpiry))
            {
                DateTime expiryDate = DateTime.Parse(checkExpiry);
                // Both limits must hold, so a stored end still ahead cannot outlast the static
                // cap. An unset value skips this block and counts as expired.
                if (DateTime.UtcNow <= expiryDate && DateTime.UtcNow < expirydate)
                {
                    return false;
                }

            }
            return true;
        }
    }
}
