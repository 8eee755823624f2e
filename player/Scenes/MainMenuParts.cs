// The main menu's menus: unit index (with its popup and the card-game button), options (with the activation key,
// rating, credits and data actions), search, students.
using System;
using System.Reflection;
using DoozyUI;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void IndexPart(Menus m)
    {
        // Index is added to the index menu's own object. Everything built below is handed to it at
        // the end.
        Index tIndex = m.index.gameObject.AddComponent<Index>();
        // The logo over the unit list (MainMenu's logoGameObject and unitList).
        GameObject tLogo = B.Image(m.index.transform, "Logo", "logo").gameObject.At(0.2f, 0.86f, 0.8f, 0.99f);
        (ScrollRect tScroll, RectTransform tContent) = Scroll(m.index.transform, "Scroll", 0, 0, 1, 0.85f);
        // MainMenu gets the logo and the scroll view's transforms under the names it uses.
        m.main.Set("logoGameObject", tLogo.transform).Set("unitList", tScroll.transform);
        // This is the VerticalLayoutGroup that List put on the scroll content. It goes to Index as
        // _content.
        VerticalLayoutGroup tLayout = tContent.GetComponent<VerticalLayoutGroup>();
        // Units and Extra are two fitted lists stacked in that content, units first.
        Transform tUnits = List(tContent, "Units", 20).transform;
        Transform tExtra = List(tContent, "Extra", 20).transform;

        UnitButton tUnitPrefab = B.Prefab(() =>
        {
            // A unit tile is 320 high. Its cover is a child of the mask at x 0.03–0.97, so the
            // Mask added below clips the cover to that area.
            GameObject g = Row(null, "UnitButton", 320, "unit_tile");
            UnitButton u = g.AddComponent<UnitButton>();
            GameObject tContentObj = B.Node("Content", g.transform);
            Image tMask = B.Image(tContentObj.transform, "Mask", "unit_mask");
            tMask.gameObject.At(0.03f, 0.05f, 0.97f, 0.95f);
            Image tCover = B.Image(tMask.transform, "Cover");
            // The shade covers y 0.05–0.35, where the grade (0.22–0.34) and title (0.07–0.22)
            // labels sit. The number sits at the top left.
            GameObject tShade = B.Image(tContentObj.transform, "Shade", "unit_shade", false).gameObject.At(0.03f, 0.05f, 0.97f, 0.35f);
            u.Set("_unitNumber", Label(tContentObj.transform, "Number", 0.05f, 0.7f, 0.2f, 0.95f, 56))
             .Set("_grade", Label(tContentObj.transform, "Grade", 0.05f, 0.22f, 0.95f, 0.34f, 28))
             .Set("_title", Label(tContentObj.transform, "Title", 0.05f, 0.07f, 0.95f, 0.22f, 40))
             .Set("_image", tCover).Set("_button", g.AddComponent<Button>()).Set("_content", tContentObj).Set("shade", tShade)
             .Set("maskComponent", tMask.gameObject.AddComponent<Mask>());
            // A tap on the tile calls u.ShowIndex.
            B.On(g.GetComponent<Button>().onClick, u.ShowIndex);
            return u;
        });
        // A course title reuses UnitButton, 100 high, with only _title and _content set and no
        // Button.
        UnitButton tTitlePrefab = B.Prefab(() =>
        {
            GameObject g = Row(null, "CourseTitle", 100);
            GameObject tContentObj = B.Node("Content", g.transform);
            return g.AddComponent<UnitButton>().Set("_title", Label(tContentObj.transform, "Title", 0.05f, 0, 0.95f, 1, 44)).Set("_content", tContentObj);
        });
        GameObject tCardGamePrefab = B.Prefab(() =>
        {
            GameObject g = Row(null, "CardGameButton", 160, "card_game");
            // The button's click calls CardGameButton.Click on the same object.
            B.On(g.AddComponent<Button>().onClick, g.AddComponent<CardGameButton>().Click);
            Label(g.transform, "Label", 0, 0, 1, 1, 44).text = "Juego de cartas";
            return g;
        });

        // The popup is parented to the main canvas rather than the index menu. The two course
        // images go as CCNN_CourseImages.
        tIndex.Set("_indexPopup", IndexPopupPanel(m.canvas.transform)).Set("_unitButtonPrefab", tUnitPrefab).Set("_courseTitlePrefab", tTitlePrefab)
            .Set("_cardGameButtonPrefab", tCardGamePrefab).Set("_unitsRoot", tUnits).Set("_extraRoot", tExtra).Set("_content", tLayout)
            .Set("_scroll", tScroll).Set("CCNN_CourseImages", new[] { B.Art("ccnn_course_1"), B.Art("ccnn_course_2") });
    }

    /// <summary>The unit popup: letter, title, stars and a button for each of the default sections.</summary>
    static IndexPopup IndexPopupPanel(Transform aParent)
    {
        UIElement e = B.Menu(aParent, "IndexPopup");
        B.Image(e.transform, "Shade", "shade");
        Transform p = B.Image(e.transform, "Panel", "popup").gameObject.At(0.05f, 0.15f, 0.95f, 0.85f).transform;
        // The star strip spans x 0.3–0.7 at y 0.74–0.8.
        UnitStars tStars = B.Node("Stars", p).At(0.3f, 0.74f, 0.7f, 0.8f).AddComponent<UnitStars>();
        Image[] tStarImages = new Image[3];
        // Star i spans i/3 to (i+1)/3 of the strip: star 2 covers 0.333–0.667.
        for (int i = 0; i < 3; i++) tStarImages[i] = B.Image(tStars.transform, "Star" + (i + 1), "star_empty").gameObject.At(i / 3f, 0, (i + 1) / 3f, 1).GetComponent<Image>();
        tStars.Set("_stars", tStarImages).Set("_emptyStar", B.Art("star_empty")).Set("_wholeStar", B.Art("star_full"));
        // The number of section buttons follows GetDefaultSectionNames. Each button gets its index
        // as _section and calls Go on click.
        string[] tNames = IndexPopup.GetDefaultSectionNames();
        CSectionButton[] tButtons = new CSectionButton[tNames.Length];
        for (int i = 0; i < tNames.Length; i++)
        {
            Button b = B.Button(p, "Section" + (i + 1), tNames[i]);
            // Buttons are 0.09 tall and step down by 0.11. Section 1 spans 0.6–0.69 and section 5
            // spans 0.16–0.25; a sixth, at 0.05–0.14, would reach the Close band at 0.02–0.08.
            b.gameObject.At(0.1f, 0.6f - i * 0.11f, 0.9f, 0.69f - i * 0.11f);
            tButtons[i] = b.gameObject.AddComponent<CSectionButton>().Set("_section", i);
            B.On(b.onClick, tButtons[i].Go);
        }
        B.On(B.Button(p, "Close", "Cerrar").onClick, e.Hide, false);
        // The button reference was not kept, so it is found by name. Find returns a direct child
        // named "Close".
        p.Find("Close").gameObject.At(0.3f, 0.02f, 0.7f, 0.08f);
        // The unit number and title labels take the top of the panel, 0.88–0.98 and 0.8–0.88.
        return e.gameObject.AddComponent<IndexPopup>().Set("_stars", tStars).Set("_buttons", tButtons)
            .Set("_unitNumText", Label(p, "Number", 0.1f, 0.88f, 0.9f, 0.98f, 64)).Set("_unitTitle", Label(p, "Title", 0.1f, 0.8f, 0.9f, 0.88f, 44));
    }

    static void OptionsPart(Menus m)
    {
        Transform tRoot = m.options.transform;
        GameObject tContent = B.Node("Content", tRoot);
        // Rows stack with 40 padding at the sides, 20 at the top and bottom, and 8 between rows.
        VerticalLayoutGroup tLayout = tContent.AddComponent<VerticalLayoutGroup>();
        tLayout.padding = new RectOffset(40, 40, 20, 20);
        tLayout.spacing = 8;
        OptionsMenu tOptions = m.options.gameObject.AddComponent<OptionsMenu>();
        m.options.useInAnimationsStartEvents = true;
        // OnShow runs each time the options menu starts its in-animation; the line above turns
        // those start events on.
        B.On(m.options.onInAnimationsStart, tOptions.OnShow);

        Transform r = Row(tContent.transform, "Header", 90).transform;
        Label(r, "Title", 0, 0, 0.7f, 1, 56).text = "Opciones";
        // The version label gets ShowVersion and no text here.
        Label(r, "Version", 0.7f, 0, 1, 1, 28).gameObject.AddComponent<ShowVersion>();

        r = Row(tContent.transform, "FontSize", 90).transform;
        Label(r, "Label", 0, 0, 0.4f, 1, 32).text = "Tamaño de letra";
        // A- and A+ pass -1 and 1 to ModFont. Tamaño normal calls ResetFontSize.
        B.On(RowButton(r, "Smaller", "A-", 0.4f, 0.55f).onClick, tOptions.ModFont, -1);
        B.On(RowButton(r, "Bigger", "A+", 0.57f, 0.72f).onClick, tOptions.ModFont, 1);
        B.On(RowButton(r, "Normal", "Tamaño normal", 0.74f, 1).onClick, tOptions.ResetFontSize);

        r = Row(tContent.transform, "Look", 90).transform;
        Toggle tNight = B.Toggle(r, "NightMode", "Modo nocturno");
        tNight.gameObject.At(0, 0, 0.45f, 1);
        B.On(tNight.onValueChanged, tOptions.SetNightMode);
        // Both font buttons call SetFont, with the strings "Sans" and "Serif".
        B.On(RowButton(r, "Sans", "Sans", 0.5f, 0.74f).onClick, tOptions.SetFont, "Sans");
        B.On(RowButton(r, "Serif", "Serif", 0.76f, 1).onClick, tOptions.SetFont, "Serif");

        // One mute button per channel; music, FX and voice wait on the master volume.
        r = Row(tContent.transform, "Volumes", 110).transform;
        string[] tChannels = { "General", "Música", "Efectos", "Voz" };
        Button[] tMutes = new Button[4];
        // MuteButton's nested enum Type is non-public, so it is fetched by reflection.
        // Enum.ToObject then turns the loop index into that enum's value i, so the channel order
        // General, Música, Efectos, Voz maps to values 0 to 3. If no such nested type exists,
        // tType is null and Enum.ToObject throws.
        Type tType = typeof(MuteButton).GetNestedType("Type", BindingFlags.NonPublic);
        for (int i = 0; i < 4; i++)
        {
            // Button i spans i/4 to (i + 0.9)/4 of the row: button 1 covers 0–0.225 and button 4
            // covers 0.75–0.975.
            tMutes[i] = RowButton(r, "Mute" + tChannels[i], tChannels[i], i / 4f, (i + 0.9f) / 4f, "sound_on");
            MuteButton tMute = tMutes[i].gameObject.AddComponent<MuteButton>().Set("_type", Enum.ToObject(tType, i))
                .Set("_soundImage", B.Art("sound_on")).Set("_muteImage", B.Art("sound_off"));
            B.On(tMutes[i].onClick, tMute.ToggleMute);
        }
        // The General button also calls ToggleGeneralVolume. Only the other three go to
        // OptionsMenu as _muteButtons.
        B.On(tMutes[0].onClick, tOptions.ToggleGeneralVolume);
        tOptions.Set("_muteButtons", new[] { tMutes[1], tMutes[2], tMutes[3] }).Set("_content", (RectTransform)tContent.transform);

        r = Row(tContent.transform, "Screen", 90).transform;
        Toggle tFull = B.Toggle(r, "Fullscreen", "Pantalla completa");
        // CFullscreenToggle is added to the toggle's object.
        tFull.gameObject.At(0, 0, 0.6f, 1).AddComponent<CFullscreenToggle>();

        // The key panel is parented to the main canvas, and MainMenu gets it as _keyMenu.
        KeyMenu tKey = KeyPanel(m.canvas.transform);
        m.main.Set("_keyMenu", tKey);
        B.On(OptionButton(tContent.transform, "ActivationKey", "Clave de activación").onClick, tKey.Show);
        B.On(OptionButton(tContent.transform, "Rate", "Calificar aplicación").onClick, m.main.ShowRatingMessage);
        CreditsPopup tCredits = CreditsPanel(m.canvas.transform);
        // Two buttons share the label Créditos and both open the same popup. MainMenu gets them as
        // the credits array.
        GameObject[] tCreditButtons = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            Button b = OptionButton(tContent.transform, i == 0 ? "Credits" : "CreditsAlt", "Créditos");
            B.On(b.onClick, tCredits.Show);
            tCreditButtons[i] = b.gameObject;
        }
        m.main.Set("credits", tCreditButtons);
        // Resetting, removing data and quitting go through MainMenu's confirm methods. ForceUpdate
        // and Logout act straight from the click.
        B.On(OptionButton(tContent.transform, "ResetDefaults", "Restablecer opciones").onClick, m.main.ConfirmResetDefault);
        B.On(OptionButton(tContent.transform, "RemoveData", "Borrar datos descargados").onClick, m.main.ConfirmRemoveData);
        B.On(OptionButton(tContent.transform, "ForceUpdate", "Forzar actualización").onClick, m.main.ForceUpdate);
        B.On(OptionButton(tContent.transform, "Logout", "Cerrar sesión").onClick, tOptions.Logout);
        B.On(OptionButton(tContent.transform, "Quit", "Salir").onClick, m.main.ConfirmQuit);
    }

    /// <summary>The activation key panel; its key is left unset, as no key is made here.</summary>
    static KeyMenu KeyPanel(Transform aParent)
    {
        UIElement e = B.Menu(aParent, "KeyMenu");
        B.Image(e.transform, "Shade", "shade");
        Label(e.transform, "Title", 0.1f, 0.6f, 0.9f, 0.7f, 40).text = "Ingresa tu clave de activación";
        Image tField = B.Image(e.transform, "KeyInput", "field");
        tField.gameObject.At(0.1f, 0.5f, 0.9f, 0.58f);
        // A legacy InputField with legacy text, unlike the search box, which uses a
        // TMP_InputField.
        InputField tInput = tField.gameObject.AddComponent<InputField>();
        tInput.textComponent = B.LegacyText(tField.transform, "Text");
        KeyMenu k = e.gameObject.AddComponent<KeyMenu>().Set("_keyInput", tInput);
        // Activar calls k.EnterKey. The button is found again by name on the next line to place
        // it.
        B.On(B.Button(e.transform, "Activate", "Activar").onClick, k.EnterKey);
        e.transform.Find("Activate").gameObject.At(0.1f, 0.38f, 0.45f, 0.46f);
        B.On(B.Button(e.transform, "Close", "Cerrar").onClick, e.Hide, false);
        e.transform.Find("Close").gameObject.At(0.55f, 0.38f, 0.9f, 0.46f);
        return k;
    }

    static CreditsPopup CreditsPanel(Transform aParent)
    {
        UIElement e = B.Menu(aParent, "CreditsPopup");
        B.Image(e.transform, "Shade", "shade");
        Label(e.transform, "Text", 0.1f, 0.5f, 0.9f, 0.7f, 36).text = "Créditos\nContenidos, programación y arte del equipo del libro.";
        CreditsPopup c = e.gameObject.AddComponent<CreditsPopup>();
        // Cerrar calls CreditsPopup.Hide, not the UIElement's Hide with false that other Close
        // buttons use.
        B.On(B.Button(e.transform, "Close", "Cerrar").onClick, c.Hide);
        e.transform.Find("Close").gameObject.At(0.3f, 0.38f, 0.7f, 0.46f);
        return c;
    }

    /// <summary>The menu the rating prompt opens (MainMenu's sixth menu).</summary>
    static void RatingPart(Menus m)
    {
        Label(m.rating.transform, "Text", 0.1f, 0.5f, 0.9f, 0.7f, 40).text = "¡Gracias! Califica la aplicación en la tienda.";
        Button b = B.Button(m.rating.transform, "Back", "Volver");
        b.gameObject.At(0.3f, 0.38f, 0.7f, 0.46f);
        // Volver calls ShowMenu with 1 on the bottom bar.
        B.On(b.onClick, m.bottom.ShowMenu, 1);
    }

    static void SearchPart(Menus m)
    {
        Transform t = m.search.transform;
        SearchMenu s = m.search.gameObject.AddComponent<SearchMenu>();
        TMP_InputField tInput = B.Input(t, "SearchInput", "Buscar");
        tInput.gameObject.At(0.05f, 0.92f, 0.95f, 0.98f);
        // AddVoidPersistentListener stores a persistent call to OnEditFinished that takes no
        // argument, so the edited string is not passed.
        UnityEventTools.AddVoidPersistentListener(tInput.onEndEdit, s.OnEditFinished);
        // The notification and the loading label share the same rectangle, 0.87–0.91. The loading
        // label reads "Buscando...".
        TextMeshProUGUI tNotification = Label(t, "Notification", 0.05f, 0.87f, 0.95f, 0.91f, 32);
        GameObject tLoading = Label(t, "Loading", 0.05f, 0.87f, 0.95f, 0.91f, 32).gameObject;
        tLoading.GetComponent<TextMeshProUGUI>().text = "Buscando...";
        (ScrollRect tScroll, RectTransform tResults) = Scroll(t, "Scroll", 0, 0, 1, 0.86f);
        // With childControlHeight off, each result keeps its own height: 240 for a page and 140
        // for a unit.
        tResults.GetComponent<VerticalLayoutGroup>().childControlHeight = false;

        PageResultButton tPagePrefab = B.Prefab(() =>
        {
            GameObject g = B.Image(null, "PageResult", "result").gameObject;
            ((RectTransform)g.transform).sizeDelta = new Vector2(0, 240);
            PageResultButton p = g.AddComponent<PageResultButton>();
            B.On(g.AddComponent<Button>().onClick, p.GoToPage);
            return p.Set("pageTitleMesh", Label(g.transform, "Title", 0.05f, 0.7f, 0.95f, 0.95f, 34))
                .Set("pageSnippetMesh", Label(g.transform, "Snippet", 0.05f, 0.2f, 0.95f, 0.7f, 28))
                .Set("pageTagMesh", Label(g.transform, "Tags", 0.05f, 0.02f, 0.95f, 0.2f, 24));
        });
        UnitSearchButton tUnitPrefab = B.Prefab(() =>
        {
            GameObject g = B.Node("UnitResult");
            ((RectTransform)g.transform).sizeDelta = new Vector2(0, 140);
            UnitSearchButton u = g.AddComponent<UnitSearchButton>();
            GameObject tContentObj = B.Node("Content", g.transform);
            // The header is anchored to the top, full width, pivoting at its top edge, and is 140
            // high.
            RectTransform tHeader = (RectTransform)B.Image(tContentObj.transform, "Header", "unit_header").transform;
            tHeader.anchorMin = new Vector2(0, 1); tHeader.anchorMax = Vector2.one; tHeader.pivot = new Vector2(0.5f, 1);
            tHeader.sizeDelta = new Vector2(0, 140);
            Image tIcon = B.Image(tHeader, "Icon", "unit_icon");
            tIcon.gameObject.At(0.02f, 0.1f, 0.12f, 0.9f);
            // The pages list keeps its parent's anchors. offsetMax of -140 starts it just below
            // the header, and its rows keep their own heights.
            RectTransform tPages = (RectTransform)List(tContentObj.transform, "Pages", 10, false).transform;
            tPages.offsetMax = new Vector2(0, -140);
            tPages.GetComponent<VerticalLayoutGroup>().childControlHeight = false;
            return u.Set("_unitNumber", Label(tHeader, "Number", 0.14f, 0.5f, 0.3f, 1, 48)).Set("_grade", Label(tHeader, "Grade", 0.3f, 0.5f, 1, 1, 28))
                .Set("_title", Label(tHeader, "Title", 0.14f, 0, 1, 0.5f, 40)).Set("_content", tContentObj).Set("unitTransform", tHeader)
                .Set("resultsParent", tPages.transform).Set("pageResultPrefab", tPagePrefab)
                .Set("_images", new[] { tIcon }).Set("_sprites", new[] { B.Art("unit_icon") });
        });
        s.Set("textNotification", tNotification).Set("_scroll", tScroll).Set("textInput", tInput).Set("_unitButtonPrefab", tUnitPrefab)
            .Set("_unitsRoot", tResults).Set("loadingGameObject", tLoading);
    }

    static void StudentsPart(Menus m)
    {
        Transform t = m.students.transform;
        Label(t, "Title", 0.05f, 0.92f, 0.95f, 0.98f, 56).text = "Alumnos";
        StudentsMenu s = m.students.gameObject.AddComponent<StudentsMenu>();
        GameObject tLines = List(t, "Lines", 10);
        // Moves the list's top edge 160 below the menu's top, leaving room for the title at
        // 0.92–0.98.
        tLines.GetComponent<RectTransform>().offsetMax = new Vector2(0, -160);

        StudentLine tLinePrefab = B.Prefab(() =>
        {
            GameObject g = Row(null, "StudentLine", 140, "student_line");
            StudentLine l = g.AddComponent<StudentLine>();
            l.Name = Label(g.transform, "Name", 0.03f, 0.5f, 0.6f, 0.95f, 36);
            // A placeholder name; the line's Name label receives it.
            l.Name.text = "<nombre> <apellido>";
            l.Score = Label(g.transform, "Score", 0.03f, 0.05f, 0.3f, 0.5f, 30);
            Transform tStars = B.Image(g.transform, "Stars", "stars_empty").gameObject.At(0.32f, 0.1f, 0.62f, 0.45f).transform;
            RectTransform tFull = (RectTransform)B.Image(tStars, "Full", "stars_full").transform;
            // The full-stars image is anchored and pivoted at the strip's bottom-left, 300×50. It
            // goes to the line as StarFullMask.
            tFull.anchorMin = tFull.anchorMax = tFull.pivot = new Vector2(0, 0);
            tFull.sizeDelta = new Vector2(300, 50);
            l.StarFullMask = tFull;
            // Ver calls l.OnNextClick.
            B.On(RowButton(g.transform, "Next", "Ver", 0.75f, 0.97f).onClick, l.OnNextClick);
            return l;
        });
        StudentUnitCard tCardPrefab = B.Prefab(() =>
        {
            GameObject g = Row(null, "UnitCard", 120, "student_card");
            StudentUnitCard c = g.AddComponent<StudentUnitCard>();
            c.UnitName = Label(g.transform, "Unit", 0.03f, 0.5f, 0.7f, 0.95f, 34);
            c.ActivityCount = Label(g.transform, "Activities", 0.03f, 0.05f, 0.3f, 0.5f, 28);
            c.StarCount = Label(g.transform, "Stars", 0.72f, 0.2f, 0.97f, 0.8f, 34);
            c.Time = Label(g.transform, "Time", 0.35f, 0.05f, 0.7f, 0.5f, 28);
            return c;
        });

        UIElement tPanel = B.Menu(t, "StudentPanel");
        B.Image(tPanel.transform, "Background", "background");
        GameObject tCards = List(tPanel.transform, "Cards", 10);
        // As with the lines list, the cards start 160 below the panel's top.
        tCards.GetComponent<RectTransform>().offsetMax = new Vector2(0, -160);
        B.On(RowButton(tPanel.transform, "Back", "Volver", 0.75f, 0.95f).onClick, tPanel.Hide, false);
        // Found by name to move it to the panel's top right, 0.7–0.95.
        tPanel.transform.Find("Back").gameObject.At(0.7f, 0.92f, 0.95f, 0.98f);
        s.Set("_linePrefab", tLinePrefab).Set("_linesRoot", tLines.transform).Set("_cardPrefab", tCardPrefab).Set("_cardsRoot", tCards.transform)
            .Set("_studentPanel", tPanel).Set("_studentName", Label(tPanel.transform, "Name", 0.05f, 0.92f, 0.7f, 0.98f, 48));
    }

    // ---- small builders for these menus ----

    static TextMeshProUGUI Label(Transform aParent, string aName, float x0, float y0, float x1, float y1, float aSize)
    {
        // Each label starts with empty text at the given anchors and font size.
        TextMeshProUGUI t = B.Text(aParent, aName, "", aSize);
        t.gameObject.At(x0, y0, x1, y1);
        return t;
    }

    /// <summary>A list's row: a fixed preferred height, with an image when given.</summary>
    static GameObject Row(Transform aParent, string aName, float aHeight, string aSprite = null)
    {
        // A null aSprite gives a plain node; otherwise the row is an image. Either way, the
        // LayoutElement's preferred height sets its height in a list.
        GameObject g = aSprite == null ? B.Node(aName, aParent) : B.Image(aParent, aName, aSprite).gameObject;
        g.AddComponent<LayoutElement>().preferredHeight = aHeight;
        return g;
    }

    static Button RowButton(Transform aRow, string aName, string aLabel, float x0, float x1, string aSprite = "button")
    {
        Button b = B.Button(aRow, aName, aLabel, null, aSprite);
        // The button fills the row's height from 0.05 to 0.95. Its x range comes from the caller,
        // and its sprite defaults to "button".
        b.gameObject.At(x0, 0.05f, x1, 0.95f);
        return b;
    }

    static Button OptionButton(Transform aList, string aName, string aLabel)
    {
        Button b = B.Button(aList, aName, aLabel);
        // Option buttons are 80 high and get no handler here; callers add one through B.On.
        b.gameObject.AddComponent<LayoutElement>().preferredHeight = 80;
        return b;
    }

    /// <summary>A vertical list that grows to its rows, from the top of its parent.</summary>
    static GameObject List(Transform aParent, string aName, float aSpacing, bool aFit = true)
    {
        GameObject g = B.Node(aName, aParent);
        B.Layout<VerticalLayoutGroup>(g, aSpacing, TextAnchor.UpperLeft, true);
        // With aFit false, only the layout group is added and the anchors are left alone.
        if (!aFit) return g;
        RectTransform rt = (RectTransform)g.transform;
        // Anchored to the top edge across the full width, pivoting at its top, with a zero size.
        // The ContentSizeFitter then sets the height to the preferred size, so the list grows
        // downwards as rows are added.
        rt.anchorMin = new Vector2(0, 1); rt.anchorMax = Vector2.one; rt.pivot = new Vector2(0.5f, 1);
        rt.sizeDelta = Vector2.zero;
        g.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        return g;
    }

    /// <summary>A vertical scroll view (viewport with a mask) whose content is a growing list.</summary>
    static (ScrollRect, RectTransform) Scroll(Transform aParent, string aName, float x0, float y0, float x1, float y1)
    {
        ScrollRect s = B.Node(aName, aParent).At(x0, y0, x1, y1).AddComponent<ScrollRect>();
        // Scrolls only vertically.
        s.horizontal = false;
        Image tViewport = B.Image(s.transform, "Viewport");
        // showMaskGraphic false hides the viewport's image but keeps its clipping.
        tViewport.gameObject.AddComponent<Mask>().showMaskGraphic = false;
        s.viewport = (RectTransform)tViewport.transform;
        // The content is a fitted list with spacing 20. The same RectTransform is both s.content
        // and the second item returned.
        s.content = (RectTransform)List(tViewport.transform, "Content", 20).transform;
        return (s, s.content);
    }
}
