/*
 * Contract that takes a Java locale and returns a locale in its place.
 */
using Java.Util;

namespace Shared.Android.Infrastructure.Localization
{
  public interface ILocaleOverrideBehaviour
  {
    Locale Run(Locale locale);
  }
}
