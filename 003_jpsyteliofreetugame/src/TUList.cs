using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// List with lower-case method names; removeAll removes nothing and always returns false.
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
            this.Remove(item);
        }

        public bool removeAll(IEnumerable<T> collection)
        {
            bool bRet = false;
            return bRet;
        }

        public int size()
        {
            return this.Count;
        }
    }
}
