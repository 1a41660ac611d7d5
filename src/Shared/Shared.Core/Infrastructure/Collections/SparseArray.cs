using System;
using System.Text;

namespace Shared.Core.Infrastructure.Collections
{
    /// <summary>
    /// SparseArrays map integers to Objects. Unlike a normal array of Objects,
    /// there can be gaps in the indices. It is intended to be more memory efficient
    /// than using a HashMap to map Integers to Objects, both because it avoids
    /// auto-boxing keys and its data structure doesn't rely on an extra entry object
    /// for each mapping.
    /// <p>Note that this container keeps its mappings in an array data structure,
    /// using a binary search to find keys. The implementation is not intended to be appropriate for
    /// data structures
    /// that may contain large numbers of items. It is generally slower than a traditional
    /// HashMap, since lookups require a binary search and adds and removes require inserting
    /// and deleting entries in the array. For containers holding up to hundreds of items,
    /// the performance difference is not significant, less than 50%.</p>
    /// <p>It is possible to iterate over the items in this container using
    /// {@link #keyAt(int)} and {@link #valueAt(int)}. Iterating over the keys using
    /// <code>keyAt(int)</code> with ascending values of the index will return the
    /// keys in ascending order, or the values corresponding to the keys in ascending
    /// order in the case of <code>valueAt(int)</code>.</p>
    /// 
    /// @hide
    /// </summary>
    public class SparseArray<T> where T : class
    {
        /// <summary>
        /// Also used when the constructor is given a capacity of 0.
        /// </summary>
        private const int DefaultCapacity = 10;

        /// <summary>
        /// Never assigned, so it stays null. A null value is read as a deleted slot, so storing
        /// null behaves like Delete.
        /// </summary>
        private static T deletedT;

        /// <summary>
        /// True while deleted slots still sit inside the first mSize entries. Gc clears it.
        /// </summary>
        private bool mGarbage = false;


        // Mappings are pairs of key/value

        // SpareArray doesn't support nulls as value

        private int mSize;

        /// <summary>
        /// Keys in the first mSize slots are kept in ascending order so that the binary search
        /// works. Deleted slots keep their key until Gc.
        /// </summary>
        private int[] mKeys;
        private T[] mValues;

        /// <summary>
        /// Creates a new SparseArray containing no mappings.
        /// </summary>
        public SparseArray() : this(DefaultCapacity)
        {
        }

        /// <summary>
        /// Creates a new SparseArray containing no mappings that will not
        /// require any additional memory allocation to store the specified
        /// number of mappings.
        /// </summary>
        /// <param name="capactity">The initial number of items that this array can hold without reallocation</param>
        public SparseArray(int capactity)
        {
            // A negative capacity makes the array allocation throw.
            if (capactity == 0)
                capactity = DefaultCapacity;
            mValues = new T[capactity];
            mKeys = new int[capactity];
            mSize = 0;
            mGarbage = false;
        }

        /// <summary>
        /// Gets the Object mapped from the specified key, or defaultValue (=null)
        /// if no such mapping has been made.
        /// </summary>
        public T Get(int key)
        {
            return Get(key, default(T));
        }

        /// <summary>
        /// Gets the Object mapped from the specified key, or the specified Object
        /// if no such mapping has been made.
        /// </summary>
        public T Get(int key, T defaultValue)
        {
            int i = ArrayIndexOf(mKeys, key, 0, mSize);

            // A found key whose slot is marked deleted counts as absent.
            if (i < 0 || mValues[i] == deletedT)
                return defaultValue;
            return mValues[i];
        }

        /// <summary>
        /// Adds a mapping from the specified key to the specified value,
        /// replacing the previous mapping from the specified key if there
        /// was one.
        /// </summary>
        public void Put(int key, T value)
        {
            var i = ArrayIndexOf(mKeys, key, 0, mSize);

            if (i >= 0)
            {
                mValues[i] = value;
                return;
            }

            // When the key is not found, the binary search returns the complement of the insertion
            // point, the index of the first larger key.
            i = ~i;

            // Reusing a deleted slot at the insertion point keeps the keys sorted. With keys [2,
            // 5(deleted), 9], putting 4 lands at index 1, between 2 and 9.
            if (i < mSize && mValues[i] == deletedT)
            {
                mKeys[i] = key;
                mValues[i] = value;
                return;
            }

            // Compaction runs only when the arrays are full, to free room before growing.
            if (mGarbage && mSize >= mKeys.Length)
            {
                Gc();

                // Search again because indices may have changed.
                i = ~ArrayIndexOf(mKeys, key, 0, mSize);
            }

            // Keys and values are inserted at the same index so they stay paired.
            mKeys = ArrayInsert(mKeys, mSize, i, key);
            mValues = ArrayInsert(mValues, mSize, i, value);
            mSize++;
        }

