using UnityEngine;
using XNode;

/// <summary>
/// One line of a dialogue graph: who speaks, their portrait and what they say.
/// </summary>
[Node.CreateNodeMenu("Dialogue/Line")]
public class DialogueNode : XNode.Node
{
	[Input]
	public Nothing before;

	[Output]
	public Nothing after;

	public string characterName;
	public Sprite sprite;
	[TextArea]
	public string context;
}
