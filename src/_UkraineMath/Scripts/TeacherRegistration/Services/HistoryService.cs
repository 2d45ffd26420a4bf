/*
 * Last-in, first-out history backed by a stack. GetLast removes the item it returns and yields
 * default (null for reference types) when empty, so use HasHistory to tell an empty history from a
 * stored default.
 */
using System.Collections.Generic;

namespace _UkraineMath.Scripts.TeacherRegistration.Services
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

        public T GetLast()
        {
            return _historyStack.Count > 0 ? _historyStack.Pop() : default(T);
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
