namespace melroNix.saml.Model
{
    /// <summary>
    /// The admin login view's model: the login form, or the registration form while no admin exists.
    /// </summary>
    public class AdminLoginModel
    {
        public string Admin_CustomerKey { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Baseurl { get; set; }
        public string Pageurl { get; set; }
        public bool isTrialLicenseVerified { get; set; }
    }
}
