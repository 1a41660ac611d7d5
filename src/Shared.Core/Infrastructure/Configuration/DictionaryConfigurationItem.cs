using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Represents an immutable dictionary type of configuration item.
    /// </summary>
    public sealed class DictionaryConfigurationItem : IReadOnlyDictionary<string, object>
    {
        #region Static Members

        /// <summary>
        /// One shared instance is handed out as the default by every GetDictionary call whose key
        /// is missing or has the wrong type.
        /// </summary>
        private static readonly DictionaryConfigurationItem EmptyDictionary = new DictionaryConfigurationItem();

        /// <summary>
        /// Gets a reference to an empty DictionaryConfigurationItem.
        /// </summary>
        public static DictionaryConfigurationItem Empty
        {
            get
            {
                return EmptyDictionary;
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Holds parsed child items, keyed by item name. Values are configuration item objects, not
        /// raw strings or numbers.
        /// </summary>
        private readonly Dictionary<string, object> dictionary = new Dictionary<string, object>();
        #endregion

        #region Construction

        /// <summary>  
        /// Initializes a new instance of the DictionaryConfigurationItem class.  
        /// </summary>  
        public DictionaryConfigurationItem()
        {
            
        }

        /// <summary>
        /// Gets the dictionary of configuration items represented by this instance of <see cref="DictionaryConfigurationItem"/>.
        /// </summary>
        /// <value>
        /// A dictionary where the keys are <see cref="string"/> which are the child item
        /// names, and the values are other configuration item instances.
        /// </value>
        /// <example>
        /// <code>
        /// var configurationItem= item.GetDictionary("Networking");
        /// IReadOnlyDictionary<string, object> dictionary = configurationItem.Value;
        /// // Item 1 = dictionary["Timeout"]
        /// // Item 2 = dictionary["RetryDelay"]
        /// // Item 3 = dictionary["RetryCount"]
        /// </code>
        /// </example>
        public IReadOnlyDictionary<string, object> Value
        {
            // Returns the live backing dictionary through a read-only interface, so it reflects
            // later SetItem or SetItemByPath changes.
            get { return this.dictionary; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of elements contained in the <see cref="IReadOnlyCollection{T}"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="IReadOnlyCollection{T}"/>.
        /// </returns>
        public int Count
        {
            get
            {
                 return this.dictionary.Count;
            }
        }

        /// <summary>
        /// Gets an enumerable collection that contains the keys in the read-only dictionary.
        /// </summary>
        /// <returns>
        /// An enumerable collection that contains the keys in the read-only dictionary.
        /// </returns>
        public IEnumerable<string> Keys
        {
            get
            {
                return this.dictionary.Keys;
            }
        }

        /// <summary>
        /// Gets an enumerable collection that contains the values in the read-only dictionary.
        /// </summary>
        /// <returns>
        /// An enumerable collection that contains the values in the read-only dictionary.
        /// </returns>
        public IEnumerable<object> Values
        {
            get 
            {
                return this.dictionary.Values;
            }
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Gets the element that has the specified key in the read-only dictionary.
        /// </summary>
        /// <param name="key">
        /// The key to locate.
        /// </param>
        /// <returns>
        /// The element that has the specified key in the read-only dictionary.
        /// </returns>
        public object this[string key]
        {
            // The indexer throws KeyNotFoundException on a missing key, unlike the typed getters
            // below, which fall back to a default.
            get { return this.dictionary[key]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the read-only dictionary contains an element that has the specified key.
        /// </summary>
        /// <param name="key">
        /// The key to locate.
        /// </param>
        /// <returns>
        /// <c>true</c> if the read-only dictionary contains an element that has the specified key; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsKey(string key)
        {
            return this.dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value that is associated with the specified key, if the specified key is in the dictionary.
        /// </summary>
        /// <param name="key">
        /// The key to locate.
        /// </param>
        /// <param name="value">
        /// When this method returns, the value associated with the specified key, if the key is found;
        /// otherwise, the value that is specified in the value parameter.
        /// </param>
        /// <returns>
        /// <c>true</c> if the interface contains an element that has the specified key; otherwise, <c>false</c>.
        /// </returns>
        public bool TryGetValue(string key, out object value)
        {
            return this.dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the Dictionary.
        /// </summary>
        /// <returns>
        /// An enumerator that reads through the Dictionary.
        /// </returns>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        ///
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate
        /// through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        /// <summary>
        /// Determines whether this dictionary has an item with the specified key.
        /// </summary>
        /// <param name="key">The key of the item.</param>
        /// <returns>
        /// True if item exists otherwise false.
        /// </returns>
        public bool HasItem(string key)
        {
            // Same result as ContainsKey. It is kept as a second name for callers that use this
            // wording.
            return this.dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="System.String" />.</returns>
        public string GetString(string name)
        {
            // A missing key gives an empty string here, never null.
            return GetString(name, string.Empty);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="System.String" />.</returns>
        public string GetString(string name, string defaultValue)
        {
            object value;
            string result = defaultValue;

            if (this.dictionary.TryGetValue(name, out value))
            {
                // try to get as StringConfigurationItem, if we get nothing back it means that we asked for a string configuration item value when the value wasn't a string.
                StringConfigurationItem stringItem = value as StringConfigurationItem;

                if (stringItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        name,
                        value == null ? "NULL" : value.ToString(),
                        typeof(StringConfigurationItem));
                }
                else
                {
                    result = stringItem.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the i32.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="System.Int32" />.</returns>
        public int GetInt32(string name)
        {
            // Because the default is 0, a missing key and a configured 0 cannot be told apart
            // through this overload.
            return GetInt32(name, 0);
        }

        /// <summary>
        /// Gets the i32.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="System.Int32" />.</returns>
        public int GetInt32(string name, int defaultValue)
        {
            object value;
            int result = defaultValue;

            if (this.dictionary.TryGetValue(name, out value))
            {
                // try to get as Int32ConfigurationItem, if we get nothing back it means that we asked for a int32 configuration item value when the value wasn't an int32.
                Int32ConfigurationItem intItem = value as Int32ConfigurationItem;

                if (intItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        name,
                        value == null ? "NULL" : value.ToString(),
                        typeof(Int32ConfigurationItem));
                }
                else
                {
                    result = intItem.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the bool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="System.Boolean" />.</returns>
        public bool GetBool(string name)
        {
            // Because the default is false, a missing key and a configured false look the same.
            return GetBool(name, false);
        }

        /// <summary>
        /// Gets the bool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="System.Boolean" />.</returns>
        public bool GetBool(string name, bool defaultValue)
        {
            object value;
            bool result = defaultValue;

            if (this.dictionary.TryGetValue(name, out value))
            {
                // try to get as BooleanConfigurationItem, if we get nothing back it means that we asked for a bool configuration item value when the value wasn't a bool.
                BooleanConfigurationItem boolItem = value as BooleanConfigurationItem;

                if (boolItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        name,
                        value == null ? "NULL" : value.ToString(),
                        typeof(BooleanConfigurationItem));
                }
                else
                {
                    result = boolItem.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="ListConfigurationItem" />.</returns>
        public ListConfigurationItem GetList(string name)
        {
            // A missing key yields the shared ListConfigurationItem.Empty instance.
            return GetList(name, ListConfigurationItem.Empty);
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="ListConfigurationItem" />.</returns>
        public ListConfigurationItem GetList(string name, ListConfigurationItem defaultValue)
        {
            object value;
            ListConfigurationItem result = defaultValue;

            if (this.dictionary.TryGetValue(name, out value))
            {
                // try to get as ListConfigurationItem, if we get nothing back it means that we asked for a list configuration item value when the value wasn't a list.
                ListConfigurationItem listItem = value as ListConfigurationItem;

                if (listItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        name,
                        value == null ? "NULL" : value.ToString(),
                        typeof(ListConfigurationItem));
                }
                else
                {
                    result = listItem;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="DictionaryConfigurationItem" />.</returns>
        public DictionaryConfigurationItem GetDictionary(string name)
        {
            // A missing key yields the shared Empty dictionary instance.
            return GetDictionary(name, DictionaryConfigurationItem.Empty);
        }

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="DictionaryConfigurationItem" />.</returns>
        public DictionaryConfigurationItem GetDictionary(string name, DictionaryConfigurationItem defaultValue)
        {
            object value;
            DictionaryConfigurationItem result = defaultValue;

            if (this.dictionary.TryGetValue(name, out value))
            {
                // try to get as DictionaryConfigurationItem, if we get nothing back it means that we asked for a dictionary configuration item value when the value wasn't a dictionary.
                DictionaryConfigurationItem dictionaryItem = value as DictionaryConfigurationItem;

                if (dictionaryItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        name,
                        value == null ? "NULL" : value.ToString(),
                        typeof(DictionaryConfigurationItem));
                }
                else
                {
                    result = dictionaryItem;
                }
            }

            return result;
        }

        /// <summary>
        /// Parses a binary configuration item into a <see cref="DictionaryConfigurationItem"/>.
        /// </summary>
        /// <param name="item">the item to parse from.</param>
        /// <returns>The configuration item.</returns>
        public static DictionaryConfigurationItem ParseItem(BinaryConfigurationFileItem item)
        {
            var retVal = new DictionaryConfigurationItem();

            if (item.IsCollection)
            {
                ParseChildItems(item.ChildItems, retVal.dictionary);
            }

            return retVal;
        }

        /// <summary>
        /// Sets an item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        internal void SetItem(string key, object value)
        {
            this.dictionary[key] = value;
        }

        /// <summary>
        /// Sets an item base on the segmented path value. IE Networking.Timeout, SplashScreen.ImageName, etc.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="value">The value.</param>
        internal void SetItemByPath(string path, string value)
        {
            ArgumentValidator.ValidateNullOrWhiteSpace(nameof(path), path);

            object pathItem = this;
            // An empty segment, as in "a..b", is looked up as a key and fails with
            // KeyNotFoundException.
            var segments = path.Split('.');
            foreach (string segment in segments)
            {
                var dictionaryPathItem = pathItem as DictionaryConfigurationItem;
                // Dictionary and list steps are tried in that order. A value that is neither ends
                // the walk with the error below.
                if (dictionaryPathItem != null)
                {
                    object dictionaryValue;
                    if (dictionaryPathItem.TryGetValue(segment, out dictionaryValue))
                    {
                        pathItem = dictionaryValue;
                        continue;
                    }
                    else
                    {
                        string error = string.Format(CultureInfo.InvariantCulture, "Path segment dictionary key '{0}' does not exist.  Could not set config item value with path {1}", segment, path);
                        Logging.Logger.Instance.LogMessage(
                            "DictionaryConfigurationItem",
                            Logging.LoggingLevel.Error,
                            error);
                        throw new KeyNotFoundException(error);
                    }
                }

                var listPathItem = pathItem as ListConfigurationItem;
                if (listPathItem != null)
                {
                    int index;
                    // Negative or too-large indexes are rejected before indexing, so the failure
                    // is the IndexOutOfRangeException thrown below and not one from the list.
                    if (int.TryParse(segment, out index) && index >= 0 && index < listPathItem.Count)
                    {
                        pathItem = listPathItem[index];
                        continue;
                    }
                    else
                    {
                        string error = string.Format(CultureInfo.InvariantCulture, "Path segment list index '{0}' does not exist.  Could not set config item value with path {1}", segment, path);
                        Logging.Logger.Instance.LogMessage(
                            "DictionaryConfigurationItem",
                            Logging.LoggingLevel.Error,
                            error);
                        throw new IndexOutOfRangeException(error);
                    }
                }

                {
                    string error = string.Format(CultureInfo.InvariantCulture, "Path segment list index '{0}' does not exist.  Could not set config item value with path {1}", segment, path);
                    Logging.Logger.Instance.LogMessage(
                        "DictionaryConfigurationItem",
                        Logging.LoggingLevel.Error,
                        error);
                    throw new InvalidCastException(error);
                }
            }

            {
                var intPathItem = pathItem as Int32ConfigurationItem;
                if (intPathItem != null)
                {
                    int intValue;
                    // Text that does not fit in an int, such as "99999999999", fails TryParse and
                    // ends in an ArgumentException.
                    if (int.TryParse(value, out intValue))
                    {
                        intPathItem.Value = intValue;
                        return;
                    }
                    else
                    {
                        string error = string.Format(CultureInfo.InvariantCulture, "The value '{0}' is no a valid integer value.  Could not set config item value with path {1}", value, path);
                        Logging.Logger.Instance.LogMessage(
                            "DictionaryConfigurationItem",
                            Logging.LoggingLevel.Error,
                            error);
                        throw new ArgumentException(error);
                    }
                }
            }

            {
                var stringPathItem = pathItem as StringConfigurationItem;
                if (stringPathItem != null)
                {
                    if (value != null)
                    {
                        stringPathItem.Value = value;
                        return;
                    }
                    else
                    {
                        string error = string.Format(CultureInfo.InvariantCulture, "A string cannot be set to a null value.  Could not set config item value with path {0}", path);
                        Logging.Logger.Instance.LogMessage(
                            "DictionaryConfigurationItem",
                            Logging.LoggingLevel.Error,
                            error);
                        throw new ArgumentException(error);
                    }
                }
            }

            {
                var boolPathItem = pathItem as BooleanConfigurationItem;
                if (boolPathItem != null)
                {
                    bool boolValue;
                    // bool.TryParse accepts "true" or "false" in any letter case, but not "1" or
                    // "0".
                    if (bool.TryParse(value, out boolValue))
                    {
                        boolPathItem.Value = boolValue;
                        return;
                    }
                    else
                    {
                        string error = string.Format(CultureInfo.InvariantCulture, "The value '{0}' is no a valid boolean value.  Could not set config item value with path {1}", value, path);
                        Logging.Logger.Instance.LogMessage(
                            "DictionaryConfigurationItem",
                            Logging.LoggingLevel.Error,
                            error);
                        throw new ArgumentException(error);
                    }
                }
            }

            {
                string error = string.Format(CultureInfo.InvariantCulture, "Setting item by path is only supported for int, string, and bool items.  Could not set config item value with path {0}", path);
                Logging.Logger.Instance.LogMessage(
                    "DictionaryConfigurationItem",
                    Logging.LoggingLevel.Error,
                    error);
                throw new InvalidOperationException(error);
            }
        }

        /// <summary>
        /// Parses the child items.
        /// </summary>
        /// <param name="childItems">The child items.</param>
        /// <param name="childDictionary">The child dictionary.</param>
        private static void ParseChildItems(IEnumerable<BinaryConfigurationFileItem> childItems, Dictionary<string, object> childDictionary)
        {
            if (childItems == null)
            {
                return;
            }

            foreach (BinaryConfigurationFileItem item in childItems)
            {
                object configurationItem = BinaryConfigurationFileItem.CreateConfigurationItem(item);

                if (configurationItem == null || string.IsNullOrWhiteSpace(item.Key))
                {
                    continue;
                }

                childDictionary[item.Key] = configurationItem;
            }
        }
        #endregion
    }
}
