/*
 * Deck slot that reports clicks to its handler and holds one card taken from a pool slot, moving
 * that card's visual under its own transform.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TTDeckSlot : MonoBehaviour, IPointerClickHandler {

  [System.NonSerialized]
  public TTDeckHandler Handler;

  internal int Index;
  [System.NonSerialized]
  public TTPoolSlot AssignedPoolSlot;

  private Animator anim;

  private void Awake(){
    anim = GetComponent<Animator> ();
  }

  void IPointerClickHandler.OnPointerClick(PointerEventData eventData){
    Handler.SlotSelected (this);
  }

  internal void Assign( TTPoolSlot selectedPoolCard ){

    //If a card is already assigned, return it to its pool slot
    if( AssignedPoolSlot != null ){
      AssignedPoolSlot.Activate();
    }

    selectedPoolCard.Deselect();
    selectedPoolCard.Deactivate();

    AssignedPoolSlot = selectedPoolCard;
    // Reparenting with worldPositionStays false keeps the card's local layout so it fits this
    // slot; the pool slot keeps its card reference, which lets Activate take it back later.
    AssignedPoolSlot.card.transform.SetParent( this.transform,false );
  }

  public void Shake( bool aBool ){
    if( aBool ){
      anim.SetTrigger( "shake" );
    }else{
      anim.SetTrigger( "reset" );
    }
  }
}
