using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// A byte queue kept in fixed-size chunks. Data is written at LastIndex of the last chunk and
    /// read from FirstIndex of the first; a full last chunk is followed by a new one (AddLast), a
    /// fully read first chunk is dropped (RemoveFirst).
    /// </summary>
    public class Circularbuffer
    {
        public int ChunkSize { get; }

        private readonly LinkedList<byte[]> m_kChunks = new LinkedList<byte[]>();

        public int FirstIndex { get; set; }
        public int LastIndex { get; set; }

        public Circularbuffer() : this(8192)
        {
        }

        public Circularbuffer(int chunkSize)
        {
            ChunkSize = chunkSize;
            AddLast();
        }

        public int Count => (m_kChunks.Count - 1) * ChunkSize + LastIndex - FirstIndex;

        public byte[] First => m_kChunks.First.Value;

        public byte[] Last => m_kChunks.Last.Value;

        public void AddLast()
        {
            m_kChunks.AddLast(new byte[ChunkSize]);
        }

        public void RemoveFirst()
        {
            m_kChunks.RemoveFirst();
        }

        /// <summary>
        /// Takes count bytes off the front into buffer.
        /// </summary>
        public void RecvFrom(byte[] buffer, int count)
        {
            if (count > Count)
                throw new ArgumentOutOfRangeException(nameof(count), $"{count} > {Count}");
            int iDone = 0;
            while (iDone < count)
            {
                int iSize = Math.Min(count - iDone, ChunkSize - FirstIndex);
                Array.Copy(First, FirstIndex, buffer, iDone, iSize);
                iDone += iSize;
                FirstIndex += iSize;
                if (FirstIndex == ChunkSize)
                {
                    FirstIndex = 0;
                    RemoveFirst();
                }
            }
        }

        /// <summary>
        /// Copies up to count bytes from the front into buffer without taking them.
        /// </summary>
        public int Peek(byte[] buffer, int count)
        {
            count = Math.Min(count, Count);
            int iIndex = FirstIndex;
            LinkedListNode<byte[]> kNode = m_kChunks.First;
            for (int i = 0; i < count; i++, iIndex++)
            {
                if (iIndex == ChunkSize)
                {
                    kNode = kNode.Next;
                    iIndex = 0;
                }
                buffer[i] = kNode.Value[iIndex];
            }
            return count;
        }

        /// <summary>
        /// Appends buffer at the end.
        /// </summary>
        public void SendTo(byte[] buffer)
        {
            int iDone = 0;
            while (iDone < buffer.Length)
            {
                int iSize = Math.Min(buffer.Length - iDone, ChunkSize - LastIndex);
                Array.Copy(buffer, iDone, Last, LastIndex, iSize);
                iDone += iSize;
                LastIndex += iSize;
                if (LastIndex == ChunkSize)
                {
                    AddLast();
                    LastIndex = 0;
                }
            }
        }
    }
}
