/*
 * Contract for dialogs that can be shown, hidden, and asked whether they are visible.
 */
using UnityEngine;

public interface IDialog {
    void Show();
    void Hide();

    bool Visible();
}
