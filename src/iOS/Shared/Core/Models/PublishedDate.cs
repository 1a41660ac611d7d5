/*
 * Wraps a publish time and formats it either as a date string or as relative text such as "N
 * minutes ago" from localized templates. The templates are static Lazy strings created on first
 * use by EnsureDisplayStringsInitialized and replaced by ResetDisplayStrings, so a locale change
 * shows up after a reset. An unset date stays DateTime.MinValue and produces empty strings. Empty
 * is a shared instance whose members return empty text or zero.
 */
using System;
using System.Globalization;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Core.Models
{
	public sealed class PublishedDate : IPublishedDate
	{
		public PublishedDate(string utcTicks)
		{
			// Text that is not a number leaves the date at MinValue, so every text output is
			// empty.
			if (long.TryParse(utcTicks, out long utcTicksLong))
			{
				datetime = FromUtc(utcTicksLong);
			}
		}

		public PublishedDate(long utcTicks)
		{
			datetime = FromUtc(utcTicks);
		}

		public PublishedDate(DateTime? datetime)
		{
			if (datetime.HasValue)
			{
				// A null value leaves MinValue. The given Kind is kept, and UtcDateTime and
				// LocalDateTime convert according to it.
				this.datetime = datetime.Value;
			}
		}

		public static IPublishedDate Empty { get; } = new EmptyDate();

		public static ITimeIntervalFormatter TimeIntervalFormatter { get; set; }

		public string LongDate => GetDate(DateTimeFormatInfo.CurrentInfo.LongDatePattern);

		public string LongTime => GetDate(DateTimeFormatInfo.CurrentInfo.LongTimePattern);

		public string ShortDate => GetDate(DateTimeFormatInfo.CurrentInfo.ShortDatePattern);

		public string ShortTime => GetDate(DateTimeFormatInfo.CurrentInfo.ShortTimePattern);

		/// <summary>
		/// A date of Unspecified kind is returned unchanged here and treated as UTC when
		/// LocalDateTime converts it.
		/// </summary>
		public DateTime UtcDateTime => datetime.Kind == DateTimeKind.Local ? datetime.ToUniversalTime() : datetime;

		public DateTime LocalDateTime => datetime.Kind != DateTimeKind.Local ? datetime.ToLocalTime() : datetime;

		public long UtcTicks => UtcDateTime.Ticks;

		public string GetDisplayText()
		{
			EnsureDisplayStringsInitialized();

			// A date that was never set has zero ticks and gives empty text.
			if (UtcTicks > 0L)
			{
				// Examples: 90 seconds ago gives the one-minute text; 45 minutes gives the
				// N-minutes text with 45; 3 hours 20 minutes gives the N-hours text with 3,
				// truncated; 10 days gives N days; 45 days gives the one-month text; 60 days or
				// more gives the short date.
				var diff = new TimeSpan(DateTime.UtcNow.Ticks - UtcTicks);
				// A time in the future, or exactly now, skips this block and gives the "just now"
				// text.
				if (diff.TotalSeconds > 0)
				{
					// Anything under two minutes, including under one, uses the single-minute
					// text.
					if (diff.TotalMinutes < 2)
					{
						return publishedOneMinAgo.Value;
					}
					if (diff.TotalMinutes < 60)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNMinsAgo.Value, (int)diff.TotalMinutes);
					}
					if (diff.TotalHours < 2)
					{
						return publishedOneHourAgo.Value;
					}
					if (diff.TotalHours < 24)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNHoursAgo.Value, (int)diff.TotalHours);
					}
					if (diff.TotalDays < 2)
					{
						return publishedOneDayAgo.Value;
					}
					if (diff.TotalDays < 30)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNDaysAgo.Value, (int)diff.TotalDays);
					}
					if (diff.TotalDays < 60)
					{
						return publishedOneMonthAgo.Value;
					}
					// From 60 days on, the short date in the current culture is shown instead of a
					// relative count.
					return ShortDate;
				}

				return publishedJustNow.Value;
			}
			return string.Empty;
		}

		public string GetLongDisplayText()
		{
			EnsureDisplayStringsInitialized();

			if (UtcTicks > 0L)
			{
				// Uses the same thresholds as GetDisplayText; only the fallback from 60 days on
				// differs.
				var diff = new TimeSpan(DateTime.UtcNow.Ticks - UtcTicks);
				if (diff.TotalSeconds > 0)
				{
					if (diff.TotalMinutes < 2)
					{
						return publishedOneMinAgo.Value;
					}
					if (diff.TotalMinutes < 60)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNMinsAgo.Value, (int)diff.TotalMinutes);
					}
					if (diff.TotalHours < 2)
					{
						return publishedOneHourAgo.Value;
					}
					if (diff.TotalHours < 24)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNHoursAgo.Value, (int)diff.TotalHours);
					}
					if (diff.TotalDays < 2)
					{
						return publishedOneDayAgo.Value;
					}
					if (diff.TotalDays < 30)
					{
						return string.Format(CultureInfo.InvariantCulture, publishedNDaysAgo.Value, (int)diff.TotalDays);
					}
					if (diff.TotalDays < 60)
					{
						return publishedOneMonthAgo.Value;
					}
					// From 60 days on, the long date pattern of the current culture is used.
					return LongDate;
				}

				return publishedJustNow.Value;
			}
			return string.Empty;
		}

		/// <summary>
		/// Resets/invalidates the display strings
		/// </summary>
		public static void ResetDisplayStrings()
		{
			//Delegating to a new Lazy<string> guarantees that all the strings will use the same locale
			var strings = Locator.Instance.Resolve<IStrings>();
			// IStrings is resolved once, here; each template is fetched from it only on its first
			// read.
			publishedOneMinAgo = new Lazy<string>(() => strings.GetString("published_1_min_ago"));
			publishedNMinsAgo = new Lazy<string>(() => strings.GetString("published_n_mins_ago"));
			publishedOneHourAgo = new Lazy<string>(() => strings.GetString("published_1_hour_ago"));
			publishedNHoursAgo = new Lazy<string>(() => strings.GetString("published_n_hours_ago"));
			publishedOneDayAgo = new Lazy<string>(() => strings.GetString("published_1_day_ago"));
			publishedNDaysAgo = new Lazy<string>(() => strings.GetString("published_n_days_ago"));
			publishedOneMonthAgo = new Lazy<string>(() => strings.GetString("published_1_month_ago"));
			publishedNMonthsAgo = new Lazy<string>(() => strings.GetString("published_n_months_ago"));
			publishedJustNow = new Lazy<string>(() => strings.GetString("published_just_now"));
		}

		private static Lazy<string> publishedOneMinAgo;
		private static Lazy<string> publishedNMinsAgo;
		private static Lazy<string> publishedOneHourAgo;
		private static Lazy<string> publishedNHoursAgo;
		private static Lazy<string> publishedOneDayAgo;
		private static Lazy<string> publishedNDaysAgo;
		private static Lazy<string> publishedOneMonthAgo;
		private static Lazy<string> publishedNMonthsAgo;
		private static Lazy<string> publishedJustNow;

		/// <summary>
		/// MinValue marks "no date"; GetDate and the tick checks depend on it.
		/// </summary>
		private DateTime datetime = DateTime.MinValue;

		private void EnsureDisplayStringsInitialized()
		{
			// Checking one field is enough, because ResetDisplayStrings assigns all of them
			// together.
			if (publishedOneMinAgo == null)
			{
				ResetDisplayStrings();
			}
		}

		private DateTime FromUtc(long utcTicks)
		{
			var datet = new DateTime(utcTicks, DateTimeKind.Utc);
			// A year more than 1500 years before the current year is moved forward 1600 years; for
			// example, year 400 becomes year 2000. Later years are kept as they are.
			return datet.Year < DateTime.Now.Year - 1500 && datet.Year > 0 ? datet.AddYears(1600) : datet;
		}

		private string GetDate(string format)
		{
			// Formats in local time with the current culture; an unset date gives empty text.
			return datetime == DateTime.MinValue ? string.Empty : LocalDateTime.ToString(format, CultureInfo.CurrentCulture);
		}

		private class EmptyDate : IPublishedDate
		{
			public string LongDate => string.Empty;

			public string LongTime => string.Empty;

			public string ShortDate => string.Empty;

			public string ShortTime => string.Empty;

			public long UtcTicks => 0L;

			public string GetDisplayText()
			{
				return string.Empty;
			}

			public string GetLongDisplayText()
			{
				return string.Empty;
			}
		}
	}
}
