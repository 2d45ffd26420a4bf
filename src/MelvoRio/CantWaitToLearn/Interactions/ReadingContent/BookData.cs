/*
 * A book read from JSON: its title, credits, cover audio and picture, and a list of pages. The
 * page classes are nested so that BookContentProvider can find each one by the name in a page's
 * Type field. For example, "DoubleText" picks the class with two texts and two audio references.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// A read-along book: its cover and its pages, each of one of the nested page kinds.
    /// </summary>
    [Serializable]
    public class BookData : IReadingContentData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string FrontCredits { get; set; }
        public AudioReference CoverAudio { get; set; }
        public ImageReference CoverIllustration { get; set; }
        /// <summary>
        /// Starts empty, so a book with no Pages entry has an empty list, not null.
        /// </summary>
        public List<Page> Pages { get; set; } = new List<Page>();

        public abstract class Page
        {
            /// <summary>
            /// Page ids are read from the page JSON; the provider doesn't fill in missing ones.
            /// </summary>
            public string Id { get; set; }
        }

        public class PageText : Page
        {
            public string Text { get; set; }
            public AudioReference Audio { get; set; }
            public ImageReference Illustration { get; set; }
        }

        public class DoubleText : Page
        {
            public string FirstText { get; set; }
            public AudioReference FirstAudio { get; set; }
            public string SecondText { get; set; }
            public AudioReference SecondAudio { get; set; }
        }

        public class PageWordList : Page
        {
            public WordData Word { get; set; }
        }

        public class PageLicense : Page
        {
            public string LicenseUpperText { get; set; }
            public string LicenseBottomText { get; set; }
        }

        public class PageQuestion : Page
        {
            public string Text { get; set; }
            /// <summary>
            /// Any number of answers may be marked correct, and the list starts empty.
            /// </summary>
            public List<Answer> Answers { get; set; } = new List<Answer>();

            public class Answer
            {
                public string Text { get; set; }
                public bool IsCorrect { get; set; }
            }
        }
    }
}
