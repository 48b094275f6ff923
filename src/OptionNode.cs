/*
 * An xNode graph node with an input port, inspector-hidden state fields, one output port per
 * option string, and a trailing output port.
 */
using UnityEngine;
using System.Collections.Generic;
using XNode;

[System.Serializable]
public class OptionNode : XNode.Node
{
	[Input]
	public Nothing before;

	[HideInInspector]
	public bool isMin;

	[HideInInspector]
	public bool isActive;

	[HideInInspector]
	public string abstruct;

	/// <summary>
	/// dynamicPortList gives each list entry its own output port.
	/// </summary>
	[Output(dynamicPortList = true)]
	public List<string> optionList = new List<string>();

	[Output]
	public Nothing after;

	public class Anything
	{

	}
}
