/*
 * Controls the login screen. Start waits one frame between steps. If COptions reports the saved
 * data version as too old, it wipes the saved data. It then records the app version and picks a
 * route: with no network it shows the nav bar and fills the index from local data; when logged in
 * it runs OnLogin; when the session has expired it refreshes and then runs OnLogin. On success,
 * OnLogin downloads courses through CLoadContent before filling the index, then syncs the score
 * and saves. It also refreshes the students list and shows the teacher tab based on the profile.
 * On failure it shows the error.
 */
using DoozyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CLoginMenu : MonoBehaviour
{
    [SerializeField]
    TMP_InputField _username;
    [SerializeField]
    TMP_InputField _password;
    [SerializeField]
    TMP_Dropdown _usernameDropDown;
    [SerializeField]
    RectTransform _content;
    public void CalculateStandaloneMargins()
    {
        // Each call subtracts again from the current width; at 1920 px and 10 percent it removes
        // 192 units.
        _content.sizeDelta = new Vector2(_content.sizeDelta.x - (Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f), _content.sizeDelta.y);
    }
    void Awake()
    {
    }
    public void OnShow()
    {
        _usernameDropDown.gameObject.SetActive(false);
    }
    IEnumerator Start () {
        yield return null;
        OnShow();
        yield return null;
        if (COptions.Inst.IsSavedDataVersionTooOld())
        {
            // A failure in RemoveData is only printed, and SaveData.Reset runs either way.
            try
            {
                MainMenu.Inst.RemoveData(true);
            }
            catch (System.Exception)
            {
                print("No se encontraron datos guardados a borrar");
            }
            SaveData.Reset();
        }
        yield return null;
        COptions.Inst.SetAppVersion();
        // If the network is reachable but the session is neither logged in nor expired, nothing
        // happens and the form waits for input.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("No connection!");
            MainMenu.Inst.ShowNavBar(true);
            OnGetCourses();
        }
        else if (CConnection.LoggedIn)
        {
            OnLogin();
        }
        else if (CConnection.Expired)
        {
            CLoadContent.Inst.RefreshLogin(OnLogin);
        }
    }
    void OnGetCourses()
    {
        Index.Inst.FillCourses();
        // After a one-frame delay, opens tab 3 when afterSearchButtons is set and tab 0 otherwise.
        GlobalValues.ExecuteNextFrame(() =>
        {
            if(GlobalValues.afterSearchButtons)
            {
                BottomMenu.Inst.ShowMenu(3);
            }
            else
            {
                BottomMenu.Inst.ShowMenu(0);
            }
        }, 1);
    }
    public void Login(bool offlineTeacher = false)
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            EventSystem.current.SetSelectedGameObject(null);
            // The field texts are read inside the delayed lambda, so their values in that later
            // frame are the ones sent.
            CLoadContent.Inst.Login(_username.text, _password.text, OnLogin);
        }, 1);
    }

    public void OnLogin()
    {
        if (CConnection.LoggedIn)
        {
            BottomMenu.Inst.ShowMenu(0);
            CLoadContent.Inst.GetCourses(OnGetCourses);
            CGameSave.Inst.SyncScore();
            SaveData.Save();
            MainMenu.Inst.RefreshStudentsList();
            MainMenu.Inst.ShowNavBar(true);
            BottomMenu.Inst.EnableTeacherMenu(CConnection.UserProfile.is_teacher);
        }
        else
        {
            CLoadContent.Inst.ShowError();
        }
    }

    public void CreateUser()
    {

    }
    public void SelectUser(int aIndex)
    {
        // Any index outside the saved usernames list is ignored.
        if(aIndex >= 0 && aIndex < COptions.Inst.usernames.Count)
        {
            _username.text = COptions.Inst.usernames[aIndex];
        }
    }
}
