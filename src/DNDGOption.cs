/*
 * Holds the index and image of one draggable option; SetContent discards its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DNDGOption : MonoBehaviour {
    public int Index;

    public Image Image;

    public void SetContent(string content) {
    }
}
