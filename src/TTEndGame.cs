/*
 * Drives the end-of-match screen. End shows the win, loss or final-boss sign and its matching
 * DoozyUI elements, and hides the retry button on a win. On a win it also picks island textures by
 * how far the beaten boss lies through the boss list. A first win spawns the gifted card and fades
 * the island in, while a repeat win shows the win-again text instead. PlayAgain restarts Game and
 * hides the screen, and GoBack and GoToDeck load other scenes.
 */
using System.Collections;using System.Linq;using DG.Tweening;using DG.Tweening.Core;using UnityEngine;using UnityEngine.UI;using TMPro;public class TTEndGame:MonoBehaviour{public TTGame Game;public TextMeshProUGUI WinText;
	public TextMeshProUGUI FinalText;public GameObject WinSign;public GameObject LoseSign;public GameObject FinalSign;
    public RectTransform CardHolder;
    /// <summary>
    /// currentIsland is set only on a win, to IslandTop or IslandFinal, and receives every island
    /// material change.
    /// </summary>
    public GameObject RetryButton;[SerializeField][TextArea]string winAgainString="<b>¡Buen trabajo!</b>\n¡Venciste al Rey nuevamente!";public Image IslandTop;public Image IslandFinal;public Sprite[] IslandVersions;Image currentIsland;
	/// <summary>
	/// All signs start hidden so only those End enables appear.
	/// </summary>
	public void Start(){WinSign.SetActive(false);LoseSign.SetActive(false);FinalSign.SetActive(false);}
	/// <summary>
	/// The island index is floor(bossIndex/totalBosses × IslandVersions.Length). For example, boss
	/// 2 of 5 with 4 versions gives floor(1.6)=1, so _SecondTex uses version 2. For boss 4 it gives
	/// 3, and the second index clamps to 4, equal to Length, so version 3 is reused. On unlock,
	/// _Alpha starts at 0 and rises to 1 over four seconds after a half-second delay. Otherwise the
	/// island shows at full alpha with its x position set to 0.
	/// </summary>
	IEnumerator StartCrossFade(){yield return new WaitForSeconds(0.5f);DOTween.To(()=>0f,(a)=>{currentIsland.material.SetFloat("_Alpha",a);},1f,4f);}public void End(bool win,BossData.Boss boss,int bossIndex,int totalBosses,bool unlock){LoseSign.SetActive(!win);DoozyUI.UIManager.ShowUiElement("TTEndGame");if(win){if(bossIndex>=totalBosses-1){WinSign.SetActive(false);FinalSign.SetActive(true);currentIsland=IslandFinal;DoozyUI.UIManager.ShowUiElement("EndGameFinal");}else{WinSign.SetActive(true);FinalSign.SetActive(false);currentIsland=IslandTop;DoozyUI.UIManager.ShowUiElement("EndGameVictory");}}else{DoozyUI.UIManager.ShowUiElement("EndGameDefeat");}DoozyUI.UIManager.ShowUiElement("EndGameButtons");RetryButton.SetActive(!win);if(win){float islandBossRatio=(float)bossIndex/totalBosses;int index=Mathf.FloorToInt(islandBossRatio*IslandVersions.Length);int secondIndex=Mathf.Clamp(index+1,0,IslandVersions.Length);currentIsland.material.SetTexture("_MainTex",IslandVersions[index].texture);if(secondIndex<IslandVersions.Length){currentIsland.material.SetTexture("_SecondTex",IslandVersions[secondIndex].texture);}else{currentIsland.material.SetTexture("_SecondTex",IslandVersions[index].texture);}if(unlock){var cardObj=Instantiate(Game.CardPrefab);var card=cardObj.GetComponent<TTCard>();var cardRectTransform=card.GetComponent<RectTransform>();cardRectTransform.anchorMin=Vector3.zero;cardRectTransform.anchorMax=Vector3.one;cardRectTransform.offsetMin=Vector3.zero;cardRectTransform.offsetMax=Vector3.one;card.SetData(Game.CardData.pool.First(c=>c.id==boss.cardGift),true);card.transform.SetParent(CardHolder,false);card.GetComponent<Canvas>().sortingOrder=13;card.GetComponentInChildren<Drag>().enabled=false;currentIsland.material.SetFloat("_Alpha",0);StartCoroutine(StartCrossFade());}else{WinText.text=winAgainString;FinalText.text=winAgainString;CardHolder.gameObject.SetActive(false);currentIsland.material.SetFloat("_Alpha",1);currentIsland.rectTransform.position=new Vector3(0,currentIsland.rectTransform.position.y,currentIsland.rectTransform.position.z);}}}public void PlayAgain(){Game.Restart();DoozyUI.UIManager.HideUiElement("TTEndGame");DoozyUI.UIManager.HideUiElement("EndGameVictory");DoozyUI.UIManager.HideUiElement("EndGameDefeat");DoozyUI.UIManager.HideUiElement("EndGameButtons");DoozyUI.UIManager.HideUiElement("TTEndGame");}public void GoBack(){LoadingScreen.Load(GlobalValues.GameMapScene,true);}public void GoToDeck(){LoadingScreen.Load(GlobalValues.DeckScene,true);}}
