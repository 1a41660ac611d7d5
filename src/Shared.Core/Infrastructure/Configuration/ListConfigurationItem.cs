using System.Collections;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Represents an immutable list of configuration items.
    /// </summary>
    public sealed class ListConfigurationItem : IReadOnlyList<object>
    {
        #region Static Members
        /// <summary>
        /// One shared instance is returned as the default by list lookups that miss or hit a wrong
        /// type.
        /// </summary>
        private static readonly ListConfigurationItem EmptyList = new ListConfigurationItem();

        /// <summary>
        /// Gets a reference to an empty ListConfigurationItem.
        /// </summary>
        public static ListConfigurationItem Empty => EmptyList;

        #endregion

        #region Fields
        private readonly List<object> list = new List<object>();
        #endregion

        #region Construction
        /// <summary>  
        /// Initializes a new instance of the ListConfigurationItem class.  
        /// </summary>
        public ListConfigurationItem()
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>
        /// An immutable list of unknown configuration item instances.
        /// </value>
        public IReadOnlyList<object> Value
        {
            get
            {
                // Returns the live backing list through a read-only interface.
                return this.list;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="IReadOnlyCollection{T}"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="IReadOnlyCollection{T}"/>.
        /// </returns>
        public int Count
        {
            get { return this.list.Count; }
        }
        #endregion

        #region Indexers

        /// <summary>
        /// Gets the element at the specified index in the read-only list.
        /// </summary>
        /// <param name="index">
        /// The index to locate.
        /// </param>
        /// <returns>
        /// The element at the specified index in the read-only list.
        /// </returns>
        public object this[int index]
        {
            // The indexer throws on an out-of-range index, unlike the typed getters, which return
            // a default.
            get { return this.list[index]; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns an enumerator that iterates through the List.
        /// </summary>
        /// <returns>
        /// An enumerator that reads through the List.
        /// </returns>
        public IEnumerator<object> GetEnumerator()
        {
            return this.list.GetEnumerator();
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
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="System.String" />.</returns>
        public string GetString(int index)
        {
            string result = string.Empty;

            if (index >= 0 && index < this.list.Count)
            {
                // try to get as StringConfigurationItem, if we get nothing back it means that we asked for a string configuration item value when the value wasn't a string.
                StringConfigurationItem stringItem = this.list[index] as StringConfigurationItem;

                if (stringItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item at '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        "index " + index.ToString(),
                        this.list[index].ToString(),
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
        /// Gets the index as a integer.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="System.Int32"/>.</returns>
        public int GetInt32(int index)
        {
            int result = 0;

            if (index >= 0 && index < this.list.Count)
            {
                // try to get as Int32ConfigurationItem, if we get nothing back it means that we asked for an int32 configuration item value when the value wasn't an int32.
                Int32ConfigurationItem intItem = this.list[index] as Int32ConfigurationItem;

                if (intItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item at '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        "index " + index.ToString(),
                        this.list[index].ToString(),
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
        /// Gets the index as a bool.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="System.Boolean"/>.</returns>
        public bool GetBool(int index)
        {
            bool result = false;

            if (index >= 0 && index < this.list.Count)
            {
                // try to get as BooleanConfigurationItem, if we get nothing back it means that we asked for a boolean configuration item value when the value wasn't a boolean.
                BooleanConfigurationItem boolItem = this.list[index] as BooleanConfigurationItem;

                if (boolItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item at '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        "index " + index.ToString(),
                        this.list[index].ToString(),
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
        /// Gets the index as a list.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="ListConfigurationItem"/>.</returns>
        public ListConfigurationItem GetList(int index)
        {
            ListConfigurationItem result = Empty;

            if (index >= 0 && index < this.list.Count)
            {
                // try to get as ListConfigurationItem, if we get nothing back it means that we asked for a list configuration item value when the value wasn't a list.
                ListConfigurationItem listItem = this.list[index] as ListConfigurationItem;

                if (listItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item at '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        "index " + index.ToString(),
                        this.list[index].ToString(),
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
        /// Gets the index as a dictionary.
        /// </summary>
        /// <param name="index">The name.</param>
        /// <returns>The <see cref="DictionaryConfigurationItem"/>.</returns>
        public DictionaryConfigurationItem GetDictionary(int index)
        {
            DictionaryConfigurationItem result = DictionaryConfigurationItem.Empty;

            if (index >= 0 && index < this.list.Count)
            {
                // try to get as DictionaryConfigurationItem, if we get nothing back it means that we asked for a dictionary configuration item value when the value wasn't a dictionary.
                DictionaryConfigurationItem dictionaryItem = this.list[index] as DictionaryConfigurationItem;

                if (dictionaryItem == null)
                {
                    Logging.Logger.Instance.LogMessage(
                        "Configuration",
                        Logging.LoggingLevel.Error,
                        "Configuration item at '{0}' is '{1}' but was attempted to be used as if of type '{2}'.",
                        "index " + index.ToString(),
                        this.list[index].ToString(),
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
        /// Parses a binary configuration item into a <see cref="ListConfigurationItem"/>.
        /// </summary>
        /// <param name="item">the item to parse from.</param>
        /// <returns>The configuration item.</returns>
        internal static ListConfigurationItem ParseItem(BinaryConfigurationFileItem item)
        {
            var retVal = new ListConfigurationItem();

            // The null check on ChildItems is made here because the ParseChildItems below has no
            // guard of its own.
            if (item.IsCollection && item.ChildItems != null)
            {
                ParseChildItems(item.ChildItems, retVal.list);
            }

            return retVal;
        }

        /// <summary>
        /// Adds an item.
        /// </summary>
        /// <param name="item">The item.</param>
        internal void AddItem(object item)
        {
            this.list.Add(item);
        }

        /// <summary>
        /// Parses the child items.
        /// </summary>
        /// <param name="childItems">The child items.</param>
        /// <param name="childList">The child list.</param>
        private static void ParseChildItems(IEnumerable<BinaryConfigurationFileItem> childItems, List<object> childList)
        {
            foreach (BinaryConfigurationFileItem item in childItems)
            {
                object configurationItem = BinaryConfigurationFileItem.CreateConfigurationItem(item);

                if (configurationItem != null)
                {
                    childList.Add(configurationItem);
                }
            }
        }

        #endregion
    }
}
