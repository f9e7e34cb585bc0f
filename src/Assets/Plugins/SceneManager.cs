/*
 * Keeps a back-stack of scene IDs with a parallel stack of info tables. LoadNewScene pushes onto
 * both stacks and loads the level. LoadOldScene pops the current entry and reloads the one beneath
 * it, or loads RootSceneID once the stack is empty.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using VelteVia;

public class SceneManager : SingletonMonoBehaviour<SceneManager>
{
	[SerializeField]
	GameObject oldScene;

	public string SceneInfoOldKey = "old_history";
	List<int> SceneIDHistory = new List<int>();
	List<Hashtable> SceneInfoHistory = new List<Hashtable>();

	public int RootSceneID = -1;

	/// <summary>
	/// Null when no scene has been pushed yet.
	/// </summary>
	public int? nowSceneID { get {
		return SceneIDHistory.Count > 0 ? SceneIDHistory.Last() : default(int?); } }
	/// <summary>
	/// On an empty info stack, appends an empty table and returns it instead of failing.
	/// </summary>
	public Hashtable nowSceneInfo { get {
		if (SceneInfoHistory.Count == 0) {
			SceneInfoHistory.Add (new Hashtable());
		}
		return SceneInfoHistory [SceneInfoHistory.Count - 1];
	}}

	void RemoveLastHistory() {
		SceneIDHistory.RemoveAt (SceneIDHistory.Count - 1);
		SceneInfoHistory.RemoveAt (SceneInfoHistory.Count - 1);
	}

	public bool HasHistory() {
		return SceneIDHistory.Count > 0;
	}

	public bool IsScene (int id) {
		return nowSceneID == id;
	}

	public bool IsCurrentSceneFromLoadOldScene() {
		return nowSceneInfo != null && nowSceneInfo [SceneInfoOldKey] != null;
	}

	public void LoadOldScene() {
		if (SceneIDHistory.Count > 0) { RemoveLastHistory (); }
		// Checked again after the pop: with history [2,5], the pop leaves [2] and scene 2 loads.
		if (SceneIDHistory.Count > 0) {
			var oldSceneInfo = SceneInfoHistory [SceneInfoHistory.Count - 1];
			LoadScene (SceneIDHistory [SceneIDHistory.Count - 1]);

			if (oldSceneInfo [SceneInfoOldKey] == null) {
				oldSceneInfo.Add(SceneInfoOldKey,true);
			}
		}
		else {
			if (RootSceneID == -1) { throw new System.Exception ("no old scene"); }
			LoadNewScene(RootSceneID);
		}
	}

	public void LoadNewSceneWithReplacing(int id, params object[] infoOrKeyValues) {
		if (HasHistory ()) { RemoveLastHistory (); }
		LoadNewScene (id, infoOrKeyValues);
	}

	/// <summary>
	/// A single argument is taken as the info table, or null if it is not a Hashtable. Otherwise
	/// the arguments are read as key, value pairs, so (3, "mode", 1) gives {mode: 1}, an odd count
	/// throws IndexOutOfRangeException, and a repeated key makes Hashtable.Add throw.
	/// </summary>
	public void LoadNewScene(int id, params object[] infoOrKeyValues) {
		var infoTable = new Hashtable();
		if (infoOrKeyValues.Length == 1) {
			// Info HashTable Style
			infoTable = infoOrKeyValues[0] as Hashtable;
		}
		else {
			// KeyValue Style
			for (int i = 0; i < infoOrKeyValues.Length; i += 2) {
				infoTable.Add (infoOrKeyValues[i], infoOrKeyValues[i+1]);
			}
		}

		SceneIDHistory.Add (id);
		SceneInfoHistory.Add (infoTable);
		LoadScene (id);
	}

	void LoadScene(int id) {
		Application.LoadLevel (id);
	}

	/// <summary>
	/// Lists newest first with a trailing comma: history [1,4,7] gives "[7,4,1,]".
	/// </summary>
	public string HistoryString () {
		string t = "[";
		SceneIDHistory.AsEnumerable().Reverse().ToList().ForEach ((int id) => {
			t = t + id.ToString() + ",";
		});
		t = t + "]";
		return t;
	}
}
