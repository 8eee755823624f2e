/*
 * Shows a loading overlay for login and content downloads and reports download progress on a fill
 * bar. GetCourses, DownloadAllImages and DownloadUnitImages each disable screen sleep and set
 * runInBackground. They restore both in the completion callback before running the caller's
 * action. Size callbacks store _progressTotal, and each OnProgress call advances _state to fill
 * the bar. Login sets _tryingToLogin, which Update uses to time the attempt: it reveals a stop
 * button and later gives up through StopLoggingIn. ShowLoading hides the bar, so UseFillBar must
 * be called after it.
 */
using DoozyUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using TMPro;
// este componente carga los cursos y las unidades a descargar, ademas de mostrar mensaje de login
public class CLoadContent : MonoBehaviour
{
    public static CLoadContent Inst { get; private set; }
    /// <summary>
    /// Multiplied by the item count in DownloadAllImages to get the logged wait time; 12 items give
    /// 60 seconds.
    /// </summary>
    const float MAX_DOWNLOAD_TIME = 5f;
    const float MAX_RAW_TIME = 5f;

    /// <summary>
    /// Compared against _loginTimer in Update while a login is in progress.
    /// </summary>
    [SerializeField]
    float _showStopButtonTime = 10f;
    [SerializeField]
    float _stopLoggingInTime = 15f;
    [SerializeField, TextArea]
    string _loggingMessage = "Iniciando sesión";
    [SerializeField, TextArea]
    string _downloadingCoursesMsg = "Descargando cursos";
    [SerializeField, TextArea]
    string _downloadingSingleCourseMsg = "Descargando curso";
    [SerializeField, TextArea]
    string _downloadingImgMsg = "Descargando contenidos";
    [SerializeField, TextArea]
    string _wrongCredentialsMsg = "La combinación usuario/contraseña no es correcta";
    [SerializeField, TextArea]
    string _invalidRequestMsg = "Debe ingresar usuario y contraseña";
    [SerializeField, TextArea]
    string _unknownError = "Error desconocido";
    [SerializeField]
    UIElement _loadingElement;
    [SerializeField]
    Animator _loadingAnimator;
    [SerializeField]
    TMPro.TextMeshProUGUI _loadingMsg;
    [SerializeField]
    TMPro.TextMeshProUGUI _loadingMsg2;
    [SerializeField]
    GameObject _loadingBarObj;
    [SerializeField]
    Image _loadingBarFill;
    [SerializeField]
    ConfirmMenu _confirmMenu;
    [SerializeField]
    GameObject _stopLoadingButton;
    [SerializeField]
    GameObject _connectionMsg;
    [SerializeField]
    UIElement _tryAgainMsg;

    /// <summary>
    /// Advances only while _tryingToLogin is true, and is reset by ShowLoading and StopLoggingIn.
    /// </summary>
    float _loginTimer;
    /// <summary>
    /// Ensures the stop button is activated only once per attempt.
    /// </summary>
    bool _shownButton;

    int _progressTotal;
    int _state;
    float _waitTime;
    bool _tryingToLogin;

    /// <summary>
    /// Cached and disabled in Awake; StopLoggingIn enables it before showing the try-again message.
    /// </summary>
    Canvas _tryAgainMsgCanvas;
    void Awake()
    {
        Inst = this;
        _stopLoadingButton.SetActive(false);
        _tryAgainMsgCanvas = _tryAgainMsg.GetComponent<Canvas>();
        _tryAgainMsgCanvas.enabled = false;
        // agarro el canvas para hacerlo activo en StopLoggin
    }
    
