using System.Collections.Generic;
using UnityEngine;
using XNode;

namespace DialogueEditor
{
    /// <summary>
    /// A dialogue of lines and option menus. Next steps through it one node at a time and fills
    /// dialogueInfo or optionInfo for the node it reaches.
    /// </summary>
    [CreateAssetMenu(fileName = "New Dialogue", menuName = "Dialogue/Graph")]
    public class DialogueGraph : NodeGraph
    {
        public enum DataType
        {
            Dialogue,
            Option,
            End
        }

        [System.Serializable]
        public class DialogueInfo
        {
            public string name;
            public Sprite sprite;
            public string context;
        }

        public DialogueInfo dialogueInfo = new DialogueInfo();
        public List<string> optionInfo = new List<string>();

        private Node current;

        /// <summary>
        /// The first call moves to the first node; later calls follow "after", or on an option
        /// node with index >= 0 the chosen option's port.
        /// </summary>
        public DataType Next(int index)
        {
            if (current == null)
            {
                current = nodes.Count > 0 ? nodes[0] : null;
            }
            else
            {
                NodePort port = current is OptionNode && index >= 0
                    ? current.GetOutputPort("optionList " + index)
                    : current.GetOutputPort("after");
                current = port != null && port.IsConnected ? port.Connection.node : null;
            }

            if (current is DialogueNode line)
            {
                dialogueInfo = new DialogueInfo { name = line.characterName, sprite = line.sprite, context = line.context };
                return DataType.Dialogue;
            }
            if (current is OptionNode option)
            {
                optionInfo = option.optionList;
                return DataType.Option;
            }
            current = null;
            return DataType.End;
        }
    }
}
