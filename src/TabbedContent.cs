/*
 * Arranges a set of tabs according to screen shape. In portrait, the tabs are stacked under a
 * title strip and only the selected tab is shown at full scale. In landscape or on a square
 * screen, the tabs sit side by side in equal columns. Each tab's content prefab from TabsConfig is
 * instantiated under its title button in Awake. In tab mode, an owner must call ApiUpdate every
 * frame to drive a small state machine. That state machine slides the selected tab down, grows a
 * neighbouring tab and then selects the next tab, wrapping to the first. SelectTab records the
 * start position and size that the animation later restores.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TabbedContent : MonoBehaviour
{
    [SerializeField]
    RectTransform _content;

    [SerializeField]
    TabsConfig _tabsConfig;

    [SerializeField]
    Tab[] _tabs;

    [SerializeField]
    RectTransform _titles;

    /// <summary>
    /// These entries must line up index for index with `_tabs` and `_tabsConfig.tabs`, and `_tabs`
    /// needs at least as many entries as the config.
    /// </summary>
    RectTransform[] _tabTransforms;

    [SerializeField]
    float _transitionTime = 0.2f;

    [SerializeField]
    float _waitScale = 0.8f;

    [SerializeField, ReadOnly]
    bool _tabMode;

    int _selected;

    /// <summary>
    /// This is the fraction of height where the title strip starts. With 0.935, the titles take the
    /// top 6.5% and the content takes the rest.
    /// </summary>
    [SerializeField, Range(0, 1)]
    float _titlesProp = 0.935f;


    /// <summary>
    /// This is the reference height divided by the screen height. Example: 1920 / 960 = 2 canvas
    /// units per screen pixel.
    /// </summary>
    float _verticalRatio;
    Canvas _canvas;
    CanvasScaler _canvasScaler;

    /// <summary>
    /// These fields hold the moving tab's resting position and size, taken in SelectTab and written
    /// back when an animation ends.
    /// </summary>
    Vector2 _startAnchoredPos;
    Vector2 _startSizeDelta;
    Vector2 _fromPos;
    Vector2 _target;
    RectTransform _movingTab;
    /// <summary>
    /// This neighbouring tab grows from `_waitScale` to full size during a transition.
    /// </summary>
    RectTransform _scalingTab;

    public Action<int> onChangeTab;
    Action _onTabMode;

    /// <summary>
    /// `_timeState` is the time spent in the current state and is reset to zero by every SetState
    /// call.
    /// </summary>
    State _state;
    float _timeState;

    private void Awake()
    {
        GetTabs();

        for (int i = 0; i < _tabsConfig.tabs.Length; i++)
        {
            // Each tab's content becomes a child of its title button's transform and keeps its
            // local layout values, because `false` is passed as the worldPositionStays argument.
            Instantiate(_tabsConfig.tabs[i].content, _tabs[i].title.transform, false);
        }
    }

    public void Start()
    {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        // The component is laid out once straight away, because the event only fires on later size
        // changes.
        OnScreenSizeChange();
    }

    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    void GetTabs()
    {
        _tabTransforms = new RectTransform[_tabsConfig.tabs.Length];        

        for (int t = 0; t < _tabsConfig.tabs.Length; t++)
        {
            RectTransform trans = _tabs[t].obj.GetComponent<RectTransform>();
            _tabTransforms[t] = trans;
        }
    }

    void SetState(State aState)
    {
        _state = aState;
        _timeState = 0;

        switch (_state)
        {
            case State.IDLE:
                break;
            case State.SAMPLING:
                _fromPos = CTouchInputControl.GetOneTouchPos();
                break;
            case State.DRAGGING:
                break;
            case State.RETURNING:
                _fromPos = _movingTab.anchoredPosition;
                break;
            case State.TRANSITION:
                _fromPos = _movingTab.anchoredPosition;
                // Screen.height times `_verticalRatio` equals the reference height. With a
                // reference height of 1920, the target lies 1920 canvas units below the start,
                // which moves the tab fully off the content.
                _target = _startAnchoredPos - Vector2.up*Screen.height*_verticalRatio;
                break;
        }
    }

    public void ApiUpdate()
    {
        // Nothing animates in side-by-side mode.
        if (_tabMode)
        {
            switch (_state)
            {
                case State.IDLE:
                    break;
                case State.TRANSITION:
                    if (_timeState <= _transitionTime)
                    {
                        // The proportion runs from 0 to 1. Example: a transition time of 0.2 and
                        // an elapsed time of 0.1 give 0.5, so the tab is halfway down and the
                        // scaling tab is at 0.9 when `_waitScale` is 0.8.
                        float prop = _timeState / _transitionTime;
                        _movingTab.anchoredPosition = Vector3.Lerp(_fromPos, _target, prop);
                        _scalingTab.localScale = Vector3.Lerp(Vector3.one * _waitScale, Vector3.one, prop);
                    }
                    else
                    {
                        // When time runs out, the tab snaps back to its recorded spot and size.
                        // The selection then advances, wrapping at the end: with three tabs, index
                        // 2 goes to 0.
                        _movingTab.anchoredPosition = _startAnchoredPos;
                        _movingTab.sizeDelta = _startSizeDelta;
                        _scalingTab.localScale = Vector3.one;

                        _selected++;

                        if (_selected >= _tabTransforms.Length)
                        {
                            _selected = 0;
                        }

                        SelectTab(_selected);

                        SetState(State.IDLE);
                        // The method returns here so that the timer is not advanced after SetState
                        // has reset it.
                        return;
                    }
                    break;
                case State.RETURNING:
                    if (_timeState <= _transitionTime)
                    {
                        _movingTab.anchoredPosition = Vector3.Lerp(_fromPos, _startAnchoredPos, _timeState / _transitionTime);
                    }
                    else
                    {
                        _movingTab.anchoredPosition = _startAnchoredPos;
                        _movingTab.sizeDelta = _startSizeDelta;
                        SetState(State.IDLE);
                        return;
                    }
                    break;
            }

            // The timer advances after the branches, so the first frame of each state uses a time
            // of zero.
            _timeState += Time.deltaTime;
        }
    }

    void OnScreenSizeChange()
    {
        if (_canvas == null)
        {
            // The canvas and scaler are looked up only once and then reused on later size changes.
            _canvas = GetComponentInParent<Canvas>();
            _canvasScaler = _canvas.GetComponent<CanvasScaler>();
        }

        _verticalRatio = _canvasScaler.referenceResolution.y / Screen.height;

        // Only a strictly taller-than-wide screen uses stacked tabs. A square screen gets columns.
        if (Screen.width < Screen.height) UseTabs();
        else UseLayoutGroup();
    }

    public void UseTabs()
    {
        _tabMode = true;

        _titles.gameObject.SetActive(true);
        _titles.anchorMin = Vector2.up * _titlesProp;
        _titles.anchorMax = Vector2.one;

        _content.anchorMin = Vector2.zero;
        _content.anchorMax = Vector2.right + Vector2.up * _titlesProp;

        if(_tabTransforms == null || _tabTransforms.Length == 0)
        {
            GetTabs();
        }

        for (int i = 0; i < _tabsConfig.tabs.Length; i++)
        {
            RectTransform trans = _tabTransforms[i];           

            // Every tab fills the whole content area. Sibling order decides which tab is drawn on
            // top.
            trans.anchorMin = Vector2.zero;
            trans.anchorMax = Vector2.one;
        }

        // The selection is applied one frame later through the coroutine rather than in the same
        // call.
        StartCoroutine(SetTabNextFrame(_selected));

        if (_onTabMode != null) _onTabMode();
    }

    public void UseLayoutGroup()
    {
        _titles.gameObject.SetActive(false);
        _content.anchorMin = Vector2.zero;
        _content.anchorMax = Vector2.one;

        if (_tabTransforms == null || _tabTransforms.Length == 0)
        {
            GetTabs();
        }


        // Example: with four tabs, prop is 0.25, so tab 2 spans x anchors 0.5 to 0.75 at full
        // height.
        float prop = 1f / _tabTransforms.Length;

        for (int i = 0; i < _tabTransforms.Length; i++)
        {
            RectTransform trans = _tabTransforms[i];
            trans.localScale = Vector3.one;
            // This restores the original draw order that SelectTab changes with SetAsLastSibling.
            trans.SetSiblingIndex(i);
            trans.anchorMax = Vector2.up + Vector2.right * prop * (i+1);
            trans.anchorMin = Vector2.right * prop * (i);
        }

        _tabMode = false;
    }

    /// <summary>
    /// Outside tab mode, this method only stores the index. In tab mode, every other tab gets the
    /// waiting scale and its normal sprite. The selected tab is drawn on top at full scale with its
    /// selected sprite, and its position and size are saved for the animations.
    /// </summary>
    public void SelectTab(int aTab)
    {
        _selected = aTab;

        if (_tabMode)
        {
            TabsConfig.Tab tab;
            for (int t = 0; t < _selected; t++)
            {
                _tabTransforms[t].localScale = Vector3.one * _waitScale;

                tab = _tabsConfig.tabs[t];
                _tabs[t].renderer.sprite = tab.normalSprite;
            }

            // The previous tab is chosen, or the next one when the first tab is selected. With a
            // single tab, neither branch runs and `_scalingTab` keeps its earlier value.
            if (_selected > 0)
            {
                _scalingTab = _tabTransforms[_selected - 1];
            }
            else if (_selected < _tabTransforms.Length - 1)
            {
                _scalingTab = _tabTransforms[_selected + 1];
            }

            // The scaling tab is moved to the end first, so the selected tab placed after it ends
            // up directly above it.
            _scalingTab.SetAsLastSibling();

            _movingTab = _tabTransforms[_selected];
            _movingTab.SetAsLastSibling();
            _movingTab.localScale = Vector3.one;

            _startAnchoredPos = _movingTab.anchoredPosition;
            _startSizeDelta = _movingTab.sizeDelta;

            tab = _tabsConfig.tabs[_selected];
            _tabs[_selected].renderer.sprite = tab.selectedSprite;

            for (int t = _selected + 1; t < _tabsConfig.tabs.Length; t++)
            {
                _tabTransforms[t].localScale = Vector3.one * _waitScale;

                tab = _tabsConfig.tabs[t];
                _tabs[t].renderer.sprite = tab.normalSprite;
            }

            // Listeners are told about a change only in tab mode.
            if (onChangeTab != null) onChangeTab(_selected);
        }
    }

    public void SwitchTo(int aTab)
    {
        // A transition always advances to the next index. The result equals `aTab` only when that
        // tab is next in order.
        if (_selected != aTab)
        {
            SwitchTabs();
        }
    }

    public void SwitchTabs()
    {
        SetState(State.TRANSITION);
    }

    private void GetTouchPos(out Vector2 aPos)
    {
        aPos = CTouchInputControl.GetOneTouchPos() * _verticalRatio;
    }

    IEnumerator SetTabNextFrame(int aTab)
    {
        yield return null;

        SelectTab(aTab);
    }

    public int GetTab()
    {
        return _selected;
    }

    public bool TabMode()
    {
        return _tabMode;
    }

    public void SetOnTabMode(Action aCallback)
    {
        _onTabMode = aCallback;
    }

    enum State
    {
        IDLE,
        SAMPLING,
        DRAGGING,
        RETURNING,
        TRANSITION,
    }

    /// <summary>
    /// `obj` is the tab body that gets anchored and animated, `title` hosts the instantiated
    /// content, and `renderer` shows the normal or selected sprite.
    /// </summary>
    [Serializable]
    public class Tab
    {
        public GameObject obj;
        public Button title;
        public Image renderer;
    }
}
