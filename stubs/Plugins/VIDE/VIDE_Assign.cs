// Plug-in stand-in (replaces VIDE dialogue's VIDE_Assign): names the dialogue a VIDE_Data component will run, one of the files under Resources/Dialogues.
using System.Collections.Generic;
using UnityEngine;

public class VIDE_Assign : MonoBehaviour
{
	internal const string DialogueFolder = "Dialogues/";

	public string assignedDialogue = "";

	private readonly Dictionary<string, bool> _known = new Dictionary<string, bool>();

	/// <summary>
	/// Forgets the assigned dialogue and what was learnt about the dialogue files.
	/// </summary>
	public void Initialize()
	{
		assignedDialogue = "";
		_known.Clear();
	}

	/// <summary>
	/// Whether a dialogue file of this name is under Resources/Dialogues.
	/// </summary>
	public bool HasDialogue(string dialogueName)
	{
		if (string.IsNullOrEmpty(dialogueName))
		{
			return false;
		}

		bool found;
		if (!_known.TryGetValue(dialogueName, out found))
		{
			found = Resources.Load<TextAsset>(DialogueFolder + dialogueName) != null;
			_known[dialogueName] = found;
		}
		return found;
	}

	public void AssignNew(string dialogueName)
	{
		assignedDialogue = dialogueName;
	}
}
