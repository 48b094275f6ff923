/*
 * Per-chapter data asset; the example builds one in code and sets timeDisplay.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewChapterData", menuName = "Game Flow/Chapter Data")]
public class ChapterDataSO : ScriptableObject
{
    [Tooltip("The date string shown while this chapter runs")]
    public string timeDisplay;
}
