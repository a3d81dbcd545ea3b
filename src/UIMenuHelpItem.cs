using UnityEngine;

/// <summary>
/// Calls ShowHelp with its widget and key when its button broadcasts OnSelect true.
/// </summary>
public class UIMenuHelpItem : MonoBehaviour {

	public string helpKey;

	public UIWidget widget;
	public UIMenuHelp menuHelp;

	void OnSelect(bool selected) {
		if (selected && menuHelp != null) {
			menuHelp.ShowHelp(widget, helpKey);
		}
	}
}