    void UseFillBar()
    {
        // Resetting _state makes each new download count from an empty bar.
        _state = 0;
        _loadingBarFill.fillAmount = 0;
        _loadingBarObj.SetActive(true);
    }
    void DontUseFillBar()
    {
        _loadingBarObj.SetActive(false);
    }
    public void GetCourses(Action aCallback)
    {
        // In offline mode the caller continues at once and no overlay is shown.
        if (CCourseRetriever.Offline)
        {
            aCallback();
            return;
        }
        // Cleared so the login timeout in Update cannot abort while courses are downloading.
        _tryingToLogin = false;
        // Saves the current sleep timeout so the completion lambda can restore it.
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ShowLoading(_downloadingCoursesMsg, 1);
        UseFillBar();
        // Keeps the player running while the app is not focused, until the completion lambda turns
        // it off.
        Application.runInBackground = true;
        CCourseRetriever.Inst.GetAssignedCourses(() =>
        {
            Application.runInBackground = false;
            Screen.sleepTimeout = tTimeout;
            HideLoading();
            aCallback();
        }, (aTotal) =>
        {
            // The retriever reports the number of steps here, and OnProgress divides by it.
            _progressTotal = aTotal;
        }, OnProgress);
    }
    void OnProgress()
    {
        // The count is clamped so the bar never passes full; with a total of 4, three calls give a
        // fill of 0.75.
        _state++;
        if(_state > _progressTotal)
        {
            _state = _progressTotal;
        }
        _loadingBarFill.fillAmount = (float)_state / (float)_progressTotal;
    }
    public void ShowLoading(string aMsg, int animation)
    {
        // Each new overlay hides any try-again message and restarts the login timer and
        // stop-button state.
        _tryAgainMsg.Hide(true);
        _loadingElement.gameObject.SetActive(true);
        _loadingElement.Show();

        _loginTimer = 0;
        _stopLoadingButton.SetActive(false);
        _shownButton = false;

        // The first line goes to _loadingMsg and the remaining lines go to _loadingMsg2, each
        // preceded by a newline; "A\nB\nC" gives "A" and "\nB\nC".
        string[] tSplit = aMsg.Split('\n');
        _loadingMsg.text = tSplit[0];
        _loadingMsg2.text = string.Empty;
        if(tSplit.Length > 1)
        {
            for(int i = 1; i < tSplit.Length; i++)
            {
                _loadingMsg2.text = _loadingMsg2.text + '\n' + tSplit[i];
            }
        }

        // A value of 0 plays "read" and 1 plays "think"; any other value fires no trigger.
        if (animation == 0)
        {
            _loadingAnimator.SetTrigger("read");
        }
        else if(animation == 1)
        {
            _loadingAnimator.SetTrigger("think");
        }

        // The connection message appears only when aMsg is exactly the login message.
        if(aMsg == _loggingMessage)
        {
            _connectionMsg.SetActive(true);
        }
        else
        {
            _connectionMsg.SetActive(false);
        }
        // Callers that need progress call UseFillBar after this to show the bar again.
        DontUseFillBar();
    }
    public void HideLoading()
    {
        // Hiding is skipped when the overlay object is inactive, so extra calls do nothing.
        if (_loadingElement.gameObject.activeSelf)
        {
            _loadingElement.Hide();
        }
    }
    public void RefreshLogin(Action aCallback)
    {
        // Clears the UI selection before asking CConnection to refresh.
        EventSystem.current.SetSelectedGameObject(null);
        CConnection.Inst.Refresh(aCallback);
    }
    public void Login(string aUsername, string aPassword, Action aCallback)
    {
        // The flag is set before the request so Update times the attempt; the completion lambda
        // hides the overlay, runs aCallback, then clears the flag.
        _tryingToLogin = true;
        CConnection.Inst.Login(aUsername, aPassword, () =>
        {
            HideLoading();
            aCallback();
            _tryingToLogin = false;
        });
        ShowLoading(_loggingMessage, 1);
    }
    public void ShowError()
    {
        _tryingToLogin = false;
        // The two known error strings get their own messages; any other value is logged and the
        // generic message is shown.
        if (CConnection.Error == "invalid_grant")
        {
            _confirmMenu.Show(_wrongCredentialsMsg, null,"OK","No",true);
        }
        else if(CConnection.Error == "invalid_request")
        {
            _confirmMenu.Show(_invalidRequestMsg, null, "OK", "No",true);
        }
        else
        {
            Debug.Log(CConnection.Error);
            _confirmMenu.Show(_unknownError, null, "OK", "No", true);
        }
    }
    public void DownloadAllImages(CCourse[] tCourses, Action aCallback)
    {
        if (CCourseRetriever.Offline)
        {
            aCallback();
            return;
        }
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        ShowLoading(_downloadingImgMsg, 0);
        UseFillBar();
        
        // This flag makes any second run of CallBack return without starting another download.
        bool tCallbackCalled = false;
        Action CallBack = () =>
        {
            if (tCallbackCalled)
            {
                return;
            }
            tCallbackCalled = true;
            UseFillBar();
            GlobalValues.DownloadCoursesImages(tCourses, (aTotal) =>
            {
                _progressTotal = aTotal;
                _waitTime = _progressTotal * MAX_DOWNLOAD_TIME;
                Debug.Log("Wait for " + _waitTime + " seconds");
            }, OnProgress, () =>
            {
                Screen.sleepTimeout = tTimeout;
                Application.runInBackground = false;
                aCallback();
                // Set after aCallback runs; Index.FillCourses checks it to skip downloading again.
                // The overlay is left visible here for Index to hide.
                GlobalValues.contentDownloaded = true;
            });
        };
        CallBack();
    }
    /// <summary>
    /// Unlike the other download methods, this one has no offline check. Its step total is the
    /// image count of the unit.
    /// </summary>
    public void DownloadUnitImages(CCourse.Unit aUnit, Action aCallback)
    {
        int tTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        ShowLoading(_downloadingImgMsg, 0);
        UseFillBar();

        List<string> tList = CCourseRetriever.GetAllUnitImages(aUnit);
        _progressTotal = tList.Count;
        GlobalValues.DownloadImageList(tList, OnProgress, () =>
        {
            Screen.sleepTimeout = tTimeout;
            Application.runInBackground = false;
            HideLoading();
            aCallback();
        });
    }
    void Update()
    {
        if (_tryingToLogin)
        {
            // The checks run before the timer advances, so each threshold is reached in the frame
            // after it is passed.
            if(_loginTimer >= _showStopButtonTime && !_shownButton)
            {
                _stopLoadingButton.SetActive(true);
                _shownButton = true;
            }
            if(_loginTimer >= _stopLoggingInTime)
            {
                StopLoggingIn();
            }
            _loginTimer += Time.deltaTime;
        }
    }
    public void StopLoggingIn()
    {
        // Logs out, shows the try-again message, resets the attempt state, hides the overlay and
        // stops the coroutines of this component.
        GlobalValues.Logout();
        _tryAgainMsgCanvas.enabled = true;
        _tryAgainMsg.Show();
        _loginTimer = 0;
        _tryingToLogin = false;
        _shownButton = false;
        _loadingElement.Hide();
        StopAllCoroutines();
    }
}
