/*
 * Builds the models and view-data dictionaries that the SAML admin pages are rendered with. It
 * fills them from configuration values read through Utils, from the current request and from
 * trial-license state. All members are static. GetAppListDataDictionary and getViewDatafromModel
 * return a ViewDataDictionary of the kind ViewMethods.RenderViewAsync takes. getAdminLoginModel
 * returns a bare AdminLoginModel that a caller can wrap with getViewDatafromModel.
 */
using melroNix.saml.CustomerDetails;
using melroNix.saml.LoadViews;
using melroNix.saml.Model;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;

namespace melroNix.saml.LoadViews
{
    public class ViewDataModels
    {
        /// <summary>
        /// The private constructor stops the class from being instantiated, so it is used only
        /// through its static methods.
        /// </summary>
        private ViewDataModels()
        {
        }

        private static readonly Object _lock = new Object();

        
        /// <summary>
        /// A new Utils is built from the configuration on each call. Pageurl is the full display
        /// URL of the current request, including scheme, host, path and query.
        /// </summary>
        public static AdminLoginModel getAdminLoginModel(HttpContext httpContext, IConfiguration configuration)
        {
            Utils utils = new Utils(configuration);
            AdminLoginModel adminLoginModel = new AdminLoginModel();
            adminLoginModel.Admin_CustomerKey = utils.getConfig("admin_customer_key");
            adminLoginModel.Email = utils.getConfig("userid");
            adminLoginModel.Password = utils.getConfig("password");
            adminLoginModel.Baseurl = utils.getConfig("base_url");
            adminLoginModel.Pageurl = UriHelper.GetDisplayUrl(httpContext.Request);
            adminLoginModel.isTrialLicenseVerified = LicenseController.isTrialLicenseVerified();
            return adminLoginModel;
        }
        

        public static ViewDataDictionary GetAppListDataDictionary(string baseurl, string pageurl, string firstinstall, HttpContext httpContext, TrialLicense trialLicense, IConfiguration configuration)
        {
            
            Utils utils = new Utils(configuration);
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // The "appslist" setting is parsed as a flat JSON object of string keys to string
            // values, so {"a":"b"} gives one entry. When the setting is missing or empty, dict
            // stays an empty dictionary rather than null.
            if (!string.IsNullOrEmpty(utils.getConfig("appslist")))
            {
                dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(utils.getConfig("appslist"));
            }

            // A null or empty firstinstall becomes "false", so the view always receives text.
            if (string.IsNullOrEmpty(firstinstall))
            {
                firstinstall = "false";
            }

            // IsCustomerRegistered holds the bool result of is_customer_registered as text ("True"
            // or "False"), so views must compare strings.
            AppListModel appListModel = new AppListModel
            {
                Baseurl = baseurl,
                Pageurl = pageurl,
                SPEntityID = utils.getConfig("spissuer"),
                ACSURL = utils.getConfig("acsurl"),
                SPLogoutURL = utils.getConfig("spslourl"),
                FirstInstall = firstinstall,
                AdminEmail = utils.getConfig("userid"),
                IsTrialLicenseExpired = trialLicense.isTrialLicenseExpired(),
                Apps_Dict = dict,
                MO_SAML_HOSTNAME = utils.getConfig("mo_saml_host_name"),
                IsCustomerRegistered = utils.is_customer_registered().ToString(),
                Expiry_Date = trialLicense.getExpirydate(),
            };

            // EmptyModelMetadataProvider and a fresh ModelStateDictionary let a ViewDataDictionary
            // be built outside a controller action, with no model metadata and no validation
            // state.
            ViewDataDictionary viewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary())
            {
                Model = appListModel
            };
            return viewData;
        }

        

        /// <summary>
        /// Any object is accepted as the model with no type check, so a mismatch with the view's
        /// declared model type only shows at render time.
        /// </summary>
        public static ViewDataDictionary getViewDatafromModel(object model)
        {
            ViewDataDictionary viewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()); 
            viewData.Model = model;
            return viewData;
        }
    }
}
