/*
 * Pool slot that builds its own card from a prefab in Start, stretches it to fill the slot,
 * removes its Drag component and shows CardData; cards from Id 5 up that the save has not unlocked
 * are hidden and deactivated. Clicks reach the handler only while Active, and a deck slot's Assign
 * calls Deselect and Deactivate on this slot, while a later reassignment calls Activate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TTPoolSlot : MonoBehaviour, IPointerClickHandler
{
    [System.NonSerialized]
    public TTDeckHandler Handler;

    public GameObject CardPrefab;
    [SerializeField]
    Image emptyCardImage;
    public int Id { get;internal set; }

    [System.NonSerialized]
    public bool Active = true;

    public TTCard card{
      get;private set;
    }

    private Color originalColor;

    public CardData.Card CardData{ 
      get;set;
    }

    // Use this for initialization
    void Start(){
      card = Instantiate(CardPrefab).GetComponent<TTCard>();
      card.transform.SetParent( this.transform,false );

      RectTransform cRect = card.GetComponent<RectTransform>();
      cRect.anchorMin = Vector3.zero;
      cRect.anchorMax = Vector3.one;
      cRect.offsetMin = Vector3.zero;
      cRect.offsetMax = Vector3.one;
      cRect.anchoredPosition = Vector2.zero;

      Destroy (card.GetComponent<Drag> ());

      card.SetData (CardData, false);
      emptyCardImage.sprite = CardData.image;

      //Checks the current user save data to see if the current card is unlocked
      //If not the card is hidden and deactivated
      if( Id >= 5 && !CGameSave.Inst.ttData.UnlockedCardIndex[CardData.id]){
        card.Hide(false);
        Deactivate();
      }

      card.SetBackground ();
    }

    internal void Deselect(){
      card.UnGlow ();
    }

    void IPointerClickHandler.OnPointerClick( PointerEventData eventData ){
      if( !Active )return;
      Handler.PoolSlotSelected (this);
    }

    internal void Select()
    {
      card.Glow ();
    }
  
    internal void Activate () {
      Active = true;
      // Moves the card back under this slot from whichever deck slot was holding it.
      card.transform.SetParent( this.transform,false );
    }
    
    internal void Deactivate () {
      Active = false;
    }

}
