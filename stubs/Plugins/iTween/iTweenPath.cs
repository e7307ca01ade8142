// Plug-in stand-in (replaces iTween's iTweenPath): a named list of path nodes placed in a scene, found by name while it is enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	private static readonly Dictionary<string, iTweenPath> Paths = new Dictionary<string, iTweenPath>();

	private void OnEnable()
	{
		if (!string.IsNullOrEmpty(pathName))
		{
			Paths[pathName.ToLower()] = this;
		}
	}

	private void OnDisable()
	{
		iTweenPath registered;
		if (!string.IsNullOrEmpty(pathName) && Paths.TryGetValue(pathName.ToLower(), out registered) && registered == this)
		{
			Paths.Remove(pathName.ToLower());
		}
	}

	/// <summary>
	/// The nodes of the enabled path with this name (case ignored), or null when there is none.
	/// </summary>
	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && Paths.TryGetValue(requestedName.ToLower(), out path) && path != null)
		{
			return path.nodes.ToArray();
		}

		Debug.Log("iTweenPath: no enabled path is named \"" + requestedName + "\".");
		return null;
	}
}
