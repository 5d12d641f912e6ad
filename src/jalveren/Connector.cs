/*
 * Renders three admin screens as complete HTML pages built in strings and written straight into
 * the current HTTP response: an account page where a trial license key is typed in, a variant
 * where the license is downloaded and then uploaded as a file, and an admin login form. Each
 * method works out a base URL the same way: the configured value, or else the request's scheme,
 * host and application path, with a trailing slash added unless forms authentication is reported
 * as on. The URL is then HTML-encoded and used in every link, form action and script call, with
 * ssoaction=config plus an option or tab parameter. In the two license pages,
 * LicenseController.isTrialLicenseVerified() picks between an account summary and the activation
 * form. Every method ends the response after writing, so it must be the last thing that produces
 * output for the request.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Web;
using  jalveren;

namespace jalveren
{
    public partial class Connector
    {
        /// <summary>
        /// Builds the account setup page in one string and ends the response. The optional error
        /// text appears only in the unverified branch, under the license key field, so a caller can
        /// re-render the page after a rejected key; an empty or null value shows no error box.
        /// </summary>
        public static void loadaccountsetup(String error="")
        {
            // The configured base URL wins. It is derived from the request only when the setting
            // is null or empty.
            String baseurl = Utils.getConfig("base_url");
            if (string.IsNullOrEmpty(baseurl)) baseurl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + HttpContext.Current.Request.ApplicationPath;
            if (!Utils.check_forms_authentication() && !baseurl.EndsWith("/")) {
                baseurl += "/";
            }
            // Encoding turns characters such as quotes and ampersands into entities, so the value
            // cannot close the single-quoted attributes it is placed in. Every later use of
            // baseurl is this encoded form.
            baseurl = HttpUtility.HtmlEncode(baseurl);
            // The head inlines the stylesheet text from maincss.loadcss() and loads icon fonts and
            // jQuery. jQuery is needed because changeAccountHandler reads the hidden appbaseurl
            // field with $(). The header shows the configured userid, HTML-encoded, as the label
            // of the user dropdown.
            String str = "<html>\r\n<head>\r\n    <title></title>\r\n<style>\r\n    "
                + "<meta name='viewport' content='width=device-width, initial-scale=1' />" + maincss.loadcss() + "\r\n</style>\r\n" +
                "\r\n    <link rel='stylesheet' type='text/css' href='https://maxcdn.bootstrapcdn.com/font-awesome/4.7.0/css/font-awesome.min.css' />\r\n" +
                "    <link href='https://unpkg.com/boxicons@2.1.1/css/boxicons.min.css' rel='stylesheet'>    \r\n" +
                @"<link rel='Stylesheet' href='include/css/main.css' />" +
                "\r\n    " +
                @"<script src='https://ajax.googleapis.com/ajax/libs/jquery/1.7.1/jquery.min.js' type='text/javascript'></script>" +
                "\r\n</head>\r\n<body>\r\n\r\n         <header class='app-header' style='padding-top:1em; width:102%;'>\r\n" +
                "           <div style='margin-left: 1em;'>\r\n" +
                "                    <h3 style='font-weight:normal;'><img src='https://plugins.example/wp-content/uploads/2022/05/dnn-guide-logo.webp' " +
                "style='width:6%; margin-right: 0.375em;'></img>melroNix SAML SSO Module v7.0.2</h3>\r\n                \r\n" +
                "                </div>\r\n" +
                "                <div class='drpdwn' style='margin-left: 46%; margin-top: -1em; padding-top: 5px;'>\r\n" +
                "                        <button class='dropbtn'><i class='fa fa-user fa-lg'></i><span style='margin-left: 10px; font-size: 1.215em;'>" + HttpUtility.HtmlEncode(Utils.getConfig("userid")) + "</span></button>";

            // The dropdown entries are plain GET links. The server tells them apart by the
            // option=logout or tab=account query parameter.
            str +=
                "<div class='drpdwn-content'>\r\n" +
                "                    <a href='"+ baseurl + "?ssoaction=config&option=logout'>Logout</a>";

            str +=
                "<a href='" + baseurl + "?ssoaction=config&tab=account'>Account Setup</a>";

            // The sidebar block is static apart from the menu items that follow.
            str +=
                "</div>\r\n                 </div>\r\n            </div>\r\n        </header>\r\n    <div class='app-sidebar__overlay' data-toggle='sidebar'></div>\r\n" +
                "        <aside class='app-sidebar'>\r\n" +
                "            <div class='app-sidebar__user' style='padding-left: 40px'>\r\n                <div style='margin-left: 15px;'>\r\n" +
                "                    <p class='app-sidebar__user-name'>ASP.NET SAML</p>\r\n                    <p class='app-sidebar__user-designation'>" +
                "Module v7.0.2</p>\r\n                </div>\r\n            </div>\r\n<ul class='app-menu'>";

            // The only menu item is marked active. Its empty href reloads the current URL.
            str +=
                "<li><a class='app-menu__item active' href=''><i class='app-menu__icon fa fa-user-circle'></i>" +
                "<span class='app-menu__label'>Account Setup</span></a></li>";

            // The back arrow in the page title links to the applicationlist tab.
            str +=
                "</ul>\r\n        </aside>\r\n    \r\n    <main class='app-content'>\r\n    <div class='app-title'>\r\n                <div>\r\n" +
                "                    <h1><a href='" + baseurl + "?ssoaction=config&tab=applicationlist'>";

            str +=
                "<i class='bx bx-left-arrow-circle' " +
                "style='margin-right: 15px; font-weight: bolder; color: #0085ba;'></i></a></i>Account Setup</h1>\r\n                </div>\r\n" +
                "                <ul class='app-breadcrumb breadcrumb'>\r\n                    <li class='breadcrumb-item'><i class='fa fa-home fa-lg'></i></li>\r\n" +
                "                    <li class='breadcrumb-item'><a href='#'>Account Setup</a></li>\r\n                </ul>\r\n            </div>\r\n" +
                "    <div class='row'>\r\n                <div class='col-md-12'>";

            // The info banner with the resend link appears only before a trial license is
            // verified. It repeats the userid so the admin knows which mailbox the key was sent
            // to.
            if (!LicenseController.isTrialLicenseVerified())
            {
                // The resend link is a GET to option=resendLink. Nothing from the form is sent
                // with it.
                str +=
                "\r\n                    <div class='tile' style='margin-bottom: 25px !important; margin-top: -5px;'>\r\n" +
                "                        <div class='info_tour' role='alert' style='margin-bottom: 0em;" +
                "border-color: #3a9aa2cc; padding-block: 1em; padding-left: 0; margin-left: 0; background:#e3f4fc;'>  \r\n" +
                "                            <p style='margin: 0;padding: 0;margin-left: 1em;'><b>You must have received the trial License Key on your registered Email (" + HttpUtility.HtmlEncode(Utils.getConfig("userid")) + "), please enter it below to activate the plugin.</b></p> " +
                "<p style='margin: 0;padding: 0;margin-left: 1em; color:red; ' >Not received the license key? <a href='" + baseurl + "?ssoaction=config&option=resendLink'>Click here</a> </p>" +
                "</div>" +
                    "\r\n                    </div>";
            }

            // This opens the tile, row and column that both branches below fill. The closing tags
            // come in the final block.
            str +=
                "<div class='tile'>\r\n" +
                "                        <div class='row'>\r\n" +
                "                            <div class='col-lg-6'>";

            // The verification state is queried again rather than reused from the banner check.
            // The banner and the form branch therefore each depend on their own call.
            if (LicenseController.isTrialLicenseVerified()) {


                // The verified branch shows account details inside a form that holds only hidden
                // fields and the summary table.
                str +=
                    "<form id='form1' action='" + baseurl + "?ssoaction=config' method='post'>";


                // The hidden option value mo_saml_deactivate_license tells whatever receives a
                // post to this URL which action to take. The account email comes from the userid
                // setting, HTML-encoded.
                str +=
                        @"<input type='hidden' name='license' value='true'>

                                    <input type='hidden' name='option' value='mo_saml_deactivate_license' /> 
	                                    <div class='mo_saml_table_layout'>
										<h2>Thank you for registering with melroNix.</h2>
										<br />
										<table border='1'
											style='background-color: #FFFFFF; border: 1px solid #CCCCCC; border-collapse: collapse; padding: 0px 0px 0px 10px; margin: 2px; width: 85%'>
											<tr>
												<td style='width: 45%; padding: 10px;'>melroNix Account Email</td>
												<td style='width: 55%; padding: 10px;'>" + HttpUtility.HtmlEncode(Utils.getConfig("userid")) + "</td>";


                // The customer ID row shows the admin_customer_key setting, HTML-encoded like
                // every other config value on the page.
                str +=
                        @"</tr>
											<tr>
												<td style='width: 45%; padding: 10px;'>Customer ID</td>
												<td style='width: 55%; padding: 10px;'>" + HttpUtility.HtmlEncode(Utils.getConfig("admin_customer_key")) + "</td>";

                // This closes the summary table and the form of the verified branch.
                str +=
                        @"</tr>
										</table>
										
									</div>
</form>";
            }
            else {
                // The unverified branch posts the typed key back to the same base URL. The query
                // string carries only ssoaction=config, so the action comes from the hidden option
                // field below.
                str +=
                    "<form id='form1' action='" + baseurl + "?ssoaction=config' method='post'>";

                // The appbaseurl input has an id but no name, so it is not sent with the form. It
                // exists only so changeAccountHandler can read the base URL in the browser.
                str +=
                    "<input type='hidden' name='license' value='true'>" +
                    "<input type='hidden' id='appbaseurl' value='" + baseurl + "'>";

                // The required attribute on saml_license_key makes the browser refuse to submit an
                // empty key. The posted option is mo_saml_verify_license.
                str +=
                        @"<div class='mo_saml_table_layout'>
                                <div class='change_account_tab'>
                                    <h3>Verify Trial License </h3>
                                    <input type='button' class='btn btn-primary' value='Change Account' onclick='changeAccountHandler()'/>
                                </div>
                                    <hr />
                                    <input type='hidden' name='option' value='mo_saml_verify_license' />
                                    
                                    <div class='form-group'>
                                        <label for='saml_license_key'><b><font color='#FF0000'>*</font>Enter the license key received on your email to activate the connector:</b></label>
                                        <br/>
                                        <input type='text' name='saml_license_key' class='form-control'  placeholder='Enter your license key to activate the connector' required/>
                                    </div>";

                // The error message is encoded before output, so text passed in by a caller
                // renders as literal characters and not as markup.
                if (!string.IsNullOrEmpty(error))
                {

                    str += "<div class='error'><i class='fa fa-exclamation-circle' aria-hidden='true'></i> &nbsp;" + HttpUtility.HtmlEncode(error) + "</div>";

                }
                    // The conditions checkbox is also required, so the browser submits the form
                    // only when a key is entered and the box is ticked.
                    str +=
                                    @"<ol>
                                        <li> It's a <b>14 days</b> free trial.</li>
                                        <br />
                                        <li>This trial module enables Basic Single Sign-On (SSO) functionality in your application, allowing you to explore and experience all the features that are available to you. Take this opportunity to test and evaluate the capabilities of the trial module firsthand.</li>
                                        <br>
                                        <li>Take this opportunity to test and evaluate the capabilities of the trial module firsthand.</li>
                                        <br>
                                            
                                                <input type='checkbox' name='license_conditions' id='license_conditions' required><label>
                                                <span class='label-text'><strong>I have read the above conditions and I want to activate the connector.</strong></span>
                                            </label>
                                        <br>
                                        <input type='submit' class='btn btn-primary' style='margin-top:13px;' value='Activate License' >
                                </div>

 </div>    

    
    </form>";

            }
            // changeAccountHandler asks for confirmation first. Only on OK does it navigate to
            // option=changeAccount, built from the hidden appbaseurl value. Cancelling leaves the
            // page unchanged.
            str+=@"
</div>
<script>
    function changeAccountHandler()
    {
        var r = confirm('Are you sure you want to change your admin account?');  
        if (r == true) {  
            var appbaseurl=$('#appbaseurl').val();
            window.location.href = appbaseurl+'?ssoaction=config&option=changeAccount'; 
        } 
         
    }
</script>

</div></div></div></div>
</body>
</html>";



            // The whole page is written in one call. Ending the response stops the rest of the
            // request pipeline, so nothing else can append to or replace this output.
            HttpContext.Current.Response.ContentType = "text/html";
            HttpContext.Current.Response.Write(str);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Renders the same account shell as loadaccountsetup, but the unverified branch delivers
        /// the license as a downloadable file and activates it by uploading that file through an
        /// AJAX post instead of a typed key.
        /// </summary>
        public static void loadLicenseKeyPage(String error = "")
        {

            // The base URL is derived in the same way and the same order as in loadaccountsetup.
            // Slash handling and encoding match, so both pages produce identical link shapes.
            String baseurl = Utils.getConfig("base_url");
            if (string.IsNullOrEmpty(baseurl)) baseurl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + HttpContext.Current.Request.ApplicationPath;
            if (!Utils.check_forms_authentication() && !baseurl.EndsWith("/"))
            {
                baseurl += "/";
            }
            baseurl = HttpUtility.HtmlEncode(baseurl);
            // The head carries the inline CSS, the icon fonts and the jQuery script tag.
            // uploadLicense and downloadlicensekey both use $() to read the base URL.
            String str = @"<html>
            <head>
                <title></title>
            <style>
                " + "<meta name='viewport' content='width=device-width, initial-scale=1' />" + maincss.loadcss() + @"
            </style>

                <link rel='stylesheet' type='text/css' href='https://maxcdn.bootstrapcdn.com/font-awesome/4.7.0/css/font-awesome.min.css' />
                <link href='https://unpkg.com/boxicons@2.1.1/css/boxicons.min.css' rel='stylesheet'>    
         
                //<script src='https://ajax.googleapis.com/ajax/libs/jquery/1.7.1/jquery.min.js' type='text/javascript'></script>

                   
            </head>
            
            <body>
                     <header class='app-header' style='padding-top:1em; width:102%;'>
                       <div style='margin-left: 1em;'>
                                <h3 style='font-weight:normal;'><img src='https://plugins.example/wp-content/uploads/2022/05/dnn-guide-logo.webp' style='width:6%; margin-right: 0.375em;'></img>melroNix SAML SSO Module v7.0.2</h3>
                
                            </div>
                            <div class='drpdwn' style='margin-left: 46%; margin-top: -1em; padding-top: 5px;'>
                                    <button class='dropbtn'><i class='fa fa-user fa-lg'></i><span style='margin-left: 10px; font-size: 1.215em;'>" + HttpUtility.HtmlEncode(Utils.getConfig("userid")) + @"</span></button>";

            str +=
                @"<div class='drpdwn-content'>
                                <a href='" + baseurl + @"?ssoaction=config&option=logout'>Logout</a>";

            str +=
                "<a href='" + baseurl + @"?ssoaction=config&tab=account'>Account Setup</a>";

            str +=
                @"</div>
                             </div>
                        </div>
                    </header>
                <div class='app-sidebar__overlay' data-toggle='sidebar'></div>
                    <aside class='app-sidebar'>
                        <div class='app-sidebar__user' style='padding-left: 40px'>
                            <div style='margin-left: 15px;'>
                                <p class='app-sidebar__user-name'>ASP.NET SAML</p>
                                <p class='app-sidebar__user-designation'>Module v7.0.2</p>
                            </div>
                        </div>
            <ul class='app-menu'>";

            str +=
                "<li><a class='app-menu__item active' href=''><i class='app-menu__icon fa fa-user-circle'></i>" +
                "<span class='app-menu__label'>Account Setup</span></a></li>";

            str +=
                @"</ul>
                    </aside>
    
                <main class='app-content' style='margin-top: 28px;'>
                <div class='app-title'>
                            <div>
                                <h1><a href='" + baseurl + "?ssoaction=config&tab=applicationlist'>";

            str +=
                            @"<i class='bx bx-left-arrow-circle' style='margin-right: 15px; font-weight: bolder; color: #0085ba;'></i></a></i>Account Setup</h1>
                            </div>
                            <ul class='app-breadcrumb breadcrumb'>
                                <li class='breadcrumb-item'><i class='fa fa-home fa-lg'></i></li>
                                <li class='breadcrumb-item'><a href='#'>Account Setup</a></li>
                            </ul>
                        </div>
                         <div class='row'>
                            <div class='col-md-12'>";


            // In this page the hidden appbaseurl field sits in the banner outside any form. Both
            // downloadlicensekey and uploadLicense find it by id.
            if (!LicenseController.isTrialLicenseVerified())
            {
                str += "<input type='hidden' id='appbaseurl' value='" + baseurl + "'>";

                  str +=
                    @"
                                <div class='tile' style='margin-bottom: 25px !important; margin-top: -5px;'>
                                    <div class='info_tour' role='alert' style='margin-bottom: 0em;border-color: #3a9aa2cc; padding-block: 1em; padding-left: 0; margin-left: 0; background:#e3f4fc;'>  
                                        <p style='margin: 0;padding: 0;margin-left: 1em;'><b>Welcome, <b>Download your license key</b> from the below given button and please upload the downloaded file below to activate the plugin.</b></p> ";
                // The download button navigates to option=downloadLicenseKey. The file the browser
                // receives is what the admin uploads afterwards.
                str += "<input type='button' class='btn btn-primary' style='margin-top:6px; margin-left:14px; background-color:#d61e52ad;' value='Download License Key' onclick='downloadlicensekey()'>";
                str += @"</div>
                                </div>";
            }
            str +=
                @"<div class='tile'>
                                    <div class='row'>
                                        <div class='col-lg-6'>";

            // The verified branch renders the same read-only email and customer ID table as
            // loadaccountsetup.
            if (LicenseController.isTrialLicenseVerified())
            {


                str +=
                    "<form id='form1' action='" + baseurl + @"?ssoaction=config' method='post'>";


                str +=
                        @"<input type='hidden' name='license' value='true'>

                                                <input type='hidden' name='option' value='mo_saml_deactivate_license' /> 
	                                                <div class='mo_saml_table_layout'>
										            <h2>Thank you for registering with melroNix.</h2>
										            <br />
										            <table border='1'
											            style='background-color: #FFFFFF; border: 1px solid #CCCCCC; border-collapse: collapse; padding: 0px 0px 0px 10px; margin: 2px; width: 85%'>
											            <tr>
												            <td style='width: 45%; padding: 10px;'>melroNix Account Email</td>
												            <td style='width: 55%; padding: 10px;'>" + HttpUtility.HtmlEncode(Utils.getConfig("userid")) + "</td>";


                str +=
                        @"</tr>
											            <tr>
												            <td style='width: 45%; padding: 10px;'>Customer ID</td>
												            <td style='width: 55%; padding: 10px;'>" + HttpUtility.HtmlEncode(Utils.getConfig("admin_customer_key")) + "</td>";

                str +=
                        @"</tr>
										            </table>
										
									            </div>
                         </form>";
            }
            else
            {
                // This form has no action or method, and its activate button is type=button. The
                // browser never submits it itself; activation happens only through uploadLicense.
                str +=
                    @"
                            
            
                                <form id='form1'>";

                // The file input has an id and no name. uploadLicense reads it via
                // document.getElementById('license').files[0].
                str +=
                    @"<input type='hidden' name='license' value='true'>
                                        <div class='mo_saml_table_layout'>
                                                <h3>Verify Trial License File</h3>
                                                <hr />

                                                <div class='form-group'>
                                                    <label for='saml_license_key'><b><font color='#FF0000'>*</font>Upload the downloaded license file to activate the connector:</b></label>
                                                    <br/>
                                                    <input id='license' type='file' style='margin-top: 1em;'>
                                                   
                                                </div>";
                // The button calls uploadLicense instead of submitting, so the license file is
                // sent by the script.
                str +=
                    @"<ol>
                                        <li> It's a <b>14 days</b> free trial.</li>
                                        <br />
                                        <li>This trial module enables Basic Single Sign-On (SSO) functionality in your application, allowing you to explore and experience all the features that are available to you. Take this opportunity to test and evaluate the capabilities of the trial module firsthand.</li>
                                        <br>
                                        <li>Take this opportunity to test and evaluate the capabilities of the trial module firsthand.</li>
                                        <br>
                                            
                                                <input type='checkbox' name='license_conditions' id='license_conditions' required><label>
                                                <span class='label-text'><strong>I have read the above conditions and I want to activate the connector.</strong></span>
                                            </label>
                                        <br>
                                          
                                        
                                        <input type='button' class='btn btn-primary' style='margin-top:13px;' value='Activate License' onclick='uploadLicense()'>
                                </div>

                        </div>    
    
                    </form>


";
            }



            // uploadLicense alerts and stops when no file is chosen. The extension is the text
            // after the last dot: "key.lic" gives "lic" and is uploaded, while a name with no dot
            // keeps the whole name and is rejected unless it is exactly "lic". The file is
            // appended under its own name and posted synchronously to option=checkLicenseFile with
            // idp_name=default and multitenant=false. On success the page reloads so the verified
            // branch can render. No error callback is set, so a failed request leaves the page as
            // it is.
            str +=
                @"
                </div>
<script>

function uploadLicense() {

           var selectedFile = document.getElementById('license').files[0];
           if(selectedFile == null || selectedFile == ''){
            alert('Please choose the downloaded licnense file');
            return;
           }
           var selectedFile_name = document.getElementById('license').files[0].name;

           var isMulitenant = 'false';
           var idp_name = 'default';
           var extension_name = selectedFile_name.substring(selectedFile_name.lastIndexOf('.')+1, selectedFile_name.length) || selectedFile_name;
           var fileData = new FormData();
           fileData.append(selectedFile.name, selectedFile);
           var appbaseurl=$('#appbaseurl').val();
           if(extension_name == 'lic'){
           $.ajax({
                url: appbaseurl+'?ssoaction=config&option=checkLicenseFile&idp_name='+idp_name +'&multitenant='+ isMulitenant,
                type: 'post',
                datatype: 'json',
                contentType: false,
                processData: false,
                async: false,
                data: fileData,
                success: function(response) {
                    
                    window.location.href = window.location.href;
                }
            });
        }
        else{
            alert('Wrong file uploaded! Please upload Downloaded Licnse file');
        }
        

}

function downloadlicensekey()
{
     var appbaseurl=$('#appbaseurl').val();
     window.location.href = appbaseurl+'?ssoaction=config&option=downloadLicenseKey';
}";




            // This closes the script and the containers opened by the shell.
            str +=
                @"</script>


                </div></div></div></div>
                </body>
            </html>";



            // As in loadaccountsetup, the page is written once and the response is ended.
            HttpContext.Current.Response.ContentType = "text/html";
            HttpContext.Current.Response.Write(str);
            HttpContext.Current.Response.End();



        }


        /// <summary>
        /// Renders the admin login form. It posts email and password to the base URL with
        /// option=login.
        /// </summary>
        public static void loadLoginPage()
        {
            LogWriter lw = new LogWriter();

            // The base URL is derived exactly as on the license pages, so the form action shares
            // their slash and encoding rules.
            String baseurl = Utils.getConfig("base_url");
			if (string.IsNullOrEmpty(baseurl)) baseurl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + HttpContext.Current.Request.ApplicationPath;
			if (!Utils.check_forms_authentication() && !baseurl.EndsWith("/")) {
				baseurl += "/";
			}
			baseurl = HttpUtility.HtmlEncode(baseurl);
            // The head adds a rule for #forgot-password-link on top of the shared CSS. Its inline
            // script stores marker=true in localStorage when the head is parsed.
            String str = "<html>\r\n<head>\r\n    <title></title>\r\n<style>\r\n    "
                + "<meta name='viewport' content='width=device-width, initial-scale=1' />" + maincss.loadcss() + @"
#forgot-password-link {
               text-align: center;
               color: #385898;
               cursor: pointer;
           }
</style>

    <link rel='stylesheet' type='text/css' href='https://maxcdn.bootstrapcdn.com/font-awesome/4.7.0/css/font-awesome.min.css' />
    <link rel='Stylesheet' href='include/css/main.css' />
    <script src='https://ajax.googleapis.com/ajax/libs/jquery/1.7.1/jquery.min.js' type='text/javascript'></script>
<script>
$(document).ready()
{
    localStorage.setItem('marker', 'true');
}
</script>
</head>
<body>
<section class='material-half-bg'>
      <div class='cover'></div>
    </section>
      <form id='form1' action='" + baseurl + "?ssoaction=config&option=login' method='post'>";
                // The login option is sent twice: in the action's query string and as this hidden
                // option field in the post body.
                str +=
                    @"<section class='login-content'>
      <div class='col-md-6'>
          <div class='tile'>
            <h3 class='tile-title'>Login as Admin</h3>
            
            <input type='hidden' name='option' value='login' />";

                // type='email' and required make the browser check the address format and refuse
                // an empty value before it posts.
                str +=
                    @"<div class='tile-body'>
                     
              <div class='form-group row'>
                  <label class='control-label col-md-3'>Email</label>
                  <div class='col-md-8'>
                        <input type='email' class='form-control' placeholder='Enter Email' style='float:left;' name='email'  required='' >";
                str +=
                    @"</div>
                </div>
                <div class='form-group row'>
                <label class='control-label col-md-3'>Password</label>
                <div class='col-md-8'>
                        <input type='password' class='form-control' placeholder='Enter Password' style='float:left;' name='password' required='' >
                </div>
                </div>";
                // A standard submit button posts the form to the action URL built above.
                str +=
                    @"</div>
            <div class='tile-footer'>
              <div class='row'>
                <div class='col-md-8 col-md-offset-3'>
                      <input type='submit' class='btn btn-primary' style='width:20%;' value='Login'>                   
                </div>
                  
              </div>
            </div>
          </div>
        </div>
    </section>
    </form>
  
    </body>
</html>";

            // The login page is written in one call and the response is ended, like the other two
            // pages.
            HttpContext.Current.Response.ContentType = "text/html";
            HttpContext.Current.Response.Write(str);
            HttpContext.Current.Response.End();
        }
    }
}
