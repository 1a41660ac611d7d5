/*
 * Maps one row of the SQLite Config table. Each row links to a parent row by id and carries a
 * market code and a type code. The typed readers return the row's text value only when the type
 * code matches, and a fixed fallback otherwise.
 */
using SQLite;

namespace Shared.Core.Infrastructure.Configuration
{
	[Table("Config")]
	public class SqlConfigurationRecord
	{
		[PrimaryKey, Column("id")]
		public int Id { get; set; }

		[Column("name")]
		public string Name { get; set; }

		[Column("parentId")]
		public int ParentId { get; set; }

		[Column("market"), Indexed(Name = "idx_market")]
		public string Market { get; set; }

		[Column("itemType")]
		public int ItemType { get; set; }

		[Column("value")]
		public string Value { get; set; }

		[Ignore]
		public int IntegerValue
		{
			get
			{
				if (this.ItemType == (int)Configuration.ItemType.Int32)
				{
					int value;
					// Null or empty text fails to parse and yields 0. Row text "42" of Int32 type
					// yields 42.
					if (int.TryParse(string.IsNullOrEmpty(this.Value) ? string.Empty : this.Value, out value))
					{
						// Extra handling for int types.
						return value;
					}
				}

				return 0;
			}
		}

		[Ignore]
		public bool BooleanValue
		{
			get
			{
				if (this.ItemType == (int)Configuration.ItemType.Bool)
				{
					int value;
					// Booleans are stored as integer text: "0" gives false and "1" gives true, but
					// "true" fails to parse and gives false.
					if (int.TryParse(string.IsNullOrEmpty(this.Value) ? string.Empty : this.Value, out value))
					{
						// Extra handling for bool types.
						return value != 0;
					}
				}

				return false;
			}
		}

		[Ignore]
		public string StringValue
		{
			get
			{
				if (this.ItemType == (int)Configuration.ItemType.String)
				{
					return this.Value;
				}

				// Gives null rather than an empty string for rows that are not strings.
				return null;
			}
		}
	}
}
