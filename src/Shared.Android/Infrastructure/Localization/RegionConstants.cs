/*
 * Region code string constants for the markets the localization code refers to; each value is a
 * two-letter uppercase code, compared as a plain string.
 */
namespace Shared.Android.Infrastructure.Localization
{
  public static class RegionConstants
  {
    /*
     * Region equals ISO 3166-1 Alpha 2 Code: https://www.iso.org/obp/ui/#search
     */
    public const string India = "IN";

    public const string Ireland = "IE";
    public const string Malaysia = "MY";
    public const string Singapore = "SG";
    public const string UAE = "AE";
  }
}
