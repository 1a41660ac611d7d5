/*
 * Describes one node of a configuration tree in raw form and turns it into a typed configuration
 * object. A node carries a Type tag, an optional Key, one value slot for each scalar kind and, for
 * collections, ChildItems. CreateConfigurationItem builds Bool, Int32 and String items from the
 * slot that matches Type, and hands Dictionary and List nodes to their own ParseItem methods. A
 * null node throws PlatformException with InvalidConfigurationFile; any other Type is logged and
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Configuration
{
	public class BinaryConfigurationFileItem
	{
		public BinaryConfigurationFileItem ()
		{
			// Key and StringValue start as empty strings rather than null; an object initializer
			// that sets them replaces these defaults.
			this.Key = string.Empty;
			this.StringValue = string.Empty;
		}

		public ItemType Type {
			get;
			set;
		}

		public string Key {
			get;
			set;
		}

		public bool HasKey {
			get;
			set;
		}

		public string StringValue {
			get;
			set;
		}

		public int Int32Value {
			get;
			set;
		}

		public bool BoolValue {
			get;
			set;
		}

		public bool IsCollection {
			get {
				return this.Type == ItemType.Dictionary || this.Type == ItemType.List;
			}
		}

		public BinaryConfigurationFileItem[] ChildItems {
			get;
			set;
		}

		public static object CreateConfigurationItem (BinaryConfigurationFileItem fileItem)
		{
			object item = null;

			if (fileItem == null) {
				throw new PlatformException (PlatformExceptionCode.InvalidConfigurationFile);
			}
			
			switch (fileItem.Type) {
			case ItemType.Bool:
				item = new BooleanConfigurationItem (fileItem.BoolValue);
				break;
			case ItemType.Dictionary:
				item = DictionaryConfigurationItem.ParseItem (fileItem);
				break;
			case ItemType.Int32:
				item = new Int32ConfigurationItem (fileItem.Int32Value);
				break;
			case ItemType.List:
				item = ListConfigurationItem.ParseItem (fileItem);
				break;
			case ItemType.String:
				item = new StringConfigurationItem (fileItem.StringValue);
				break;
			default:
				Logger.Instance.LogMessage("Configuration", LoggingLevel.Error, string.Concat("Configuration error: Unknown configuration item: ", fileItem.Type.ToString ()));
				break;
			}

			return item;
		}
	}
}
