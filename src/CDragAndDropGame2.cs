/*
 * Runs a drag-and-drop exercise where spawners hand out unlimited copies of item pictures. Each
 * copy must be dropped on the slots belonging to its item, while extra slots must stay empty.
 * After the background and help text are shown, the slot-picture callback starts KeepLoading.
 * KeepLoading gives each item a spawner whose id is its index, creates slots with that same id and
 * adds id -1 slots for the extra positions. CheckResult compares each slot's id with the id of the
 * item inside it, and the static _instance lets dragged items reach this manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class CDragAndDropGame2 : GameManager {
    private const string ICON = "icon";
    private const string SLOTS = "slots";
    private const string SLOT = "slot";
    private const string EXTRA = "extra";
    private const string ID = "id";
    /// <summary>
    /// Item ids start at 0, so this id never matches a spawned item.
    /// </summary>
    private const int EXTRASLOTID = -1;

    [SerializeField]
    private Image _background;
    [SerializeField]
    private TextMeshProUGUI _helpText;
    [SerializeField]
    private CDNDSpawner _spawnerPref;
    [SerializeField]
    private CDropZone2 _dropPref;

    private List<CDNDSpawner> _spawners;
    [SerializeField]
    private Transform[] _spawnersPositions;

    private List<CDropZone2> _slots;
    private bool _checked;

    /// <summary>
    /// Shared instance used by CSpawnedItem during drags; Awake keeps the first one and destroys
    /// the object of any later one.
    /// </summary>
    public static CDragAndDropGame2 _instance = null;

    protected override void Awake() {
    base.Awake();
    if (_instance == null)
      _instance = this;
    else if (_instance != this)
      Destroy(gameObject);
  }
    void Start() {
        _slots = new List<CDropZone2>();
    }

    /// <summary>
    /// Destroys every spawner and slot object, not only the list entries.
    /// </summary>
    private void ClearData() {
        if (_spawners != null) {
            for (int i = 0; i < _spawners.Count; ++i) {
                Destroy(_spawners[i].gameObject);
            }
            _spawners.Clear();
        }
        if (_slots != null) {
            for (int i = 0; i < _slots.Count; ++i) {
                Destroy(_slots[i].gameObject);
            }
            _slots.Clear();
        }
    }

    public override IEnumerator LoadDataCoroutine() {
        ClearData();

        _checked = false;
        if (_spawners == null) {
            _spawners = new List<CDNDSpawner>();
        }

        yield return GlobalValues.GetImage(_data.title, (Sprite aSprite) => {
            _background.sprite = aSprite;
        });
        // This runs after the yield, so it reads whatever sprite the callback set.
        _background.GetComponent<AspectRatioFitter>().aspectRatio = _background.sprite.rect.width / _background.sprite.rect.height;

        _helpText.text = _data.description;

        // This load is not awaited: the rest of the build happens in KeepLoading once the slot
        // picture arrives, after this coroutine has already finished.
        GlobalValues.GetImage(_data.slot, OnGetSlotSprite);


        yield return null;
    }

    void OnGetSlotSprite(Sprite aSlotSprite) {
        StartCoroutine(KeepLoading(aSlotSprite));
    }

    /// <summary>
    /// Builds spawners and slots one item per frame in data order, so tCount is both the item's
    /// index and its id. HelpScreen is shown only at the end.
    /// </summary>
    IEnumerator KeepLoading(Sprite tSlotSprite) {
        RectTransform tBGTransform = _background.transform as RectTransform;
        int tCount = 0;
        int tMaxScore = 0;

        _slots.Clear();
        foreach (CCourse.GameItem tObj in _data.items) {
            // The picture is loaded first, so that the spawner's first copy (made in its Start) has it.
            Sprite tSprite = null;
            yield return GlobalValues.GetImage(tObj.image, (Sprite aSprite) => {
                
                tSprite = aSprite;
            });
            // Create a new spawner
            CDNDSpawner tSpawner = Instantiate(_spawnerPref, _background.transform, false);
            tSpawner.sprite = tSprite;

            // The spawner passes this id to every copy it makes, and CheckResult matches it
            // against slot ids.
            tSpawner.SetId(tCount);
            Vector2 tPos = tObj.position;
            Debug.Log("Pos: " + tPos);
            // The spawner's own picture and placement wait for the title image, and its size comes
            // from that image.
            GlobalValues.GetImage(tObj.title, (Sprite aSprite) => {
                tSpawner.GetComponent<Image>().sprite = aSprite;
                CDragAndDropGame1.AnchorImageToParent(tSpawner.transform as RectTransform, _background.sprite, aSprite, tPos);
            });

            _spawners.Add(tSpawner);

            // Create each slot for the spawned element
            foreach (Vector2 tSlotPos in tObj.slots) {
                _slots.Add(CreateSlot(tSlotSprite, tSlotPos, tCount));
                tMaxScore++;
            }

            tCount++;
            yield return null;
        }

        // Create the slots without elements
        foreach (Vector2 tSlotPos in _data.extraSlots) {
            _slots.Add(CreateSlot(tSlotSprite, tSlotPos, EXTRASLOTID));
            tMaxScore++;
        }

        // The background's fitter is switched on only after all spawners and slots have been
        // anchored to it.
        tBGTransform.GetComponent<AspectRatioFitter>().enabled = true;
        SetMaxScore(tMaxScore);
        SetState(State.HelpScreen);
    }

    /// <summary>
    /// The slot sprite sets both the slot's look and its size, since AnchorImageToParent sizes the
    /// slot from it.
    /// </summary>
    private CDropZone2 CreateSlot(Sprite aSprite, Vector2 aPos, int pId) {
        CDropZone2 tSlot = Instantiate(_dropPref, _background.transform, false);
        tSlot.SetId(pId);
        tSlot.GetComponentInChildren<Image>().sprite = aSprite;
        CDragAndDropGame1.AnchorImageToParent(tSlot.transform as RectTransform, _background.sprite, aSprite, aPos);
        return tSlot;
    }

    /// <summary>
    /// Extra slots are right when empty. Item slots are right when their first child's id equals
    /// the slot id, and wrong when empty or holding another item. A wrong slot counts on every
    /// check; a right one scores once, as a retry if it was ever tried.
    /// </summary>
    public void CheckResult() {
        if (_checked)
            return;
        
        bool tCorrect = true;
        // Every slot is judged at each check, but scores only the first time it is right.
        for (int i = 0; i < _slots.Count; ++i) {
            int tSlotId = _slots[i].GetId();
            if (tSlotId == EXTRASLOTID) {
                if (_slots[i].transform.childCount > 0) {
                    // Object in an empty slot
                    RegisterWrongAnswer();
                    _slots[i].Tried();
                    tCorrect = false;
                } else if (!_slots[i].WasCorrect()) {
                    if (!_slots[i].HasTried()) {
                        RegisterRightAnswer();
                        _slots[i].SetCorrect();
                    } else {
                        RegisterRetryAnswer();
                        _slots[i].SetCorrect();
                    }
                }
            } else {
                if (_slots[i].transform.childCount > 0) {
                    if (tSlotId !=_slots[i].transform.GetChild(0).GetComponent<CSpawnedItem>().GetId()) {
                        RegisterWrongAnswer();
                        _slots[i].Tried();
                        tCorrect = false;
                    } else if (!_slots[i].WasCorrect()) {
                        if(!_slots[i].HasTried()) {
                            RegisterRightAnswer();
                            _slots[i].SetCorrect();
                        }
                        else {
                            RegisterRetryAnswer();
                            _slots[i].SetCorrect();
                        }
                    }
                } else {
                    // No object in the correct slot
                    RegisterWrongAnswer();
                    _slots[i].Tried();
                    tCorrect = false;
                }
            }
        }

        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(tCorrect);
        if (tCorrect) {
            _checked = true;
            // The end state is set only after _waitTimeBeforeStart has passed.
            GlobalValues.ExecuteAfterTime(() => { SetState(State.EndGame); }, _waitTimeBeforeStart);
        }
    }

    /// <summary>
    /// Called with false when a drag starts and with true when it ends. While off, items already in
    /// slots let the pointer through to the slots under them.
    /// </summary>
    public void SetRaycastTargets(bool pState) {
        for (int i = 0; i < _slots.Count; ++i) {
            if (_slots[i].transform.childCount > 0) {
                _slots[i].transform.GetChild(0).GetComponent<CanvasGroup>().blocksRaycasts = pState;
            }
        }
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
