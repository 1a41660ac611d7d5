/*
 * Time zone ID string constants for the zones the localization code refers to.
 */
namespace Shared.Android.Infrastructure.Localization
{
  public static class TimeZoneConstants
  {
    /*
     * Time.Zone equals IANA Time Zone Database Name: https://www.iana.org/time-zones
     */

    public const string AsiaCalcutta = "Asia/Calcutta";
    public const string AsiaDubai = "Asia/Dubai";
    /// <summary>
    /// Asia/Calcutta is an older alias of Asia/Kolkata in the tz database, so a string comparison
    /// against only one of these two constants would miss the other.
    /// </summary>
    public const string AsiaKolkata = "Asia/Kolkata";
    public const string AsiaKualaLumpur = "Asia/Kuala_Lumpur";
    /// <summary>
    /// Malaysia has two zone IDs here, Kuala_Lumpur and Kuching.
    /// </summary>
    public const string AsiaKuching = "Asia/Kuching";
    public const string AsiaSingapore = "Asia/Singapore";
    public const string EuropeDublin = "Europe/Dublin";
  }
}
