/*
 * Wraps List<T> with lower-case methods that forward to the base list.
 */
using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// List with lower-case method names; removeAll removes every item of the collection and tells
    /// whether any was removed.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class TUList<T> : List<T>
    {
        public TUList()
        {

        }

        public TUList(int size)
            : base(size)
        {

        }

        public void add(T item)
        {
            this.Add(item);
        }

        public void addAll(IEnumerable<T> collection)
        {
            base.AddRange(collection);
        }

        public void clear()
        {
            this.Clear();
        }

        public void remove(T item)
        {
            // Removes only the first equal item and ignores whether one was found.
            this.Remove(item);
        }

        public bool removeAll(IEnumerable<T> collection)
        {
            bool bRet = false;
            // The collection is copied so it is enumerated only once; every item of this list
            // equal to any copied item is then removed, duplicates included.
            List<T> c = new List<T>(collection);
            bRet = base.RemoveAll(c.Contains) > 0;
            return bRet;
        }

        public int size()
        {
            return this.Count;
        }
    }
}
