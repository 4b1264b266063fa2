// Stand-in for Emgu CV (not served here): memory storage and sequences of results.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Emgu.CV
{
    /// <summary>Holds the sequences made with it until cleared or disposed.</summary>
    public class MemStorage : IDisposable
    {
        internal readonly List<IList> Sequences = new List<IList>();

        public void Clear()
        {
            foreach (var sequence in Sequences) sequence.Clear();
            Sequences.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }

    public class Seq<T> : IEnumerable<T>
    {
        private readonly List<T> m_items;

        public Seq(MemStorage storage, IEnumerable<T> items)
        {
            m_items = new List<T>(items);
            storage.Sequences.Add(m_items);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
