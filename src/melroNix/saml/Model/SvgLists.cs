/*
 * Declares an empty partial SvgLists class with a parameterless constructor.
 */
namespace melroNix.saml.Model
{
    public partial class SvgLists
    {

        public SvgLists()
        {
        }
    }
}
