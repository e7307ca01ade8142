/*
 * Drives a VIDE dialogue on the same GameObject and reports its progress. BeginDialogue assigns
 * the named dialogue, starts it and shows the first node, and NextStep advances one node at a
 * time. Three virtual hooks raise the matching events, and subclasses extend them by overriding
 * and calling base.
 */
using System;

namespace SellaRo.Assets.Scripts.Client.Common
{
    [UnityEngine.RequireComponent(typeof(VIDE_Assign))]
    [UnityEngine.RequireComponent(typeof(VIDE_Data))]
    public abstract class DialogueManagerBase : UnityEngine.MonoBehaviour
    {
        public event Action<string> DialogueStartedHandler;
        public event Action<VIDE_Data.NodeData> DialogNodeHandler;
        public event Action DialogueFinishedHandler;

        public void BeginDialogue(string dialogName)
        {
            VIDE_Assign assigned = GetComponent<VIDE_Assign>();
            // An unknown name skips the start event and fires only the finished event, so
            // listeners waiting for the end still carry on.
            if (assigned.HasDialogue(dialogName))
            {
                assigned.AssignNew(dialogName);

                var nodeData = GetComponent<VIDE_Data>().BeginDialogue(assigned);
                DialogueStarted(dialogName);
                ProceedToDialogueNode(nodeData);
            }
            else if (DialogueFinishedHandler != null)
            {
                DialogueFinishedHandler();
            }
        }

        //returns a bool that tells wether we are at the end of the dialogue or not
        public bool NextStep()
        {
            var nodeData = GetComponent<VIDE_Data>().Next();
            // The node is shown before the end check, so the last node is displayed and the finish
            // runs in the same call.
            ProceedToDialogueNode(nodeData);
            if (nodeData.isEnd == true)
            {
                GetComponent<VIDE_Data>().EndDialogue();
                DialogueFinished();
                return true;
            }

            return false;
        }

        protected virtual void DialogueStarted(string dialogueName)
        {
            if (DialogueStartedHandler != null)
            {
                DialogueStartedHandler.Invoke(dialogueName);
            }
        }

        protected virtual void ProceedToDialogueNode(VIDE_Data.NodeData nodeData)
        {
            if (DialogNodeHandler != null)
            {
                DialogNodeHandler(nodeData);
            }
        }

        protected virtual void DialogueFinished()
        {
            if (DialogueFinishedHandler != null)
            {
                DialogueFinishedHandler();
            }
        }
    }
}
