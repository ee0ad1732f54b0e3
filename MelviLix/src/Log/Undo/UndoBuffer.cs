/*
 * Keeps a bounded, linear history of actions with a cursor, idx: entries before idx can be undone,
 * and entries from idx on can be redone.
 */
using System;
using System.Collections;

namespace MelviLix.Log.Undo
{
    public class UndoBuffer
    {
        protected ArrayList buffer;
        protected int idx;
        private int mMaxBufferCount = 100;
        public UndoBuffer()
        {
            buffer = new ArrayList();
            idx = 0;
        }
        public int MaxBufferCount
        {
            get { return mMaxBufferCount; }
            set { mMaxBufferCount = value; }
        }
        public bool CanUndo
        {
            get { return idx > 0; }
        }

        public bool CanRedo
        {
            get { return idx < Count; }
        }

        public int Count
        {
            get { return buffer.Count; }
        }
        /// <summary>
        /// Recording a new action discards every redoable entry past the cursor. While
        /// MaxBufferCount is unchanged, a cursor at the limit means the buffer is full with no redo
        /// entries. The oldest entry is then dropped and the cursor stays put: with 100 entries, a
        /// new action removes entry 0 and is appended at the end.
        /// </summary>
        public void Do(IAction mem)
        {
            if (idx < MaxBufferCount)
            {
                if (idx < buffer.Count)
                {
                    buffer.RemoveRange(idx, buffer.Count - idx);
                }
                buffer.Add(mem);
                ++idx;
            }
            else
            {
                buffer.RemoveAt(0);
                buffer.Add(mem);
            }
        }
        /// <summary>
        /// There are no bounds checks here. Callers must test CanUndo first, or CanRedo before
        /// Redo, otherwise the ArrayList indexer throws.
        /// </summary>
        public IAction Undo()
        {
            --idx;
            return (IAction)buffer[idx];
        }
        public IAction Redo()
        {
            ++idx;
            return (IAction)buffer[idx - 1];
        }


        public void Flush()
        {
            buffer.Clear();
            idx = 0;
        }
        public string GetUndoText()
        {
            return (CanUndo) ?
                ((IAction)buffer[idx - 1]).ToString()
                : "";
        }
        public string GetRedoText()
        {
            return (CanRedo) ?
                ((IAction)buffer[idx]).ToString()
                : "";
        }
    }
}
