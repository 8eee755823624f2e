/*
 * One memory-game card: CardObject shows or hides its face, and the Collider2D answers hit tests.
 * SetData assigns the sprite and clears the match highlight. Init reparents the card at zero local
 * position and unit scale, then hides it.
 */
using UnityEngine;

public class MemoryCard: MonoBehaviour
{
    [SerializeField] SpriteRenderer _image;
    [SerializeField] GameObject _matchFront;

    MemoryManager.CardData _data;
    CardObject _cardObj;
    Collider2D _collider;

    void Awake()
    {
        _cardObj = GetComponent<CardObject>();
        _collider = GetComponent<Collider2D>();
    }

    public void SetData(MemoryManager.CardData aData)
    {
        _data = aData;
        _image.sprite = aData.image;
        _matchFront.SetActive(false);
    }

    public void Init(Transform aParent)
    {
        transform.SetParent(aParent);
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        // Hide is passed false here, while Flip passes true.
        _cardObj.Hide(false, null);
    }

    public MemoryManager.CardData GetData()
    {
        return _data;
    }

    public bool CursorInCard(Vector2 aPosition)
    {
        // OverlapPoint expects a world-space point.
        return _collider.OverlapPoint(aPosition);
    }

    public void Flip(bool aState)
    {
        if (aState)
        {
            _cardObj.Show(true, null);
        }
        else
        {
            _cardObj.Hide(true, null);
        }
    }

    public bool IsHidden()
    {
        return _cardObj.IsHidden();
    }

    public void SetMatch(bool aValue)
    {
        // Switches the match overlay on or off; SetData always clears it.
        _matchFront.SetActive(aValue);
    }
}