        /// <summary>
        /// Removes the mapping from the specified key, if there was any.
        /// </summary>
        public void Delete(int key)
        {

            int i = ArrayIndexOf(mKeys, key, 0, mSize);

            if (i >= 0)
            {
                // The key stays in place, so a later Put of the same key can reuse the slot.
                if (mValues[i] != deletedT)
                {
                    mValues[i] = deletedT;
                    mGarbage = true;
                }
            }
        }

        /// <summary>
        /// Alias for <seealso cref="Delete(int)"/>.
        /// </summary>
        public void Remove(int key)
        {
            this.Delete(key);
        }

        /// <summary>
        /// Removes the value at the given index.
        /// </summary>
        public void RemoveAt(int index)
        {
            // No compaction here, so indices stay stable between calls.
            if (mValues[index] != deletedT)
            {
                mValues[index] = deletedT;
                mGarbage = true;
            }
        }

        /// <summary>
        /// Remove a range of at the given index. The indices correspond to the ones returned
        /// by <seealso cref="KeyAt(int)"/>.
        /// </summary>
        public void RemoveAtRange(int index, int size)
        {
            // The range is clipped to mSize. Because RemoveAt does not compact, later indices in
            // the loop still point at the same entries.
            int end = Math.Min(mSize, index + size);
            for (int i = index; i < end; i++)
            {
                this.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns the number of key-value mappings that this SparseArray
        /// currently stores.
        /// </summary>
        public int Size()
        {
            // This and the other index-based members compact first, so indices count only live
            // entries.
            if (mGarbage)
            {
                Gc();
            }

            return mSize;
        }

        /// <summary>
        /// Given an index in the range 0..sizeOfMap()-1, returns
        /// the key from the indexth key-value mapping that this
        /// SparseArray stores.
        /// <p>The keys corresponding to indices in ascending order are guaranteed to
        /// be in ascending order, e.g., <code>keyAt(0)</code> will return the
        /// smallest key and <code>keyAt(sizeOfMap()-1)</code> will return the largest
        /// key.</p>
        /// </summary>
        public int KeyAt(int index)
        {
            if (mGarbage)
            {
                Gc();
            }

            return mKeys[index];
        }

        /// <summary>
        /// Given an index in the range 0..sizeOfMap()-1, returns
        /// the value from the indexth key-value mapping that this
        /// SparseArray stores.
        /// <p>The values corresponding to indices in ascending order are guaranteed
        /// to be associated with keys in ascending order, e.g.,
        /// <code>valueAt(0)</code> will return the value associated with the
        /// smallest key and <code>valueAt(size()-1)</code> will return the value
        /// associated with the largest key.</p>
        /// </summary>
        public T ValueAt(int index)
        {
            if (mGarbage)
            {
                Gc();
            }

            return mValues[index];
        }

        /// <summary>
        /// Given an index in the range 0..sizeOfMap()-1, sets a new
        /// value for the indexth key-value mapping that this
        /// SparseArray stores.
        /// </summary>
        public void SetValueAt(int index, T value)
        {
            if (mGarbage)
            {
                Gc();
            }

            mValues[index] = value;
        }

        /// <summary>
        /// Returns the index for which <seealso cref="KeyAt(int)"/> would return the
        /// specified key, or a negative number if the specified
        /// key is not mapped.
        /// </summary>
        public int IndexOfKey(int key)
        {
            if (mGarbage)
            {
                Gc();
            }

            return ArrayIndexOf(mKeys, key, 0, mSize);
        }

        /// <summary>
        /// Returns an index for which <seealso cref="ValueAt(int)"/> would return the
        /// specified key, or a negative number if no keys map to the
        /// specified value.
        /// Beware that this is a linear search, unlike lookups by key,
        /// and that multiple keys can map to the same value and this will
        /// find only one of them.
        /// Note also that unlike most collections' {@code indexOf} methods,
        /// this method compares values using {@code ==} rather than {@code equals}.
        /// </summary>
        public int IndexOfValue(T value)
        {
            if (mGarbage)
            {
                Gc();
            }

            // T is constrained to class, so == here is reference equality.
            for (int i = 0; i < mSize; i++)
            {
                if (mValues[i] == value)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Removes all key-value mappings from this SparseArray.
        /// </summary>
        public void Clear()
        {
            // Values are nulled so that the objects can be collected. Keys are left as they are
            // because mSize 0 hides them.
            int n = mSize;
            T[] values = mValues;

            for (int i = 0; i < n; i++)
            {
                values[i] = default(T);
            }

            mSize = 0;
            mGarbage = false;
        }

        /// <summary>
        /// Puts a key/value pair into the array, optimizing for the case where
        /// the key is greater than all existing keys in the array.
        /// </summary>
        public void Append(int key, T value)
        {
            // A key not greater than the last one goes through Put to keep the order. The last key
            // may belong to a deleted slot, which still keeps the order valid.
            if (mSize != 0 && key <= mKeys[mSize - 1])
            {
                this.Put(key, value);
                return;
            }

            if (mGarbage && mSize >= mKeys.Length)
            {
                Gc();
            }

            mKeys = ArrayAppend(mKeys, mSize, key);
            mValues = ArrayAppend(mValues, mSize, value);
            mSize++;
        }
        

        /// <summary>
        /// Provides a representation of an entire data structure as a string in a human readable form
        /// </summary>
        /// <returns>A string containing the values of the entire structure
        /// in the form of a string</returns>
        public override string ToString()
        {
            if (Size() <= 0)
            {
                return "{}";
            }

            // Capacity estimate of 28 characters per entry. Size() above has already compacted, so
            // mSize counts live entries.
            StringBuilder buffer = new StringBuilder(mSize * 28);
            buffer.Append('{');
            for (int i = 0; i < mSize; i++)
            {
                if (i > 0)
                {
                    buffer.Append(", ");
                }

                int key = KeyAt(i);
                buffer.Append(key);
                buffer.Append('=');
                T value = ValueAt(i);
                // Prints a placeholder instead of recursing when the array holds itself.
                if ((object)value != this)
                {
                    buffer.Append(value);
                }
                else
                {
                    buffer.Append("(this Map)");
                }
            }

            buffer.Append('}');
            return buffer.ToString();
        }

        /// <summary>
        /// Create a copy of the current SparseArray.  The copy has all
        /// of the same mappings as the original, but the copies do not share
        /// references.  Key and Value values are copied by reference.
        /// </summary>
        public Object Clone()
        {
            // Arrays and flags are copied, so edits to either instance don't affect the other. The
            // values are the same object references.
            SparseArray<T> clone = new SparseArray<T>();

            clone.mGarbage = mGarbage;
            clone.mSize = mSize;

            if (mKeys != null)
            {
                clone.mKeys = new int[mKeys.Length];
                Array.Copy(mKeys, clone.mKeys, mKeys.Length);
            }

            if (mValues != null)
            {
                clone.mValues = new T[mValues.Length];
                Array.Copy(mValues, clone.mValues, mValues.Length);
            }
            return clone;
        }

        /// <summary>
        /// Garbage collection for the array
        /// </summary>
        private void Gc()
        {
            int n = mSize;
            int o = 0;
            int[] keys = mKeys;
            T[] values = mValues;

            // Moves live entries down over deleted ones, in order. Values [a, deleted, c] with
            // keys [1, 3, 7] become [a, c] with keys [1, 7] and mSize 2.
            for (int i = 0; i < n; i++)
            {
                T val = values[i];

                if (val != deletedT)
                {
                    if (i != o)
                    {
                        keys[o] = keys[i];
                        values[o] = val;
                        // Clears the vacated value slot. Keys past the new mSize are left behind
                        // and ignored.
                        values[i] = default(T);
                    }

                    o++;
                }
            }

            mGarbage = false;
            mSize = o;
        }

        private int ArrayIndexOf<V>(V[] array, V value, int startIndex, int count)
        {
            if (array == null)
                return -1;

            // Searches only the first count entries, which must be sorted.
            return Array.BinarySearch(array, startIndex, count, value);
        }

        /// <summary>
        /// 
        /// Inserts an element into the array at the specified index.
        /// </summary>
        /// <param name="array">Array to append</param>
        /// <param name="currentSize">The number of elements in the array. Alternatively, the index
        /// at which the new element should be inserted.</param>
        /// <param name="index">The index at which the element should be inserted.</param>
        /// <param name="element">The element to insert.</param>
        /// <returns>Array in which the value has been inserted</returns>

        private static V[] ArrayInsert<V>(V[] array, int currentSize, int index, V element)
        {
            if (currentSize + 1 <= array.Length)
            {
                // Shifts the tail right by one to open the slot at index.
                Array.ConstrainedCopy(array, index, array, index + 1,
                        currentSize - index);
                array[index] = element;
                return array;
            }

            V[] newArray = new V[GrowSize(currentSize)];

            Array.ConstrainedCopy(array, 0, newArray, 0, index);
            newArray[index] = element;
            Array.ConstrainedCopy(array, index, newArray, index + 1,
                    array.Length - index);
            return newArray;
        }

        /// <summary>
        /// Appends the specified element to the end of the specified array.
        /// </summary>
        /// <typeparam name="V">Type</typeparam>
        /// <param name="array">Array to append</param>
        /// <param name="currentSize">The number of elements in the array. Alternatively, the index
        /// at which the value should be placed.</param>
        /// <param name="element">The element to insert.</param>
        /// <returns>Array in which the value has been appended</returns>
        private static V[] ArrayAppend<V>(V[] array, int currentSize, V element)
        {
            if (currentSize + 1 > array.Length)
            {
                V[] newArray = new V[GrowSize(currentSize)];

                Array.ConstrainedCopy(array, 0, newArray, 0, currentSize);
                array = newArray;
            }

            array[currentSize] = element;
            return array;
        }


        private static int GrowSize(int currentSize)
        {
            // Small arrays jump to 8, larger ones double: 3 gives 8, 10 gives 20.
            return currentSize > 4 ? currentSize * 2 : 8;
        }
    }
}
