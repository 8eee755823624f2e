// Scene 2: the book reader as the editor would have saved it, and the book's page prefabs (the TemplatePrefabs asset's
// basicPage and gamesPage, made once).
using DoozyUI;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BookScene()
    {
        Common();
        StartSequencer tSequencer = new GameObject("Sequencer").AddComponent<StartSequencer>();

        // A camera canvas, its camera showing the canvas as it lies (world units = screen pixels).
        Camera tCamera = new GameObject("UICamera").AddComponent<Camera>();
        tCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        tCamera.orthographicSize = Screen.height / 2f;
        Canvas c = B.Canvas("BookCanvas");
        c.renderMode = RenderMode.ScreenSpaceCamera;
        c.worldCamera = tCamera;
        c.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        Transform tRoot = c.transform;

        GameObject tPages = B.Node("Pages", tRoot).At(0, 0.08f, 1, 0.94f);
        GameObject tUI = B.Node("BookUI", tRoot);
        GameObject tActivity = B.Node("Activity", tRoot);
        GameObject tBookObj = B.Node("Book", tRoot);
        CBook tBook = tBookObj.AddComponent<CBook>();

        UnityEvent tOnChange = new UnityEvent();
        B.On(tOnChange, tBook.OnChangePage);
        CPaginator tPaginator = tPages.AddComponent<CPaginator>().Set("_onChangePage", tOnChange)
            .Set("_content", B.Node("Content", tPages.transform).transform).Set("_obstructions", new RectTransform[0]).Set("_UICamera", tCamera)
            .Set("_rightKey", new[] { KeyCode.RightArrow }).Set("_leftKey", new[] { KeyCode.LeftArrow }).Set("_upKey", new KeyCode[0]).Set("_downKey", new KeyCode[0]);

        // Top bar: the menu button and the page's header.
        Transform tTop = B.Image(tUI.transform, "TopBar", "topbar").gameObject.At(0, 0.94f, 1, 1).transform;
        Button tMenuButton = B.Button(tTop, "MenuButton", "Menú");
        tMenuButton.gameObject.At(0.01f, 0.1f, 0.2f, 0.9f);
        GameObject tHeader = B.Node("Header", tTop).At(0.22f, 0, 1, 1);
        tHeader.AddComponent<DropMenu>().Set("_title", Label(tHeader.transform, "PageTitle", 0, 0, 0.78f, 1, 40))
            .Set("_number", Label(tHeader.transform, "PageNumber", 0.8f, 0, 1, 1, 36));

        // Bottom bar: previous, the page icons, next.
        Transform tBottom = B.Image(tUI.transform, "BottomBar", "bottombar").gameObject.At(0, 0, 1, 0.08f).transform;
        UIElement tPrevious = Bk.Arrow(tBottom, "PreviousPage", "arrow_previous", tBook.OnPrevious, 0);
        UIElement tNext = Bk.Arrow(tBottom, "NextPage", "arrow_next", tBook.OnNext, 0.88f);
        GameObject tIcons = B.Node("PageIcons", tBottom).At(0.12f, 0, 0.88f, 1);
        tIcons.AddComponent<Image>();
        tIcons.AddComponent<RectMask2D>();
        RectTransform tRow = (RectTransform)B.Node("Row", tIcons.transform).transform;
        tRow.anchorMax = Vector2.up;
        tRow.pivot = new Vector2(0, 0.5f);
        // Padded by half the view on each side, so that any icon can be brought to the centre, where the selected one sits.
        int tPad = Mathf.RoundToInt(0.76f * Screen.width / 2 - 40);
        B.Layout<HorizontalLayoutGroup>(tRow.gameObject, 10, TextAnchor.MiddleLeft, true).padding = new RectOffset(tPad, tPad, 0, 0);
        tRow.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        ScrollRect tIconScroll = tIcons.AddComponent<ScrollRect>();
        tIconScroll.content = tRow;
        tIconScroll.vertical = false;
        tIconScroll.inertia = false;
        CPageScrollController tPageScroll = tIcons.AddComponent<CPageScrollController>();
        UnityEvent tStop = new UnityEvent();
        B.On(tStop, tPageScroll.OnScrollStop);
        ScrollControl tControl = tIcons.AddComponent<ScrollControl>().Set("_scroll", tIconScroll)
            .Set("_normalSprite", B.Art("page_icon")).Set("_selectedSprite", B.Art("page_icon_on")).Set("_onScrollStop", tStop);
        tControl.Content = tRow;
        tPageScroll.Set("_control", tControl).Set("_pageIconPref", B.Prefab(() =>
        {
            Button b = B.Button(null, "PageIcon", "", null, "page_icon");
            Bk.Size(b.gameObject, 80, 80);
            return b.gameObject;
        }));

        Animator tShadow = B.Image(tUI.transform, "BottomShadow", "shadow", false).gameObject.At(0, 0.08f, 1, 0.1f).AddComponent<Animator>();
        RectTransform[] tArrows = { (RectTransform)B.Node("LeftMargin", tUI.transform).At(0, 0.08f, 0, 0.94f).transform, (RectTransform)B.Node("RightMargin", tUI.transform).At(1, 0.08f, 1, 0.94f).transform };
        UIElement tHome = B.Menu(tUI.transform, "HomeButton");
        tHome.gameObject.At(0.25f, 0.1f, 0.75f, 0.15f);
        B.Button(tHome.transform, "Button", "Volver al menú", tBook.GoToMainMenu);

        UIElement tClose = B.Menu(tUI.transform, "CloseMenu");
        B.Image(tClose.transform, "Shade", "shade");
        B.Text(tClose.transform, "Text", "¿Deseas salir?", 40).gameObject.At(0.1f, 0.5f, 0.9f, 0.6f);
        B.Button(tClose.transform, "Yes", "Sí", tBook.Quit).gameObject.At(0.1f, 0.35f, 0.45f, 0.45f);
        B.On(B.Button(tClose.transform, "No", "No").onClick, tClose.Hide, false);
        tClose.transform.Find("No").gameObject.At(0.55f, 0.35f, 0.9f, 0.45f);
        B.Button(tClose.transform, "LogoutAndQuit", "Cerrar sesión y salir", tBook.LogoutAndQuit).gameObject.At(0.1f, 0.22f, 0.9f, 0.32f);
        B.Button(tClose.transform, "Minimize", "Minimizar", tBook.Minimize).gameObject.At(0.3f, 0.1f, 0.7f, 0.2f);

        // The book menu: sections, the page's extra contents, and leaving the book.
        UIElement tMenu = B.Menu(tUI.transform, "BookMenu");
        tMenu.gameObject.At(0, 0.08f, 0.8f, 0.94f).AddComponent<Image>().sprite = B.Art("menu_bg");
        B.On(tMenuButton.onClick, tMenu.Show, false);
        B.Text(tMenu.transform, "SectionsTitle", "Secciones", 40).gameObject.At(0.05f, 0.9f, 0.85f, 0.97f);
        B.On(B.Button(tMenu.transform, "Close", "X").onClick, tMenu.Hide, false);
        tMenu.transform.Find("Close").gameObject.At(0.87f, 0.91f, 0.98f, 0.98f);
        GameObject tSections = B.Node("Sections", tMenu.transform).At(0.05f, 0.55f, 0.95f, 0.89f);
        B.Layout<VerticalLayoutGroup>(tSections, 10, TextAnchor.UpperLeft, true);
        B.Text(tMenu.transform, "ExtrasTitle", "Contenidos extra", 40).gameObject.At(0.05f, 0.48f, 0.95f, 0.54f);
        GameObject tExtras = B.Node("Extras", tMenu.transform).At(0.05f, 0.25f, 0.95f, 0.47f);
        B.Layout<VerticalLayoutGroup>(tExtras, 10, TextAnchor.UpperLeft, true);
        GameObject tNoExtras = B.Text(tMenu.transform, "NoExtras", "Esta página no tiene contenidos extra", 32).gameObject.At(0.05f, 0.4f, 0.95f, 0.47f);
        B.Button(tMenu.transform, "MainMenu", "Menú principal", tBook.GoToMainMenu).gameObject.At(0.05f, 0.14f, 0.48f, 0.21f);
        B.Button(tMenu.transform, "Cards", "Cartas", tBook.GoToGame).gameObject.At(0.52f, 0.14f, 0.95f, 0.21f);
        B.Button(tMenu.transform, "Logout", "Cerrar sesión", tBook.Logout).gameObject.At(0.05f, 0.05f, 0.48f, 0.12f);
        B.On(B.Button(tMenu.transform, "Quit", "Salir").onClick, tClose.Show, false);
        tMenu.transform.Find("Quit").gameObject.At(0.52f, 0.05f, 0.95f, 0.12f);
        FontData tCurrent = Assets.Font("SectionCurrent", 36, true, true), tOther = Assets.Font("Section", 36, false, true);
        tTop.gameObject.AddComponent<CBookMenu>().Set("_menuButton", tMenuButton).Set("_menu", tMenu)
            .Set("_sectionsRoot", tSections.transform).Set("_extrasRoot", tExtras.transform).Set("_noExtras", tNoExtras)
            .Set("_sectionPrefab", B.Prefab(() =>
            {
                Button b = B.Button(null, "Section", "", null, "section");
                Bk.Size(b.gameObject, -1, 90);
                CBookSectionButton s = b.gameObject.AddComponent<CBookSectionButton>().Set("_text", b.GetComponentInChildren<TextMeshProUGUI>())
                    .Set("_image", b.GetComponent<Image>()).Set("_currentProgressFont", tCurrent).Set("_disabledProgressFont", tOther)
                    .Set("_activeSprite", B.Art("section_on")).Set("_inactiveSprite", B.Art("section"));
                B.On(b.onClick, s.GoToSection);
                return s;
            }))
            .Set("_extraButtons", new[] { Bk.Extra("teacher_guide", "Guía docente"), Bk.Extra("deepen", "Profundiza"), Bk.Extra("curiosity", "¿Sabías que?") });

        tClose.transform.SetAsLastSibling();
        UIElement tAfterSearch = B.Menu(tUI.transform, "AfterSearch");
        tAfterSearch.gameObject.At(0, 0.86f, 1, 0.94f);
        B.Button(tAfterSearch.transform, "Stay", "Quedarme aquí", tBook.StayFromSearch).gameObject.At(0.02f, 0.1f, 0.49f, 0.9f);
        B.Button(tAfterSearch.transform, "Back", "Volver al menú", tBook.GoToMainMenu).gameObject.At(0.51f, 0.1f, 0.98f, 0.9f);
        UIElement tLoading = B.Menu(tUI.transform, "LoadingMsg");
        B.Image(tLoading.transform, "Shade", "shade");
        TextMeshProUGUI tLoadingText = B.Text(tLoading.transform, "Text", "", 40);
        tLoadingText.gameObject.At(0.1f, 0.45f, 0.9f, 0.55f);

        BookActivity(tActivity);
        B.Node("DragCanvas", tRoot).AddComponent<CDragAndDropCanvas>();
        B.Node("PlaceHolderDropZone", tRoot).AddComponent<CPlaceHolderDropZone>();

        tBook.Set("_paginator", tPaginator).Set("_previous", tPrevious).Set("_next", tNext).Set("_prefabs", Bk.Templates())
            .Set("_bookUI", tUI).Set("_shadowAnimator", tShadow).Set("_pageScroll", tPageScroll).Set("_loadingMsg", tLoading)
            .Set("_loadingMsgText", tLoadingText).Set("_closeMenu", tClose).Set("_lastPageHomeButton", tHome).Set("_afterSearchPanel", tAfterSearch)
            .Set("standaloneEnableObjects", new GameObject[0]).Set("torbevanEnableObjects", new GameObject[0])
            .Set("standaloneArrows", tArrows).Set("_quitKey", new KeyCode[0]);
        // The UI wakes first (the book reads its buttons), the pager's start comes after the book's.
        tSequencer.Set("_objects", new[] { tUI, tBookObj, tPages, tActivity }).Set("_onLoad", new UnityEvent());
    }

    // ActivityButtons: the help popup and the vocabulary exercise.
    static void BookActivity(GameObject aRoot)
    {
        ActivityButtons tButtons = aRoot.AddComponent<ActivityButtons>();
        UIElement tHelp = Bk.Popup(aRoot.transform, "Help", out Transform tPanel, out TextMeshProUGUI tTitle);
        TextMeshProUGUI tText = B.Text(tPanel, "Text", "", 36);
        tText.gameObject.At(0.05f, 0.15f, 0.95f, 0.83f).AddComponent<TMProLinkInterpreter>();
        B.Button(tPanel, "Close", "Cerrar", tButtons.HideHelp).gameObject.At(0.3f, 0.02f, 0.7f, 0.12f);

        UIElement tVocab = Bk.Popup(aRoot.transform, "Vocabulary", out Transform tVocabPanel, out TextMeshProUGUI tVocabTitle);
        tVocabTitle.text = "Vocabulario";
        GameObject tExercise = B.Node("Exercise", tVocabPanel).At(0, 0.12f, 1, 0.85f);
        TextMeshProUGUI tSentence = B.Text(tExercise.transform, "Sentence", "", 36);
        tSentence.gameObject.At(0.05f, 0.6f, 0.95f, 0.95f);
        GameObject tBlank = B.Image(tExercise.transform, "Blank", "blank").gameObject.Size(200, 80);
        tBlank.AddComponent<Animator>();
        B.Layout<HorizontalLayoutGroup>(tBlank, 0, TextAnchor.MiddleCenter, true);
        GameObject tOptions = B.Image(tExercise.transform, "Options", "options_bg").gameObject.At(0.05f, 0.05f, 0.95f, 0.3f);
        B.Layout<HorizontalLayoutGroup>(tOptions, 20, TextAnchor.MiddleCenter, true);
        tOptions.AddComponent<CDropZone>();
        TextMeshProUGUI tFeedback = B.Text(tExercise.transform, "Feedback", "", 40);
        tFeedback.gameObject.At(0.05f, 0.32f, 0.75f, 0.42f);
        Button tAudio = B.Button(tExercise.transform, "Audio", null, null, "audio_play");
        tAudio.gameObject.At(0.8f, 0.32f, 0.95f, 0.42f);
        AudioSource tSource = tAudio.gameObject.AddComponent<AudioSource>();
        B.On(tAudio.onClick, tAudio.gameObject.AddComponent<AudioButton>().Set("_playImg", B.Art("audio_play")).Set("_stopImg", B.Art("audio_stop")).Play);
        CDNDExercise tDND = tExercise.AddComponent<CDNDExercise>().Set("_sentence", tSentence).Set("_dropZone", tBlank.AddComponent<CTextDropZone>().Set("_limit", true))
            .Set("_options", tOptions.transform).Set("_feedback", tFeedback).Set("_audio", tSource).Set("_itemPrefab", B.Prefab(() =>
            {
                GameObject g = B.Node("Word").Size(200, 80);
                B.Image(g.transform, "Back", "word_item").gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
                TextMeshProUGUI t = B.Text(g.transform, "Text", "", 36);
                B.Layout<HorizontalLayoutGroup>(g, 0, TextAnchor.MiddleCenter, true);
                g.AddComponent<LayoutElement>();
                g.AddComponent<CanvasGroup>();
                return g.AddComponent<CTextDraggable>().Set("_text", t);
            }));
        B.Button(tVocabPanel, "Close", "Cerrar", tButtons.HideVocabulary).gameObject.At(0.3f, 0.02f, 0.7f, 0.1f);

        tButtons.Set("_helpElement", tHelp).Set("_helpTitle", tTitle).Set("_helpText", tText).Set("_audioSource", tHelp.gameObject.AddComponent<AudioSource>())
            .Set("_vocabulary", tDND).Set("_vocabUI", tVocab).Set("_vocabularyTitle", "Vocabulario")
            .Set("_buttonData", new[]
            {
                new ActivityButtons.ButtonData { type = ActivityButtons.Type.PopupText, tag = "teacher_guide", onlyTeacher = true, title = "Guía docente" },
                new ActivityButtons.ButtonData { type = ActivityButtons.Type.PopupText, tag = "deepen", title = "Profundiza" },
                new ActivityButtons.ButtonData { type = ActivityButtons.Type.PopupText, tag = "curiosity", title = "¿Sabías que?" },
                new ActivityButtons.ButtonData { type = ActivityButtons.Type.Dialogue, tag = "dialogue", title = "Diálogo" }
            });
    }

    /// <summary>The book's parts and page prefabs.</summary>
    static class Bk
    {
        public static UIElement Arrow(Transform aParent, string aName, string aSprite, UnityAction aClick, float x0)
        {
            UIElement e = B.Menu(aParent, aName, null, true);
            e.gameObject.At(x0, 0, x0 + 0.12f, 1);
            B.Button(e.transform, "Button", null, aClick, aSprite);
            return e;
        }

        public static void Size(GameObject g, float aWidth, float aHeight)
        {
            LayoutElement e = g.AddComponent<LayoutElement>();
            e.preferredWidth = aWidth;
            e.preferredHeight = aHeight;
        }

        public static CBookMenu.ExtraButton Extra(string aType, string aLabel) => new CBookMenu.ExtraButton
        {
            type = aType,
            prefab = B.Prefab(() =>
            {
                Button b = B.Button(null, "Extra_" + aType, aLabel, null, "extra_" + aType);
                Size(b.gameObject, -1, 90);
                CBookMenuButton m = b.gameObject.AddComponent<CBookMenuButton>();
                B.On(b.onClick, m.Action);
                return m;
            })
        };

        public static UIElement Popup(Transform aParent, string aName, out Transform aPanel, out TextMeshProUGUI aTitle)
        {
            UIElement e = B.Menu(aParent, aName);
            e.startHidden = true;
            B.Image(e.transform, "Shade", "shade");
            aPanel = B.Image(e.transform, "Panel", "popup").gameObject.At(0.06f, 0.2f, 0.94f, 0.8f).transform;
            aTitle = B.Text(aPanel, "Title", "", 48);
            aTitle.gameObject.At(0.05f, 0.85f, 0.95f, 0.97f);
            return e;
        }

        static void Trigger(GameObject g, EventTriggerType aType, UnityAction aCall)
        {
            EventTrigger t = g.GetComponent<EventTrigger>() ?? g.AddComponent<EventTrigger>();
            EventTrigger.Entry e = new EventTrigger.Entry { eventID = aType };
            UnityEventTools.AddVoidPersistentListener(e.callback, aCall);
            t.triggers.Add(e);
        }

        // Anchored to the top of its parent, full width, growing down.
        static RectTransform Top(GameObject g)
        {
            RectTransform rt = (RectTransform)g.transform;
            rt.anchorMin = Vector2.up;
            rt.pivot = new Vector2(0.5f, 1);
            return rt;
        }

        // A vertical scroll filling its parent's part, its content laid out top-down.
        static ScrollRect Scroll(Transform aParent, string aName, float y0, float y1, out RectTransform aContent)
        {
            GameObject g = B.Node(aName, aParent).At(0, y0, 1, y1);
            g.AddComponent<Image>();
            g.AddComponent<RectMask2D>();
            aContent = Top(B.Node("Content", g.transform));
            aContent.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            ScrollRect s = g.AddComponent<ScrollRect>();
            s.content = aContent;
            s.horizontal = false;
            return s;
        }

        public static TemplatePrefabs Templates()
        {
            TemplatePrefabs t = Assets.Templates;
            if (t.basicPage == null)
            {
                B.Prefab(() => { t.basicPage = BasicPage(); t.gamesPage = GamesPage(); return t; });
            }
            return t;
        }

        static TextMeshProUGUI PageTitle(GameObject aPage)
        {
            B.Image(aPage.transform, "Background", "page_bg", false);
            TextMeshProUGUI t = B.Text(aPage.transform, "Title", "", 48);
            t.gameObject.At(0.04f, 0.93f, 0.96f, 1);
            return t;
        }

        static BasicContent BasicPage()
        {
            GameObject g = B.Node("BasicPage");
            Canvas tCanvas = g.AddComponent<Canvas>();
            TextMeshProUGUI tTitle = PageTitle(g);
            ScrollRect tScroll = Scroll(g.transform, "Scroll", 0, 0.93f, out RectTransform tTextRoot);
            B.Layout<VerticalLayoutGroup>(tTextRoot.gameObject, 24, TextAnchor.UpperLeft, false).padding = new RectOffset(40, 40, 20, 20);
            BasicContent tPage = g.AddComponent<BasicContent>();
            UnityEvent tReach = new UnityEvent(), tLeave = new UnityEvent();
            B.On(tReach, tPage.HideBottomShadow);
            B.On(tLeave, tPage.ShowBottomShadow);
            ScrollReachControl tReachControl = tScroll.gameObject.AddComponent<ScrollReachControl>().Set("_scroll", tScroll).Set("_onReachBottom", tReach).Set("_onLeaveBottom", tLeave);

            // The fullscreen picture, with double-tap zoom, its alternative text and audio.
            UIElement tFull = B.Menu(g.transform, "FullImage", null, true);
            tFull.startHidden = true;
            tFull.gameObject.AddComponent<Image>().sprite = B.Art("shade");
            Image tPicture = B.Image(tFull.transform, "Picture");
            tPicture.gameObject.At(0, 0.15f, 1, 0.9f);
            tPicture.preserveAspect = true;
            tPicture.gameObject.AddComponent<CImageSizeManipulator>().Set("_parent", tFull).Set("_canvas", tCanvas).Set("_doubleTapTime", 0.4f).Set("_buttons", new Button[0]);
            GameObject tAlt = B.Image(tFull.transform, "AltText", "alt_bg").gameObject.At(0.05f, 0.02f, 0.8f, 0.13f);
            tAlt.AddComponent<HorizontalLayoutGroup>().padding = new RectOffset(20, 20, 20, 20);
            TextMeshProUGUI tAltText = B.Text(tAlt.transform, "Text", "", 36);
            GameObject tAudio = B.Button(tFull.transform, "Audio", null, tPage.AudioButtonTouch, "audio_play").gameObject.At(0.82f, 0.02f, 0.98f, 0.13f);
            B.Button(tFull.transform, "Close", "Cerrar", tPage.HideFullscreenImage).gameObject.At(0.7f, 0.92f, 0.98f, 0.99f);

            FontData tText = Assets.Font("PageText", 36, false, true), tHeading = Assets.Font("PageHeading", 44, true, true);
            g.AddComponent<XMLInterpreter>().Set("_textPrefab", TextEl("Paragraph", tText)).Set("_titlePrefab", TextEl("Heading", tHeading))
                .Set("_imagePrefab", ImageEl<ImageElement>("Image")).Set("_touchPrefab", ImageEl<CTouchElement>("Touch")).Set("_tabsPrefab", TabsEl())
                .Set("_sequencePrefab", SequenceEl("Sequence", false)).Set("_animationPrefab", SequenceEl("Animation", true)).Set("_sparkPrefab", SparkEl(tText))
                .Set("_wordPrefab", WordEl()).Set("_urlPrefab", UrlEl());
            GameObject tSpace = B.Node("BottomSpace").Size(100, 200);
            return tPage.Set("_tmpTitle", tTitle).Set("_canvas", tCanvas).Set("_textRoot", tTextRoot).Set("_fullImagePanel", tFull).Set("_fullscreenImage", tPicture)
                .Set("_altImgText", tAltText).Set("_altImgSquare", tAlt).Set("_scrollReachControl", tReachControl).Set("_bottomSpace", tSpace)
                .Set("_coverPrefab", Cover("Cover", 1)).Set("_coverTimelapsePrefab", Cover("CoverTimelapse", 3))
                .Set("_audioButton", tAudio).Set("_audioPlayImg", B.Art("audio_play")).Set("_audioStopImg", B.Art("audio_stop"));
        }

        // The unit's cover over the whole page; a timelapse one shows the first picture twice, then the second.
        static CUnitCover Cover(string aName, int aImages)
        {
            GameObject g = B.Image(null, aName, "cover_bg").gameObject;
            Image[] tImages = new Image[aImages];
            GameObject[] tLoading = new GameObject[aImages];
            for (int i = 0; i < aImages; i++)
            {
                tImages[i] = B.Image(g.transform, "Image" + i);
                tImages[i].preserveAspect = true;
                tImages[i].gameObject.At(0, 0.2f + 0.6f * i / aImages, 1, 0.2f + 0.6f * (i + 1) / aImages).SetActive(false);
            }
            for (int i = 0; i < tLoading.Length; i++) tLoading[i] = B.Image(g.transform, "Loading" + i, "loading", false).gameObject.Size(100, 100);
            CUnitCover tCover = g.AddComponent<CUnitCover>().Set("_image", tImages).Set("_loading", tLoading);
            B.On(g.AddComponent<Button>().onClick, tCover.FullScreen);
            return tCover;
        }

        static TextElement TextEl(string aName, FontData aFont)
        {
            TextMeshProUGUI t = B.Text(null, aName, "", aFont.fontSize);
            t.gameObject.Size(1000, 50).AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            t.gameObject.AddComponent<TMProLinkInterpreter>();
            return t.gameObject.AddComponent<TextElement>().Set("_tmp", t).Set("_fontPortrait", aFont);
        }

        static T ImageEl<T>(string aName) where T : ImageElement
        {
            GameObject g = B.Node(aName).Size(1000, 300);
            Image tPicture = B.Image(g.transform, "Picture");
            AspectRatioFitter tFitter = tPicture.gameObject.AddComponent<AspectRatioFitter>();
            tFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            T e = g.AddComponent<T>().Set("_image", tPicture).Set("_fitter", tFitter).Set("_loading", B.Image(g.transform, "Loading", "loading", false).gameObject.Size(100, 100));
            B.On(g.AddComponent<Button>().onClick, e.OnClick);
            if (e is CTouchElement)
            {
                e.Set("_buttonPref", B.Button(null, "Hotspot", null, null, "hotspot")).Set("_touchTutorial", B.Image(null, "TouchHint", "touch_hint", false).gameObject.Size(60, 60))
                    .Set("_audioPlayImg", B.Art("audio_play")).Set("_audioStopImg", B.Art("audio_stop"));
            }
            else
            {
                e.Set("_zoomButton", B.Button(g.transform, "Zoom", null, e.OnClick, "zoom").gameObject.At(0.9f, 0, 1, 0.2f));
            }
            return e;
        }

        static CTabbedSpriteElement TabsEl()
        {
            GameObject g = B.Node("Tabs").Size(1000, 400);
            Image tPicture = B.Image(g.transform, "Picture");
            tPicture.preserveAspect = true;
            RectTransform tGrid = (RectTransform)B.Node("Buttons", g.transform).At(0, 0, 1, 0).transform;
            tGrid.pivot = new Vector2(0.5f, 0);
            GridLayoutGroup tLayout = tGrid.gameObject.AddComponent<GridLayoutGroup>();
            tLayout.cellSize = new Vector2(500, 80);
            tLayout.spacing = new Vector2(0, 10);
            CTabSprite tTab = B.Prefab(() =>
            {
                Button b = B.Button(null, "Tab", "", null, "tab");
                CTabSprite s = b.gameObject.AddComponent<CTabSprite>().Set("_text", b.GetComponentInChildren<TextMeshProUGUI>()).Set("_image", b.GetComponent<Image>());
                B.On(b.onClick, s.Action);
                return s;
            });
            return g.AddComponent<CTabbedSpriteElement>().Set("_image", tPicture).Set("_buttonsGrid", tLayout).Set("_buttonPref", tTab);
        }

        // Pictures blended by a slider or, for an animation, a wheel; the part below the pictures holds the pointers and
        // the control.
        static CSequenceElement SequenceEl(string aName, bool aWheel)
        {
            float tBelow = aWheel ? 260 : 140;
            GameObject g = B.Node(aName).Size(1000, 300);
            Image tTop = B.Image(g.transform, "Top"), tBottom = B.Image(g.transform, "Bottom");
            foreach (Image i in new[] { tTop, tBottom })
            {
                i.preserveAspect = true;
                ((RectTransform)i.transform).offsetMin = new Vector2(0, tBelow);
            }
            GameObject tPointers = B.Node("Pointers", g.transform).At(0.1f, 0, 0.9f, 0);
            ((RectTransform)tPointers.transform).offsetMin = new Vector2(0, tBelow - 50);
            ((RectTransform)tPointers.transform).offsetMax = new Vector2(0, tBelow - 20);
            CSequenceElement s = g.AddComponent<CSequenceElement>();
            GameObject tWheel = B.Image(g.transform, "Wheel", "wheel").gameObject;
            RectTransform tWheelRt = (RectTransform)tWheel.transform;
            tWheelRt.anchorMin = tWheelRt.anchorMax = new Vector2(0.5f, 0);
            tWheelRt.sizeDelta = new Vector2(200, 200);
            tWheelRt.anchoredPosition = new Vector2(0, 105);
            if (aWheel)
            {
                Trigger(tWheel, EventTriggerType.PointerDown, s.StopPagination);
                Trigger(tWheel, EventTriggerType.PointerUp, s.ResumePagination);
            }
            else
            {
                tWheel.SetActive(false);
                Slider tSlider = B.Slider(g.transform, "Slider");
                RectTransform tSliderRt = (RectTransform)tSlider.gameObject.At(0.1f, 0, 0.9f, 0).transform;
                tSliderRt.offsetMin = new Vector2(0, 20);
                tSliderRt.offsetMax = new Vector2(0, 70);
                B.On(tSlider.onValueChanged, s.SetValue);
                Trigger(tSlider.gameObject, EventTriggerType.PointerDown, s.StopPagination);
                Trigger(tSlider.gameObject, EventTriggerType.PointerUp, s.OnPointerUp);
                Trigger(tSlider.gameObject, EventTriggerType.PointerUp, s.ResumePagination);
                s.Set("_slider", tSlider);
            }
            return s.Set("_top", tTop).Set("_bottom", tBottom).Set("_loading", B.Image(g.transform, "Loading", "loading", false).gameObject.Size(100, 100))
                .Set("_pointerSprite", B.Art("pointer")).Set("_pointerSpriteSelected", B.Art("pointer_on")).Set("_pointerPref", B.Image(null, "Pointer", "pointer", false))
                .Set("_pointersRoot", tPointers.transform).Set("wheel", tWheel.AddComponent<Wheel>()).Set("_usesWheel", aWheel).Set("_heightFactor", tBelow);
        }

        // The mascot: tapping it shows or hides its tip.
        static SparkElement SparkEl(FontData aFont)
        {
            GameObject g = B.Node("Spark").Size(1000, 100);
            Image tBlocker = B.Image(g.transform, "Blocker", null, false);
            Button tCritter = B.Button(g.transform, "Edi", null, null, "edi");
            tCritter.gameObject.At(0, 0, 0.2f, 1);
            UIElement tBubble = B.Menu(g.transform, "Bubble", null, true);
            tBubble.gameObject.At(0.22f, 0, 1, 1).AddComponent<Image>().sprite = B.Art("bubble");
            SparkElement s = g.AddComponent<SparkElement>().Set("_tmp", B.Text(tBubble.transform, "Text", "", 32)).Set("_fontPortrait", aFont)
                .Set("textContainer", tBubble).Set("critterAnimator", tCritter.gameObject.AddComponent<Animator>()).Set("blocker", tBlocker);
            B.On(tCritter.onClick, s.OnClick);
            return s;
        }

        static CWordCompleteElement WordEl()
        {
            Button b = B.Button(null, "Word", "Vocabulario: completa la oración", null, "word_button");
            b.gameObject.Size(1000, 100);
            CWordCompleteElement w = b.gameObject.AddComponent<CWordCompleteElement>();
            B.On(b.onClick, w.Show);
            return w;
        }

        static TextUrlButton UrlEl()
        {
            Button b = B.Button(null, "UrlButton", null, null, "url_button");
            b.gameObject.Size(1000, 90);
            TextUrlButton u = b.gameObject.AddComponent<TextUrlButton>().Set("_text", B.LegacyText(b.transform, "Label", "", 32));
            B.On(b.onClick, u.GoTo);
            return u;
        }

        // The unit's games with their stars, and Play.
        static GameContent GamesPage()
        {
            GameObject g = B.Node("GamesPage");
            Canvas tCanvas = g.AddComponent<Canvas>();
            TextMeshProUGUI tTitle = PageTitle(g);
            GameObject tContent = B.Node("Content", g.transform).At(0.05f, 0.02f, 0.95f, 0.92f);
            Image tBanner = B.Image(tContent.transform, "Banner", "games_banner", false);
            tBanner.gameObject.At(0.2f, 0.8f, 0.8f, 1);
            Image[] tStars = new Image[3];
            for (int i = 0; i < 3; i++) tStars[i] = B.Image(tContent.transform, "UnitStar" + (i + 1), "star_empty", false).gameObject.At(0.29f + 0.14f * i, 0.72f, 0.43f + 0.14f * i, 0.79f).GetComponent<Image>();
            ScrollRect tScroll = Scroll(tContent.transform, "Games", 0.2f, 0.7f, out RectTransform tList);
            B.Layout<VerticalLayoutGroup>(tList.gameObject, 0, TextAnchor.UpperLeft, true);
            GameContent tPage = g.AddComponent<GameContent>();
            B.Button(tContent.transform, "Play", "Jugar", tPage.Play).gameObject.At(0.25f, 0.1f, 0.75f, 0.18f);
            GameObject tSeparator = B.Image(null, "Separator", "separator", false).gameObject;
            Size(tSeparator, -1, 4);
            tContent.AddComponent<GamesStartMenu>().Set("_root", tList).Set("_gameButton", GameButtonEl()).Set("_separator", tSeparator).Set("_unitStars", tStars)
                .Set("_emptyStar", B.Art("star_empty")).Set("_wholeStar", B.Art("star")).Set("_scrollView", tScroll);
            return tPage.Set("_tmpTitle", tTitle).Set("_canvas", tCanvas).Set("_image", tBanner).Set("_content", tContent.transform);
        }

        static GameObject GameButtonEl()
        {
            Button b = B.Button(null, "GameButton", null, null, "game_button");
            Size(b.gameObject, -1, 140);
            Image tIcon = B.Image(b.transform, "Icon", null, false);
            tIcon.gameObject.At(0.02f, 0.1f, 0.16f, 0.9f);
            TextMeshProUGUI tName = B.Text(b.transform, "Name", "", 36);
            tName.gameObject.At(0.2f, 0.45f, 1, 0.95f);
            Image[] tStars = new Image[3];
            for (int i = 0; i < 3; i++) tStars[i] = B.Image(b.transform, "Star" + (i + 1), "star_empty", false).gameObject.At(0.2f + 0.08f * i, 0.05f, 0.27f + 0.08f * i, 0.4f).GetComponent<Image>();
            b.gameObject.AddComponent<GameButton>().Set("_text", tName).Set("_stars", tStars).Set("_emptyStar", B.Art("star_empty")).Set("_wholeStar", B.Art("star"))
                .Set("_gameIcon", tIcon).Set("LoadingAnimation", B.Image(b.transform, "Loading", "loading", false).gameObject.Hide())
                .Set("icoMemory", B.Art("ico_memory")).Set("icoWordsearch", B.Art("ico_wordsearch")).Set("icoDragNDrop", B.Art("ico_dragndrop"))
                .Set("icoTrueFalse", B.Art("ico_truefalse")).Set("icoCategory", B.Art("ico_category")).Set("icoMultipleChoice", B.Art("ico_multiplechoice"))
                .Set("icoBalloons", B.Art("ico_balloons")).Set("icoPuzzle", B.Art("ico_puzzle")).Set("icoCatgame", B.Art("ico_catgame"));
            return b.gameObject;
        }
    }
}
