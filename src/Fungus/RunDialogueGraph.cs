/*
 * Fungus command that plays a copy of a dialogue graph asset through the scene's SayDialog and
 * MenuDialog. OnEnter clones the asset, then ProcessGraph asks the copy for its next node. A
 * dialogue node is spoken and, when it finishes, the graph is stepped again with -1. An option
 * node fills the menu, and each choice steps the graph with its own index. Any other node type, or
 * a missing asset or dialog, calls Continue, so the Fungus flow moves on only when the graph
 * stops.
 */
using DialogueEditor;
using UnityEngine;

namespace Fungus
{
    [CommandInfo("Dialogue Graph", 
                 "Run Graph", 
                 "Executes a Visual Dialogue Graph using Fungus dialogs.")]
    [AddComponentMenu("")]
    public class RunDialogueGraph : Command
    {
        [Tooltip("The Dialogue Graph asset to play")]
        public DialogueGraph graphAsset;

        /// <summary>
        /// Per-run copy made in OnEnter, so stepping the graph does not work on the shared asset.
        /// After each Next call the handlers read dialogueInfo and optionInfo from it.
        /// </summary>
        private DialogueGraph runtimeGraph;

        public override void OnEnter()
        {
            if (graphAsset == null)
            {
                Continue();
                return;
            }

            runtimeGraph = Instantiate(graphAsset);

            // -1 is passed when there is no choice to report, both here and after a dialogue line.
            // Option callbacks pass the chosen index instead.
            ProcessGraph(-1);
        }
        
        private void ProcessGraph(int inputIndex)
        {
            if (runtimeGraph == null)
            {
                Continue();
                return;
            }

            // Next advances the graph and reports the type of node reached. The handlers then read
            // that node's data.
            DialogueGraph.DataType next = runtimeGraph.Next(inputIndex);

            if (next == DialogueGraph.DataType.Dialogue)
            {
                HandleDialogue();
            }
            else if (next == DialogueGraph.DataType.Option)
            {
                HandleOption();
            }
            else
            {
                Continue();
            }
        }

        private void HandleDialogue()
        {
            SayDialog sayDialog = SayDialog.GetSayDialog();
            if (sayDialog != null)
            {
                // We use the Say method to display text and wait for input
                sayDialog.SetActive(true);
                sayDialog.SetCharacterImage(runtimeGraph.dialogueInfo.sprite);
                sayDialog.NameText = runtimeGraph.dialogueInfo.name;
                // The completion callback re-enters ProcessGraph, so consecutive dialogue nodes
                // are played one Say at a time, each after the previous line ends.
                sayDialog.Say(runtimeGraph.dialogueInfo.context, 
                              true, true, true, true, false, null, 
                              () => { ProcessGraph(-1); });
            }
            else
            {
                Debug.LogWarning("RunDialogueGraph: No active SayDialog found.");
                Continue();
            }
        }

        private void HandleOption()
        {
            MenuDialog menuDialog = MenuDialog.GetMenuDialog();
            if (menuDialog != null)
            {
                menuDialog.SetActive(true);
                // Removes options left from an earlier menu before the new ones are added.
                menuDialog.Clear();

                if (runtimeGraph.optionInfo != null)
                {
                    for (int i = 0; i < runtimeGraph.optionInfo.Count; i++)
                    {
                        int optionIndex = i; // Closure capture
                        menuDialog.AddOption(runtimeGraph.optionInfo[i], () => {
                            menuDialog.Clear();
                            menuDialog.SetActive(false);
                            
                            SayDialog sayDialog = SayDialog.GetSayDialog();
                            if (sayDialog != null)
                            {
                                sayDialog.FadeWhenDone = true;
                            }
                            
                            // The captured index tells the graph which branch to follow; for
                            // example, 1 means the second listed option.
                            ProcessGraph(optionIndex);
                        });
                    }
                }
            }
            else
            {
                Debug.LogWarning("RunDialogueGraph: No active MenuDialog found.");
                Continue();
            }
        }

        /// <summary>
        /// Text shown for this command in the Fungus editor: the asset name, or an error message
        /// when no asset is set.
        /// </summary>
        public override string GetSummary()
        {
            if (graphAsset == null)
            {
                return "Error: No graph selected";
            }
            return graphAsset.name;
        }

        /// <summary>
        /// Fixed pink tint for this command's button in the editor.
        /// </summary>
        public override Color GetButtonColor()
        {
            return new Color32(235, 191, 221, 255);
        }
    }
}
