using UnityEngine;

/// <summary>
/// A cell of the card game's board, on the same object as its Drop. Neighbours: 0 up, 1 right, 2 down, 3 left.
/// </summary>
public class BoardSlot : MonoBehaviour
{
    public BoardSlot[] Adyacent = new BoardSlot[4];

    // The card placed on this cell, or null.
    public TTCard Card
    {
        get
        {
            Drag tDrag = GetComponent<Drop>().CurrentDrag;
            return tDrag != null ? tDrag.GetComponent<TTCard>() : null;
        }
    }
}
