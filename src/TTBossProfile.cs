/*
 * Shows one boss in the boss selector and decides whether it can be played. SetData fills the
 * picture and name and compares the boss's index with the saved unlocked-boss index: the particle
 * stays only on the boss equal to it, and later bosses are greyed out and locked. OnPlayClick
 * either shows a three-second message or forwards the index to Handler, which must be assigned
 * before any click.
 */
using System;using System.Collections;using System.Collections.Generic;using System.Linq;using UnityEngine;using UnityEngine.SceneManagement;using UnityEngine.UI;using TMPro;public class TTBossProfile:MonoBehaviour{[NonSerialized]public TTBossSelectorHandler Handler;[SerializeField][TextArea]string lockedString="¡Debes ganarle al jefe anterior!";[SerializeField][TextArea]string cantPlayString="¡Tu mazo debe contener 5 cartas!";public DoozyUI.UIElement cantPlay;public TextMeshProUGUI Name;
	 public Image ProfilePicture;
	 int index;[SerializeField]Color lockedColor;[SerializeField]TextMeshProUGUI notificationText;[SerializeField]GameObject nameLabel;[SerializeField]GameObject particle;
	 bool locked;private void Start(){}public void SetData(BossData.Boss data,int index){ProfilePicture.sprite=data.profile;Name.text=data.name;this.index=index;if(index!=CGameSave.Inst.ttData.UnlockedBoss){particle.SetActive(false);}if(index>CGameSave.Inst.ttData.UnlockedBoss){SetLocked();}else{this.locked=false;}}private void SetLocked(){locked=true;ProfilePicture.color=lockedColor;nameLabel.SetActive(false);}
	 /// <summary>
	 /// A message already showing is not restarted, so repeated clicks do not stack coroutines.
	 /// </summary>
	 IEnumerator showCantPlay(string text){notificationText.text=text;cantPlay.Show(false);yield return new WaitForSeconds(3f);cantPlay.Hide(false);}public void OnPlayClick(){if(locked){if(!cantPlay.isVisible){StartCoroutine(showCantPlay(lockedString));}}else{
	 	// The deck check runs one frame later and counts only nonzero slots, so a deck of
	 	// {3,0,7,1,9,4} counts 5 and passes.
	 	GlobalValues.ExecuteNextFrame(()=>{if(CGameSave.Inst.ttData.Deck.Count(a=>a!=0)>=5){Handler.OnPlayClick(index);}else if(!cantPlay.isVisible){StartCoroutine(showCantPlay(cantPlayString));}});}}}
