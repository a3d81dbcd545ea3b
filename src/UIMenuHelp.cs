/*
 * Moves a help widget to the target widget's height, keeping its own x, and sets its localized
 * text. ShowHelp enables the component for one LateUpdate, which repositions the widget and then
 * disables it again.
 */
using UnityEngine;

public class UIMenuHelp : MonoBehaviour {

    public UIWidget helpWidget;

    protected UIWidget targetWidget;
    public UILabel helpLabel;
    public Vector3 displacement;

    public void ShowHelp(UIWidget widget, string textKey) {
        targetWidget = widget;
        enabled = true;

        if (helpLabel != null) {
            helpLabel.text = Localization.Get(textKey);
        }
    }

    void LateUpdate() {
        if (helpWidget != null && targetWidget != null) {
            Vector3 newPosition = targetWidget.worldCenter;

            newPosition.x = helpWidget.worldCenter.x;
            helpWidget.transform.position = newPosition;
        }

        enabled = false;
    }
}
