/*
 * Reading content lookup by id, plus a random take of count items; except and filter are optional
 * and default to null.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    public interface IReadingContentProvider<TData>
        where TData : IReadingContentData
    {
        TData GetContent(string id);
        IEnumerable<TData> RandomTake(int count, IEnumerable<TData> except = null, Predicate<TData> filter = null);
    }
}
