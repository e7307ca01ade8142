// Plug-in stand-in (replaces VIDE dialogue's VIDE_Data): walks the nodes of the assigned dialogue, read from Resources/Dialogues/<name>: a line `[speaker]` or `[speaker|extra data]` starts a node, each following line is one of its comments.
using System;
using System.Collections.Generic;
using UnityEngine;

public class VIDE_Data : MonoBehaviour
{
	/// <summary>
	/// What the dialogue shows now: the node's speaker tag, its extra data, its comments and the
	/// one being shown. isEnd turns true when Next is called past the last comment.
	/// </summary>
	public class NodeData
	{
		public bool isEnd;
		public string tag = "";
		public string extraData = "";
		public string[] npcComment = new string[0];
		public int npcCommentIndex;
	}

	private List<NodeData> _nodes;
	private int _nodeIndex;
	private NodeData _current;

	public NodeData BeginDialogue(VIDE_Assign assigned)
	{
		string dialogueName = assigned.assignedDialogue;
		TextAsset file = Resources.Load<TextAsset>(VIDE_Assign.DialogueFolder + dialogueName);
		if (file == null)
		{
			Debug.LogError("VIDE_Data: no dialogue file for \"" + dialogueName + "\".");
			_nodes = new List<NodeData> { new NodeData { npcComment = new[] { "" }, isEnd = true } };
		}
		else
		{
			_nodes = Parse(file.text);
		}

		_nodeIndex = 0;
		_current = _nodes[0];
		return _current;
	}

	/// <summary>
	/// The next comment of the node, else the first comment of the next node, else the same
	/// node marked as the end.
	/// </summary>
	public NodeData Next()
	{
		if (_current == null)
		{
			return null;
		}

		if (_current.npcCommentIndex < _current.npcComment.Length - 1)
		{
			_current.npcCommentIndex++;
		}
		else if (_nodeIndex < _nodes.Count - 1)
		{
			_nodeIndex++;
			_current = _nodes[_nodeIndex];
			_current.npcCommentIndex = 0;
		}
		else
		{
			_current.isEnd = true;
		}
		return _current;
	}

	public void EndDialogue()
	{
		_nodes = null;
		_current = null;
		_nodeIndex = 0;
	}

	private static List<NodeData> Parse(string text)
	{
		List<NodeData> nodes = new List<NodeData>();
		NodeData node = null;
		List<string> comments = new List<string>();

		string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
		foreach (string raw in lines)
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				Close(nodes, node, comments);
				string[] parts = line.Substring(1, line.Length - 2).Split(new[] { '|' }, 2);
				node = new NodeData { tag = parts[0].Trim(), extraData = parts.Length > 1 ? parts[1].Trim() : "" };
				continue;
			}

			if (node == null)
			{
				node = new NodeData();
			}
			comments.Add(line.Replace("\\n", "\n"));
		}
		Close(nodes, node, comments);

		if (nodes.Count == 0)
		{
			nodes.Add(new NodeData { npcComment = new[] { "" } });
		}
		return nodes;
	}

	private static void Close(List<NodeData> nodes, NodeData node, List<string> comments)
	{
		if (node == null)
		{
			return;
		}

		node.npcComment = comments.Count > 0 ? comments.ToArray() : new[] { "" };
		nodes.Add(node);
		comments.Clear();
	}
}
