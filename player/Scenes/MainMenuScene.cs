// Scene 0 (splash) and scene 1 (main menu) as the editor would have saved them.
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The splash holds no GlobalValues: the saved options (and with them the server's update check) load with the main menu.</summary>
    static void SplashScene()
    {
        // The splash is built without calling Common, so it gets only an event system, a camera
        // and the canvas that holds the logo, the animator and the skip button.
        B.EventSystem();
        B.Camera();
        Canvas c = B.Canvas("SplashCanvas");
        B.Image(c.transform, "Logo", "logo").gameObject.Size(600, 300);
        // The animator gets two states: "Intro" lasts 2 seconds, and "EndAnim" sets no seconds.
        Animator tAnimator = c.gameObject.AddComponent<Animator>();
        tAnimator.states.Add(new Animator.State { name = "Intro", seconds = 2 });
        tAnimator.states.Add(new Animator.State { name = "EndAnim" });
        // Set returns the component it was called on, so the SplashScreen can be kept as tSplash
        // after its "_animator" field is filled.
        SplashScreen tSplash = c.gameObject.AddComponent<SplashScreen>().Set("_animator", tAnimator);
        // The skip button is made last because its click handler, tSplash.Skip, must already exist
        // when the button is wired.
        B.Button(c.transform, "Skip", "Saltar", tSplash.Skip).gameObject.At(0.7f, 0.02f, 0.98f, 0.08f);
    }

    /// <summary>The main menu's parts, for the menus' own builders.</summary>
    class Menus
    {
        /// <summary>
        /// Each part builder receives this one object, so every field a builder reads must be
        /// filled before that builder is called.
        /// </summary>
        public Canvas canvas;
        public UIElement index, login, options, search, students, rating;
        public ConfirmMenu confirm;
        public MainMenu main;
        public BottomMenu bottom;
    }

    static void MainMenuScene()
    {
        // Common runs before any of this scene's own objects are made.
        Common();
        B.Camera();
        // Only the canvas is set here; the menu fields are filled in the lines below, before any
        // part builder runs.
        Menus m = new Menus { canvas = B.Canvas("MainCanvas") };
        Transform tRoot = m.canvas.transform;
        B.Image(tRoot, "Background", "background", false);
        // The fractions given to "Menus" (0, 0.08, 1, 1) and to "BottomMenu" (0, 0, 1, 0.08) meet
        // at 0.08, so the tab bar and the menus do not overlap.
        Transform tMenus = B.Node("Menus", tRoot).At(0, 0.08f, 1, 1).transform;
        m.index = B.Menu(tMenus, "Index");
        m.login = B.Menu(tMenus, "Login");
        m.options = B.Menu(tMenus, "Options");
        m.search = B.Menu(tMenus, "Search");
        m.students = B.Menu(tMenus, "Students");
        m.rating = B.Menu(tMenus, "UserRating");
        // The confirm panel is built early because LoadContentPart and the MainMenu both read
        // m.confirm.
        m.confirm = ConfirmPanel(tRoot);

        // Tab bar: Unidades, Opciones, Alumnos (teachers only), Buscar.
        GameObject tBottom = B.Node("BottomMenu", tRoot).At(0, 0, 1, 0.08f);
        GameObject tNavBar = B.Image(tBottom.transform, "NavBar", "navbar").gameObject;
        // tTabs, tNames and the two sprite arrays share one index order, so tab i opens tTabs[i];
        // index 2 is the students menu.
        UIElement[] tTabs = { m.index, m.options, m.students, m.search };
        string[] tNames = { "Unidades", "Opciones", "Alumnos", "Buscar" };
        Image[] tImages = new Image[4];
        TextMeshProUGUI[] tTexts = new TextMeshProUGUI[4];
        m.bottom = tBottom.AddComponent<BottomMenu>();
        for (int i = 0; i < 4; i++)
        {
            // Tab i is named from tNames[i] and uses the art "tab_" + i, which matches the
            // unselected sprite set on the BottomMenu below.
            Button b = B.Button(tNavBar.transform, "Tab" + tNames[i], null, null, "tab_" + i);
            // For tab i the fractions are i/4 and (i+1)/4; for example, i = 2 gives 0.5 and 0.75,
            // so the four tabs split the bar evenly from left to right.
            b.gameObject.At(i / 4f, 0, (i + 1) / 4f, 1);
            // The value of i is passed as an argument when this call runs, so each button keeps
            // its own index and not the final loop value.
            B.On(b.onClick, m.bottom.ShowMenu, i);
            tImages[i] = b.GetComponent<Image>();
            tTexts[i] = B.Text(b.transform, "Label", tNames[i], 28);
        }
        // The nav bar starts hidden, and the same object is handed to the MainMenu as "_navBar".
        tNavBar.SetActive(false);
        tImages[2].gameObject.SetActive(false); // the teacher tab, shown when a teacher signs in
        // The selected and unselected sprite arrays follow tab order ("tab_i" and "tab_i_on"), and
        // "_teacherMenuButton" is the same object hidden just above.
        m.bottom.Set("_menues", tTabs).Set("_images", tImages).Set("_texts", tTexts)
            .Set("_unselectedSprites", new[] { B.Art("tab_0"), B.Art("tab_1"), B.Art("tab_2"), B.Art("tab_3") })
            .Set("_selectedSprites", new[] { B.Art("tab_0_on"), B.Art("tab_1_on"), B.Art("tab_2_on"), B.Art("tab_3_on") })
            .Set("_colorSelected", Color.blue).Set("_colorUnselected", Color.gray)
            .Set("_shadowAnimator", tNavBar.AddComponent<Animator>())
            .Set("_teacherMenuButton", tImages[2].gameObject);

        // These two parts only need m.login, m.canvas and m.confirm, so they can run before the
        // MainMenu exists.
        LoginPart(m);
        LoadContentPart(m);

        GameObject tMain = new GameObject("MainMenu");
        UIElement tClose = ClosePanel(tRoot);
        UIElement tOfflineSplash = B.Menu(tRoot, "OfflineSplash");
        RectTransform tLogoutButtons = B.Node("LogoutButtons", tRoot).Hide().GetComponent<RectTransform>();
        // "_menues" lists six menus, including login and rating, in an order that differs from the
        // tab order in tTabs.
        m.main = tMain.AddComponent<MainMenu>()
            .Set("_menues", new[] { m.index, m.login, m.options, m.search, m.students, m.rating })
            .Set("_navBar", tNavBar)
            .Set("_minimizeButton", B.Node("Minimize", tRoot).Hide())
            .Set("_closeMenu", tClose)
            .Set("_quitButtons", new GameObject[0])
            .Set("_quitKey", new[] { KeyCode.Escape })
            .Set("_offlineSplash", tOfflineSplash)
            .Set("_userRating", m.rating)
            .Set("logoutButtons", tLogoutButtons);
        // confirmMenu is assigned directly as a public member instead of through Set.
        m.main.confirmMenu = m.confirm;
        // These five fields each get an empty array, so none of them is left unset.
        foreach (string tField in new[] { "CCNN1_ONLY_objs", "CCNN2_ONLY_objs", "Torbevan_objs", "_offlineEnabledObjects", "_offlineDisabledObjects" })
            m.main.Set(tField, new GameObject[0]);
        // The buttons are found by the names "Yes" and "Minimize" given in ClosePanel; if either
        // is renamed, Find returns null and this line throws.
        B.On(tClose.transform.Find("Yes").GetComponent<Button>().onClick, m.main.Quit);
        B.On(tClose.transform.Find("Minimize").GetComponent<Button>().onClick, m.main.Minimize);

        // The remaining part builders run last, after every field of m has been filled.
        IndexPart(m);
        OptionsPart(m);
        SearchPart(m);
        StudentsPart(m);
        RatingPart(m);

        // The sequencer's "_objects" holds only the MainMenu object, and "_onLoad" is a new
        // UnityEvent with no listeners.
        new GameObject("Sequencer").AddComponent<StartSequencer>().Set("_objects", new[] { tMain }).Set("_onLoad", new UnityEngine.Events.UnityEvent());
    }

    static void LoginPart(Menus m)
    {
        Transform t = m.login.transform;
        B.Text(t, "Title", "Iniciar sesión", 56).gameObject.At(0.1f, 0.75f, 0.9f, 0.85f);
        TMP_InputField tUser = B.Input(t, "Username", "Usuario");
        tUser.gameObject.At(0.1f, 0.6f, 0.9f, 0.68f);
        TMP_InputField tPassword = B.Input(t, "Password", "Contraseña");
        // Password content type masks what is typed into this field.
        tPassword.contentType = TMP_InputField.ContentType.Password;
        tPassword.gameObject.At(0.1f, 0.5f, 0.9f, 0.58f);
        TMP_Dropdown tUsers = B.Node("Usernames", t).AddComponent<TMP_Dropdown>();
        CLoginMenu tLogin = m.login.gameObject.AddComponent<CLoginMenu>()
            .Set("_username", tUser).Set("_password", tPassword).Set("_usernameDropDown", tUsers).Set("_content", (RectTransform)t);
        // The button returned here is only wired, not stored, so the next line finds it again by
        // name to place it.
        B.On(B.Button(t, "LoginButton", "Entrar").onClick, tLogin.Login, false);
        t.Find("LoginButton").gameObject.At(0.3f, 0.38f, 0.7f, 0.45f);
    }

    static void LoadContentPart(Menus m)
    {
        // CLoadContent sits on this "LoadContent" node, which is a sibling of "Menus" under the
        // canvas, not one of the menus.
        Transform tRoot = B.Node("LoadContent", m.canvas.transform).transform;
        UIElement tPanel = B.Menu(tRoot, "LoadingPanel");
        B.Image(tPanel.transform, "Shade", "shade");
        Animator tAnimator = tPanel.gameObject.AddComponent<Animator>();
        TextMeshProUGUI tMsg = B.Text(tPanel.transform, "Message", "", 44);
        tMsg.gameObject.At(0.1f, 0.55f, 0.9f, 0.65f);
        TextMeshProUGUI tMsg2 = B.Text(tPanel.transform, "Message2", "", 32);
        tMsg2.gameObject.At(0.1f, 0.45f, 0.9f, 0.55f);
        GameObject tBar = B.Image(tPanel.transform, "Bar", "bar_bg").gameObject.At(0.1f, 0.4f, 0.9f, 0.43f);
        Image tFill = B.Image(tBar.transform, "Fill", "bar_fill");
        // A Filled image draws the share of the bar given by its fillAmount.
        tFill.type = Image.Type.Filled;
        GameObject tStop = B.Button(tPanel.transform, "Stop", "Detener").gameObject.At(0.3f, 0.25f, 0.7f, 0.32f);
        GameObject tConnection = B.Text(tPanel.transform, "Connection", "Conectando con el servidor...", 28).gameObject.At(0.1f, 0.33f, 0.9f, 0.38f);
        UIElement tTryAgain = B.Menu(tRoot, "TryAgain", null, true);
        // TryAgain gets its own Canvas component, in addition to the extra true argument passed to
        // B.Menu above.
        tTryAgain.gameObject.AddComponent<Canvas>();
        B.Text(tTryAgain.transform, "Message", "No se pudo conectar. Intenta de nuevo.", 36).gameObject.At(0.1f, 0.45f, 0.9f, 0.55f);
        CLoadContent tLoad = tRoot.gameObject.AddComponent<CLoadContent>()
            .Set("_loadingElement", tPanel).Set("_loadingAnimator", tAnimator).Set("_loadingMsg", tMsg).Set("_loadingMsg2", tMsg2)
            .Set("_loadingBarObj", tBar).Set("_loadingBarFill", tFill).Set("_confirmMenu", m.confirm)
            .Set("_stopLoadingButton", tStop).Set("_connectionMsg", tConnection).Set("_tryAgainMsg", tTryAgain);
        // The stop button is wired only after tLoad exists, because its handler is
        // tLoad.StopLoggingIn.
        B.On(tStop.GetComponent<Button>().onClick, tLoad.StopLoggingIn);
    }

    static ConfirmMenu ConfirmPanel(Transform aParent)
    {
        UIElement e = B.Menu(aParent, "ConfirmMenu");
        B.Image(e.transform, "Shade", "shade");
        ConfirmMenu c = e.gameObject.AddComponent<ConfirmMenu>();
        TextMeshProUGUI tText = B.Text(e.transform, "Text", "", 40);
        tText.gameObject.At(0.1f, 0.5f, 0.9f, 0.7f);
        Button tOk = B.Button(e.transform, "Ok", "OK");
        tOk.gameObject.At(0.1f, 0.35f, 0.45f, 0.45f);
        Button tNo = B.Button(e.transform, "No", "No");
        tNo.gameObject.At(0.55f, 0.35f, 0.9f, 0.45f);
        // OK reports answer 0 and No reports answer 1 through the same OnClick handler.
        B.On(tOk.onClick, c.OnClick, 0);
        B.On(tNo.onClick, c.OnClick, 1);
        Toggle tToggle = B.Toggle(e.transform, "DontAsk", null);
        tToggle.gameObject.Hide();
        // The answer labels are looked up including inactive children, so they are found even if
        // the buttons' text objects start inactive.
        c.Set("_textMesh", tText).Set("_okAnswerMesh", tOk.GetComponentInChildren<TextMeshProUGUI>(true))
         .Set("_noAnswerMesh", tNo.GetComponentInChildren<TextMeshProUGUI>(true)).Set("_toggle", tToggle);
        return c;
    }

    /// <summary>
    /// The close panel wires only its No button, which hides the panel; Yes and Minimize are wired
    /// by MainMenuScene once the MainMenu exists.
    /// </summary>
    static UIElement ClosePanel(Transform aParent)
    {
        UIElement e = B.Menu(aParent, "CloseMenu");
        B.Text(e.transform, "Text", "¿Deseas salir?", 40).gameObject.At(0.1f, 0.5f, 0.9f, 0.6f);
        B.Button(e.transform, "Yes", "Sí").gameObject.At(0.1f, 0.35f, 0.45f, 0.45f);
        B.On(B.Button(e.transform, "No", "No").onClick, e.Hide, false);
        e.transform.Find("No").gameObject.At(0.55f, 0.35f, 0.9f, 0.45f);
        B.Button(e.transform, "Minimize", "Minimizar").gameObject.At(0.3f, 0.22f, 0.7f, 0.32f);
        return e;
    }
}
