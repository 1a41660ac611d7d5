using System;
using Shared.Core.Infrastructure.Sqlite;
using SQLite;
using Newtonsoft.Json;
using System.Diagnostics;

namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    ///     Stores the cache info.
    /// </summary>
    [Preserve(AllMembers = true)]
    [DebuggerDisplay("Key = {KeyString}, Uri = {DiskUri}")]
    [Table("CacheEntry")]
    public class CacheEntry : IComparable<CacheEntry>
    {
        /// <summary>
        ///     Stores the primary key.
        /// </summary>
        [PrimaryKey]
        [Column("key_string")]
        public string KeyString { get; set; }

        /// <summary>
        ///     Stores the version.
        /// </summary>
        public string Version;

        /// <summary>
        ///     Stores the binary content of the http response.
        /// </summary>
        [Column("data")]
        public byte[] Data { get; set; }

        /// <summary>
        ///     Stores that FileName for this cache entry on the Disk.
        /// </summary>
        public string DiskUri;

        /// <summary>
        ///     Gets or sets the is Image. This will be true if the string encoded is a Image.
        /// </summary>
        [Column("is_image")]
        public bool IsImage { get; set; }

        /// <summary>
        ///     Stores the response id.
        /// </summary>
        [Column("response_id")]
        public string ResponseIdSql { get; set; }

        /// <summary>
        /// Never returns null. A null response_id column reads back as an empty string, and
        /// assigning null stores null.
        /// </summary>
        [Ignore]
        public string ResponseId
        {
            get { return ResponseIdSql ?? string.Empty; }
            set { ResponseIdSql = value; }
        }

        /// <summary>
        ///     Stores the Expiry Time set by server.
        /// </summary>
        [Column("expiry_time")]
        public long? ExpiryTime { get; set; }


        /// <summary>
        /// The value is stored in ExpiryTime as UTC ticks. A null or negative column reads back as
        /// null, and a set value comes back at offset zero.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerExpiryTime 
            {
                get 
                {
                    if ( ExpiryTime != null) 
                    {
                        if ( ExpiryTime >= 0)
                        {
                            return new DateTimeOffset ((long)ExpiryTime, TimeSpan.Zero);
                        }
                    }
                        return null;
                } 

                set
                {
                    if (value != null)
                    {
                        // UtcTicks keeps the instant but drops the original offset.
                        ExpiryTime = ((DateTimeOffset)value).UtcTicks;
                    }
                    else
                    {
                        ExpiryTime = null;
                    }                   
                }
            }

        /// <summary>
        ///     Stores the last modified timer.
        /// </summary>
        [Column("server_last_modified_time")]
        public long? ServerLastModifiedTimeSql { get; set; }

        /// <summary>
        /// Works the same way as ServerExpiryTime. A null or negative column reads as null, and
        /// stored values are UTC ticks.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerLastModifiedTime
        {
            get
            {
                if (ServerLastModifiedTimeSql != null)
                {
                    if (ServerLastModifiedTimeSql >= 0)
                    {
                        return new DateTimeOffset((long) ServerLastModifiedTimeSql, TimeSpan.Zero);
                    }
                }
                return null;
            }

            set
            {
                if (value != null)
                {
                    ServerLastModifiedTimeSql = ((DateTimeOffset) value).UtcTicks;
                }
                else
                {
                    ServerLastModifiedTimeSql = null;
                }
            }
        }

        [Column("size")]
        public Int32 Size { get; set; }

        /// <summary>
        ///     Stores the update time.
        /// </summary>
        [Column("update_time")]
        public long UpdateTimeSql { get; set; }

        [Ignore]
        public DateTimeOffset UpdateTime
        {
            // The column holds UTC ticks. A default column of 0 reads as DateTimeOffset.MinValue.
            get { return new DateTimeOffset(UpdateTimeSql, TimeSpan.Zero); }
            set { UpdateTimeSql = value.UtcTicks; }
        }

        /// <summary>
        ///     Stores the creation time.
        /// </summary>
        [Column("creation_time")]
        public long CreationTimeSql { get; set; }

        [Ignore]
        public DateTimeOffset CreationTime
        {
            get { return new DateTimeOffset(CreationTimeSql, TimeSpan.Zero); }
            set { CreationTimeSql = value.UtcTicks; }
        }

        [Column("original_uri")]
        public string OriginalUriSql { get; set; }
        [Ignore]
        public string OriginalUri 
        { 
            get 
            { 
                // An empty column is reported as null, so callers only need to test for null.
                if (string.IsNullOrEmpty(OriginalUriSql))
                {
                    return null;
                }
                return OriginalUriSql;
            } 
            set 
            { 
                OriginalUriSql = value;
            } 
        }

        /// <summary>
        ///     Gets or sets value indicating whether this cache resource is temporary.
        ///     this will be used to distinguish between prefetch / place holder images and any other image.
        /// </summary>
        [Column("is_prefetch")]
        public bool IsPrefetch { get; set; }

        /// <summary>
        ///     Gets or sets the Last Accessed date
        ///     This field will be updated when image is accessed.
        /// </summary>
        [Column("last_accessed_time")]
        public long LastAccessedTime { get; set; }

        [Ignore]
        public DateTimeOffset LastAccessed
        {
            get { return new DateTimeOffset(LastAccessedTime, TimeSpan.Zero); }
            set { LastAccessedTime = value.UtcTicks; }
        }

        /// <summary>
        ///     Gets or sets the File name of the Image stored on disk.
        /// </summary>
        [Column("image_file_name")]
        public string FileNameSql { get; set; }

        [Ignore]
        public string FileName
        {
            get
            {
                if (string.IsNullOrEmpty(FileNameSql))
                {
                    return null;
                }
                return FileNameSql;
            }
            set
            {
                FileNameSql = value;
            }
        }
        /// <summary>
        ///     Gets or sets the ETAG.
        /// </summary>
        [Column("etag")]
        public string ETagSql { get; set; }

        [Ignore]
        public string ETag
        {
            get
            {
                if (string.IsNullOrEmpty(ETagSql))
                {
                    return null;
                }
                return ETagSql;
            }
            set
            {
                ETagSql = value;
            }
        }

        [Column("do_not_purge_count")]
        public Int32 DoNotPurgeCount { get; set; }

        public int CompareTo(CacheEntry other)
        {
          // Sorting puts the least recently accessed entry first. A null other throws.
          return this.LastAccessed.CompareTo(other.LastAccessed);

        }

        /// <summary>
        /// Determines whether or not the entry is still valid for the given time
        /// </summary>
        /// <returns><c>true</c>, if entry is still valid, <c>false</c> otherwise.</returns>
        /// <param name="dateTime">Date time.</param>
        public bool IsCacheEntryValid(DateTime dateTime)
        {
            var isEntryValid = true;
            var now = DateTimeOffset.UtcNow;

            // An UpdateTime later than dateTime makes the entry invalid whatever the server expiry
            // says. DateTime.Compare ignores Kind, so dateTime must be given in UTC to match
            // UpdateTime.DateTime.
            if (DateTime.Compare(this.UpdateTime.DateTime, dateTime) > 0)
            {
                isEntryValid = false;
            }
            else if (this.ServerExpiryTime != null)
            {
                // Server expiry is checked against the current UTC time, not against dateTime.
                isEntryValid = now < (DateTimeOffset)this.ServerExpiryTime;
            }

            return isEntryValid;
        }

        /// <summary>
        /// Retrieves expiry date of the cache entry
        /// Returns 'max date' for cache never expires
        /// Returns 'min date' for cache never caches
        /// </summary>
        /// <returns>Expiry date of the cache entry</returns>
        public DateTimeOffset GetCacheEntryExpiryDate()
        {
            // This indicates that no caching should happen so return min value date
            if (DateTime.Compare(this.UpdateTime.DateTime, DateTime.Now.ToUniversalTime()) > 0)
            {
                // An UpdateTime in the future marks the entry as never cacheable.
                return DateTimeOffset.MinValue;
            }

            // By default it is set to never expire
            var expiry = DateTimeOffset.MaxValue;

            // Without a server expiry the entry never expires.
            if (this.ServerExpiryTime != null)
            {
                expiry = (DateTimeOffset)this.ServerExpiryTime;
            }

            return expiry;
        }
    }
}
