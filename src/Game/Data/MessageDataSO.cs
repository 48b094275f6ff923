/*
 * A phone message asset: who sent it, its text, and its time and date as ready-made strings.
 */
using UnityEngine;

namespace Game.Data
{
    [CreateAssetMenu(fileName = "NewMessageData", menuName = "Phone/Message Data")]
    public class MessageDataSO : ScriptableObject
    {
        public CharacterDataSO sender;
        [TextArea]
        public string content;
        public string timeString;
        public string dateString;
    }
}
