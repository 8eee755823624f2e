/*
 * Runs a drag-and-drop exercise in which each listed item must be dragged onto its own slot over a
 * background picture. LoadDataCoroutine loads the background, slot and item pictures and creates
 * one draggable option per item. When a slot picture is named, it also creates a drop zone placed
 * by AnchorImageToParent. It then sets the maximum score to the item count and shows the help
 * screen. CheckState grades every option each time it runs and ends the game once all of them are
 * in their targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CDragAndDropGame1 : GameManager {
    [SerializeField]
    private Transform _optionsRoot;
    [SerializeField]
    private CTargetedDraggable _optionPref;
    [SerializeField]
    private CDropZone _dropPref;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private TextMeshProUGUI _helpText;
    [SerializeField]
    private bool _useLabel;

    /// <summary>
    /// These lists are kept between loads and emptied by ClearData, so a reload reuses them.
    /// </summary>
    private List<CTargetedDraggable> _items;
    private List<CDropZone> _dropzones;
    /// <summary>
    /// Turns true after a fully correct check, and from then on CheckState does nothing.
    /// </summary>
    private bool _checked;


    private void ClearData() {
        if (_items != null) {
            foreach (CTargetedDraggable tOption in _items) {
                tOption.Clear();
            }
            _items.Clear();
        }
        if (_dropzones != null) {
            _dropzones.Clear();
        }
    }

    public override IEnumerator LoadDataCoroutine() {
        ClearData();

        _checked = false;
        if (_items == null) {
            _items = new List<CTargetedDraggable>();
        }
        if (_dropzones == null) {
            _dropzones = new List<CDropZone>();
        }

        Sprite tDefaultSprite = null;
        // The white image is used whenever the background, slot or item picture comes back null.
        yield return GlobalValues.GetImage("Default/whiteimage.png", (Sprite aSprite) => { tDefaultSprite = aSprite; });

        yield return GlobalValues.GetImage(_data.title, (Sprite aSprite) => {
            if (aSprite == null)
                _background.sprite = tDefaultSprite;
            else
                _background.sprite = aSprite;
            // The aspect ratio comes from the sprite's pixel size; for example, 1600 by 900 gives
            // about 1.78, so the fitter keeps the picture's shape.
            _background.GetComponent<AspectRatioFitter>().aspectRatio = _background.sprite.rect.width / _background.sprite.rect.height;
        });

        RectTransform tBGTransform = _background.transform as RectTransform;

        _helpText.text = _data.description;

        Sprite tSlotSprite = null;
        yield return GlobalValues.GetImage(_data.slot, (Sprite aSprite) => {
            if (aSprite == null) {
                tSlotSprite = tDefaultSprite;
            }
            else {
                tSlotSprite = aSprite;
            }
        });

        foreach (CCourse.GameItem tObj in _data.items) {
            // Create a new option and its drop slot
            CTargetedDraggable tItem = Instantiate(_optionPref, _optionsRoot, false);
            CDropZone tDrop = null;
            // Drop zones are made only when a slot picture is named; otherwise tDrop stays null
            // and is handed to SetData as null.
            if (_data.slot != null && _data.slot.Trim() != string.Empty) {
                tDrop = Instantiate(_dropPref, _background.transform, false);
                tDrop.GetComponentInChildren<Image>().sprite = tSlotSprite;
                RectTransform tDropTransform = tDrop.transform as RectTransform;
                Vector2 tPos = new Vector2(tObj.position.x, tObj.position.y);
                AnchorImageToParent(tDropTransform, _background.sprite, tSlotSprite, tPos);

                _dropzones.Add(tDrop);
            }
            
            // This load is not awaited, so SetData runs whenever the picture arrives. The size
            // scales the sprite by the background's on-screen factor: a 200-pixel sprite on a
            // 1000-pixel background shown 500 wide becomes 100 wide.
            GlobalValues.GetImage(tObj.image, (Sprite aSprite) => {
                if (aSprite == null)
                    aSprite = tDefaultSprite;
                tItem.gameObject.name += " - " + aSprite.name;
                Vector2 tSize = new Vector2((aSprite.rect.width / _background.sprite.rect.width) * tBGTransform.rect.width,
                    (aSprite.rect.height / _background.sprite.rect.height) * tBGTransform.rect.height);
                tItem.SetData(tDrop, aSprite, tSize);
            });
            if (_useLabel) {
                tItem.GetComponent<CDraggable>().SetLabelText(tObj.text);
            }
            // Putting each new option at a random index among its siblings shuffles the order in
            // which options are shown.
            tItem.transform.SetSiblingIndex(Random.Range(0, _optionsRoot.childCount));
            _items.Add(tItem);
            // One option is created per frame.
            yield return null;
        }

        SetMaxScore(_items.Count);
        SetState(State.HelpScreen);
    }


    /// <summary>
    /// Turns a pixel position on the parent picture, measured from its top-left corner, into
    /// anchors that centre the child there at its relative size. Example: a 1000 by 500 parent, a
    /// 100 by 50 child and position (200, 100) give centre (0.2, 0.8) and size (0.1, 0.1). The
    /// anchors then run from (0.15, 0.75) to (0.25, 0.85).
    /// </summary>
    public static void AnchorImageToParent(RectTransform aChild, Sprite aImageParent, Sprite aImageChild, Vector2 aPos) {
        // Position
        aPos.x /= aImageParent.rect.width;
        // Y is flipped because anchors count upward from the bottom edge.
        aPos.y = (aImageParent.rect.height - aPos.y) / aImageParent.rect.height;
        Vector2 tImgSize = new Vector2(aImageChild.rect.width / aImageParent.rect.width,
            aImageChild.rect.height / aImageParent.rect.height);
        aChild.anchorMax = aPos + tImgSize * 0.5f;
        aChild.anchorMin = aPos - tImgSize * 0.5f;
        // Zero offsets make the rect exactly fill the anchor box.
        aChild.offsetMax = Vector2.zero;
        aChild.offsetMin = Vector2.zero;
    }


    /// <summary>
    /// An option outside its target counts as wrong and is marked tried on every check. An option
    /// in its target scores only once: as a retry if it was ever tried, otherwise as a right
    /// answer.
    /// </summary>
    public void CheckState() {
        if (_checked)
            return;

        bool tCorrect = true;
        for (int i = 0; i < _items.Count; ++i) {
            CTargetedDraggable tItem = _items[i];
            ShakeImageUI tShaker = tItem.GetComponent<ShakeImageUI>();

            if (!tItem.IsInTarget()) {
                // Wrong
                tCorrect = false;
                RegisterWrongAnswer();
                tItem.Tried();
                tShaker.StartFeedback(true, true);
            }
            else {
                // In target
                tShaker.StartFeedback(false, true, true);
                if (!tItem.WasCorrect()) {
                    // First correct
                    if (tItem.HasTried())
                        RegisterRetryAnswer();
                    else
                        RegisterRightAnswer();
                    tItem.SetCorrect();
                }

            }
        }

        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(tCorrect);
        if (tCorrect) {
            _checked = true;
            // The end state is set only after _waitTimeBeforeStart has passed, not at once.
            GlobalValues.ExecuteAfterTime(() => { SetState(State.EndGame); }, _waitTimeBeforeStart);
        }
    }

    /// <summary>
    /// Membership is decided by comparing references against this round's zones.
    /// </summary>
    public bool IsDropZone(CDropZone aDropZone) {
        for (int i = 0; i < _dropzones.Count; i++) {
            if (_dropzones[i] == aDropZone) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A game in the Start state moves straight to Playing; every other state goes to the base
    /// update.
    /// </summary>
    protected override void Update() {
        if (_state == State.Start) {
            SetState(State.Playing);
        } else {
            base.Update();
        }
    }
}
