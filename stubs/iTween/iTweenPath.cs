// Stand-in for iTween's path component iTweenPath: a named list of nodes (world positions), put in
// a registry by Awake so that iTween.GetPath-style lookups find it by name.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	private static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	// Public: the game calls it by hand so the path is registered before it reads it.
	public void Awake()
	{
		if (!string.IsNullOrEmpty(pathName))
		{
			paths[pathName] = this;
		}
	}

	// The nodes of the registered path of that name, or null if none is registered.
	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName, out path) && path != null)
		{
			return path.nodes.ToArray();
		}
		return null;
	}
}
