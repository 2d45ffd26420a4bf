/*
 * Serializable data for three matching interactions built on BaseInteractionData: phonic to words,
 * letter to words, and phonic to phonics. Each pairs a list of targets with pools of option items
 * and an integer count of incorrect options. The lists are created empty on construction, so a new
 * instance never holds null lists.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    [Serializable]
    public class PhonicToWordsMatchingInteractionData : BaseInteractionData
    {
        public List<PhonicData> TargetPhonicOptions = new List<PhonicData>();
        public List<WordData> CorrectWordOptions = new List<WordData>();
        public List<WordData> IncorrectWordOptions = new List<WordData>();
        /// <summary>
        /// Kept as a separate number from the length of IncorrectWordOptions; nothing in this type
        /// ties the two together.
        /// </summary>
        public int IncorrectOptionsCount;
    }

    [Serializable]
    public class LetterToWordsMatchingInteractionData : BaseInteractionData
    {
        public List<LetterData> TargetLetterOptions = new List<LetterData>();
        public List<WordData> CorrectWordOptions = new List<WordData>();
        public List<WordData> IncorrectWordOptions = new List<WordData>();
        public int IncorrectOptionsCount;
    }

    [Serializable]
    public class PhonicMatchingInteractionData : BaseInteractionData
    {
        public List<PhonicData> TargetPhonicOptions = new List<PhonicData>();
        /// <summary>
        /// Unlike the two word-matching types, the distractors here are phonics, and there is no
        /// list of correct options beside the targets.
        /// </summary>
        public List<PhonicData> IncorrectPhonicOptions = new List<PhonicData>();
        public int IncorrectOptionsCount;
    }
}
