/*
 * Asset listing trivia categories, each with a color, sprites and its questions; each question
 * holds its text and answer strings.
 */
using UnityEngine;
using System;
[CreateAssetMenu(fileName = "TriviaData", menuName = "Data/Trivia data")]
public class CTriviaData : ScriptableObject
{
    [Serializable]
    public class Question
    {
        public string question;
        /// <summary>
        /// CQuestionPanel treats the first entry as the correct answer.
        /// </summary>
        public string[] options;
        public bool used;
    }

    [Serializable]
    public class Category
    {
        public string name;
        public Color color;
        public Sprite questionSprite;
        public Sprite watermarkSprite;
        public Question[] questions;
    }

    public Category[] categories;
}
