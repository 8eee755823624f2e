/*
 * A slot that a Drag can snap into. It holds at most one Drag, tests its world-space overlap with
 * a Drag, and colors its Image green or red.
 */
using UnityEngine;

public class Drop : MonoBehaviour {
    Drag currentDrag;
    Vector3[] corners = new Vector3[4];

    public Drag CurrentDrag {
        get { return currentDrag; }
    }
    
    /// <summary>
    /// Snaps the Drag to this slot's position and records this slot on the Drag as its last drop.
    /// </summary>
    public void SetDrag(Drag drag) {
        currentDrag = drag;
        drag.transform.position = transform.position;
        drag.LastDrop = this;
    }

    public void ClearDrag() {
        currentDrag = null;
    }

    Vector3 absVector(Vector3 vec) {
        return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
    }
    /// <summary>
    /// Builds 2D rects from world corners, which come in the order bottom-left, top-left,
    /// top-right, bottom-right. So corners[3] - corners[1] spans the width and minus the height,
    /// and abs turns that into the size. The shared corners array is read into a before it is
    /// overwritten, and z plays no part.
    /// </summary>
    public bool CheckClose(Drag drag) {
        var rect1 = drag.GetComponent<RectTransform>();
        rect1.GetWorldCorners(corners);
        Rect a = new Rect(corners[0], absVector(corners[3] - corners[1]));

        var rect2 = GetComponent<RectTransform>();
        rect2.GetWorldCorners(corners);
        Rect b = new Rect(corners[0], absVector(corners[3] - corners[1]));
        return a.Overlaps(b);
    }


    public bool Available {
        get { return currentDrag == null; }
    }

    public void MarkCorrect() {
        GetComponent<UnityEngine.UI.Image>().color = Color.green;
    }
    public void MarkIncorrect() {
        GetComponent<UnityEngine.UI.Image>().color = Color.red;
    }
}
