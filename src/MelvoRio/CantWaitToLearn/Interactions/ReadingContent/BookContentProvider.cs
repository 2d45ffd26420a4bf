/*
 * Loads books from the content library's bookcollection folder and caches each one by id.
 * RandomTake loads every book in that folder and returns a random pick of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Content;
using Newtonsoft.Json.Linq;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// Reads the books of the content library (bookcollection/{id}.json); each page names its kind
    /// in "Type" (PageText, DoubleText, PageWordList, PageLicense, PageQuestion).
    /// </summary>
    public class BookContentProvider : IReadingContentProvider<BookData>
    {
        private const string Directory = "bookcollection";

        [Inject] private PersistentContentService contentService;

        private readonly Dictionary<string, BookData> books = new Dictionary<string, BookData>();

        public BookData GetContent(string id)
        {
            if (books.TryGetValue(id, out var book)) return book;
            var json = contentService.LoadJson<JObject>("content", $"{Directory}/{id}.json");
            // A missing book isn't cached.
            if (json == null) return null;
            // Pages are removed before ToObject because Page is abstract. Each page is built
            // instead as the nested class that its Type field names.
            var pages = json["Pages"] as JArray;
            json.Remove("Pages");
            book = json.ToObject<BookData>();
            book.Id ??= id;
            if (pages != null)
                book.Pages = pages.Select(p => (BookData.Page)p.ToObject(typeof(BookData).GetNestedType((string)p["Type"]) ?? typeof(BookData.PageText))).ToList();
            return books[id] = book;
        }

        public IEnumerable<BookData> RandomTake(int count, IEnumerable<BookData> except = null, Predicate<BookData> filter = null)
        {
            var random = new Random();
            // Ordering by random keys shuffles the matching books before count of them are taken;
            // fewer are returned when fewer match.
            return contentService.GetAllFileNamesWithoutExtension("content", Directory, "*.json").Select(GetContent)
                .Where(b => b != null && (except == null || !except.Contains(b)) && (filter == null || filter(b)))
                .OrderBy(_ => random.Next()).Take(count).ToList();
        }
    }
}
