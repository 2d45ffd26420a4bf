/*
 * Keeps a last-in, first-out history of items.
 */
using System.Collections.Generic;

namespace _UkraineMath.Scripts.StudentRegistration.Services
{
    public class HistoryService<T>
    {
        private readonly Stack<T> _historyStack;
        
        public HistoryService()
        {
            _historyStack = new Stack<T>();
        }

        public void Add(T item)
        {
            _historyStack.Push(item);
        }
        
        /// <summary>
        /// Removes and returns the newest item; on an empty history it returns default(T) instead
        /// of throwing as Stack.Pop would.
        /// </summary>
        public T GetLast()
        {
            return _historyStack.Count > 0 ? _historyStack.Pop() : default;
        }
        
        public bool HasHistory()
        {
            return _historyStack.Count > 0;
        }
        
        public void Clear()
        {
            _historyStack.Clear();
        }
    }
}
