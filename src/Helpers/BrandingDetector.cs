/*
 * Static lookups: the preferred server returns null and the branding address is a fixed string.
 */
namespace Game.Helpers
{
    public static class BrandingDetector
    {
        public static string GetPreferredServer()
        {
            return null;
        }

        public static string GetBrandingUrl()
        {
            return @"http://iogames.space";
        }
    }
}
