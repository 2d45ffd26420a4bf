using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// The pictures of words, phonics and letters, from the content library.
    /// </summary>
    public class WordsPhonicsLettersMediaProvider : BooksMediaProvider
    {
        public UniTask<Sprite> GetWordImage(ImageReference image) => LoadSprite(image);
    }
}
