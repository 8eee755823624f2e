/*
 * Runs a step-by-step tutorial. Each step sets two texts, an instruction line and an optional
 * screen orientation, then waits at least its minimum time for its trigger: a tap, a leftward
 * swipe or a screen rotation. Advancing fires an animator trigger and moves to the next step.
 * After the last step the object hides itself, records in SaveData that the tutorial was seen and,
 * unless isDeck is set, unpauses TTGame. Enabling the object restarts from the first step.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using System;

public class StartTutorial : MonoBehaviour
{
    public enum Trigger
    {
        PressAnywhere,
        SlideRightToLeft,
        Rotate,
    }
    [Serializable]
    public class TutorialStep
    {
        [TextArea]
        public string text1;
        [TextArea]
        public string text2;
        [TextArea]
        public string instructions;
        public float minTime;
        public Trigger trigger;
        public ScreenOrientation orientation;
    }

    [SerializeField]
    private TextMeshProUGUI _text1;
    [SerializeField]
    private TextMeshProUGUI _text2;
    [SerializeField]
    [HideInInspector]
    private TutorialStep[] _steps;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private string _startTrigger;
    [SerializeField]
    private string _advanceTrigger;
    [SerializeField]
    private TextMeshProUGUI _instructionsText;
    [SerializeField]
    private float _globalMinTime;
    [SerializeField]
    private float _minSwipeLength = 50;
    [SerializeField]
    private bool isDeck;


    private int _current;
    private Vector2 _swipe;
    private float _time;

    private void Start()
    {
        MobileEvents.AddOnScreenSizeChange(Rotation);
    }

    private void OnEnable()
    {
        _animator.SetTrigger(_startTrigger);
        _current = 0;
        ApplyStep();
    }

    /// <summary>
    /// _time counts only while steps remain and resets in ApplyStep, so each minTime is measured
    /// from when that step appeared. Rotate steps are handled by Rotation on a screen-size change,
    /// not here.
    /// </summary>
    private void Update()
    {
        if (_current < _steps.Length)
        {
            TutorialStep currentStep = _steps[_current];
            if (_time >= currentStep.minTime)
            {
                if (currentStep.trigger == Trigger.PressAnywhere)
                {
                    if (CTouchInputControl.GetOneTouchDown())
                    {
                        DoAdvance();
                    }
                }
                else if (currentStep.trigger == Trigger.SlideRightToLeft)
                {
                    Vector2 tSwipe = CTouchInputControl.GetSwipe();
                    // The swipe vector is latched only on the frame a swipe starts, and it is
                    // judged when the touch lifts.
                    if (CTouchInputControl.SwipeStarted())
                    {
                        _swipe = tSwipe;
                    }

                    if (CTouchInputControl.GetOneTouchUp())
                    {
                        // Squared length is divided by the squared screen width: a swipe of (-600,
                        // 50) on a 1000-pixel-wide screen gives 362500 / 1000000 ≈ 0.36, which
                        // must exceed _minSwipeLength, with the swipe mostly horizontal and
                        // leftward.
                        float length = _swipe.sqrMagnitude / (Screen.width * Screen.width);
                        if (Mathf.Abs(_swipe.x) > Mathf.Abs(_swipe.y) && _swipe.x < 0 && length > _minSwipeLength)
                        {
                            DoAdvance();
                        }
                    }
                }
            }
            _time += Time.deltaTime;
        }
    }

    public void Advance()
    {

        // Unlike the trigger checks, an outside call goes through GlobalValues.ExecuteNextFrame
        // instead of advancing at once.
        GlobalValues.ExecuteNextFrame(DoAdvance, 1);
    }

    private void DoAdvance()
    {
        _animator.SetTrigger(_advanceTrigger);
        _current++;
        // Clearing the swipe keeps a gesture from one step from counting in the next.
        _swipe = Vector2.zero;
        ApplyStep();
    }

    private void ApplyStep()
    {
        _time = 0;
        if (_current >= _steps.Length)
        {
            gameObject.SetActive(false);
            SaveData.Inst.ttGameTutorialSeen = true;
            SaveData.Save();
            if (!isDeck)
            {
                TTGame.Inst.IsPaused = false;
                TTGame.Inst.PauseAndResumePlayers(false);
            }
            return;
        }

        TutorialStep step = _steps[_current];
        // Raising minTime writes into the shared step object, so the raised value stays for later
        // runs.
        if (step.minTime < _globalMinTime)
        {
            step.minTime = _globalMinTime;
        }
        _text1.text = step.text1;
        _text2.text = step.text2;
        _instructionsText.text = step.instructions;

        // Any other orientation value leaves the current screen orientation unchanged.
        if(step.orientation == ScreenOrientation.AutoRotation)
        {
            GlobalValues.AutoRotate();
        }
        else if (step.orientation == ScreenOrientation.Landscape)
        {
            GlobalValues.Landscape();
        }
        else if (step.orientation == ScreenOrientation.Portrait)
        {
            GlobalValues.Portrait();
        }

    }

    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(Rotation);
    }

    private void Rotation()
    {
        if (_current < _steps.Length && _steps[_current].trigger == Trigger.Rotate)
        {
            DoAdvance();
        }
    }
}
