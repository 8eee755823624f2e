// The book reader (J6-J9, J15), on the server stand-in's unit 10: pages 100-106, the last one the games page.
// alumna2 and profesor have course 1 only, so the book opened with no unit shows unit 10.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the player through the book scene and checks what its screen print shows after clicks,
/// keys, swipes, drags and waits. Most tests start from Book, which signs in and waits for page
/// one; tests that need changed content first call Server. J9 puts a Proxy between the player and
/// the server so the network can be cut and restored while pages are left. The in-process classes
/// build book components directly and call their methods, for cases no run reaches.
/// </summary>
public class BookTests
{
    // Page 2's link paragraph: "ver página 3" and "sitio" (text metric: 18 px a character at 36).
    const string PAGE_LINK = "click 600,1092", URL_LINK = "click 415,1049";
    /// <summary>
    /// Object path prefixes inside the pager: the child named "Page 1" holds the second page and
    /// "Page 2" the third, so each name is one less than the page number shown.
    /// </summary>
    const string PAGE2 = "Page 1/BasicPage(Clone)/", PAGE3 = "Page 2/BasicPage(Clone)/";

    /// <summary>
    /// Extra arguments go straight to PlayerRun, so a test can point the book at its own server
    /// with "--server" and a URL. The wait for "1 / 7" makes sure the book has loaded before the
    /// test's first action.
    /// </summary>
    static PlayerRun Book(string aUser = "alumna2", params string[] aArgs)
    {
        PlayerRun p = new PlayerRun(null, aArgs);
        p.SignIn(aUser);
        p.Do("scene book");
        p.Expect("wait 2", "PageNumber: \"1 / 7\"");
        return p;
    }

    /// <summary>The server stand-in on its content plus a second touch picture on page 3, a third tab and a one-picture
    /// sequence on page 5, and first on page 2 an extra content of a type that no menu button takes.</summary>
    static ServerStub Server()
    {
        // Every edit below is written into this copy, and the server is started on it only after
        // both files are saved.
        string tDir = PlayerRun.CopyOfTheServersContent();
        JArray tPages = JArray.Parse(File.ReadAllText(Path.Combine(tDir, "pages.json"))), tExtras = JArray.Parse(File.ReadAllText(Path.Combine(tDir, "extra_contents.json")));
        // Finds a page by its id; First throws if the id is absent, so a changed content set fails
        // here rather than later.
        JToken Page(int aId) => tPages.First(t => (int)t["id"] == aId);
        // Adds a second touch picture with one hotspot to page 102, the third page, after its
        // existing text.
        Page(102)["text"] = (string)Page(102)["text"] + "<touch src=\"u10_plant.png\" alt=\"Otra planta\"><button x=\"100\" y=\"100\" width=\"80\" height=\"80\" text=\"La hoja\">u10_leaf.png</button></touch>";
        // Puts a third tab button before the closing tabs tag and a one-picture sequence after it.
        // If the page had no "</tabs>", Replace would leave the text unchanged.
        Page(104)["text"] = ((string)Page(104)["text"]).Replace("</tabs>", "<button src=\"u10_leaf.png\">Gas</button></tabs><sequence images=\"u10_seq1.png\"></sequence>");
        ((JArray)Page(101)["extra_contents"]).Insert(0, 1005);
        // The new extra content's id matches the one inserted first into page 101's list, and its
        // type is one no menu button takes.
        tExtras.Add(new JObject { ["id"] = 1005, ["title"] = "Video", ["description"] = "", ["type"] = "video", ["text"] = "Un video." });
        File.WriteAllText(Path.Combine(tDir, "pages.json"), tPages.ToString());
        File.WriteAllText(Path.Combine(tDir, "extra_contents.json"), tExtras.ToString());
        return ServerStub.Start(tDir);
    }

    [Fact]
    public void J6_PagesTurnByButtonsKeysSwipesIconsSectionsAndLinks()
    {
        using PlayerRun p = Book();
        // The first page has no previous arrow.
        Assert.DoesNotContain("arrow_previous", p.Screen);
        p.Do("click NextPage");
        p.Expect("wait 1", "PageNumber: \"2 / 7\"");
        // The page icon for the current page switches to its "on" image.
        Assert.Contains("[img page_icon_on] [button]\n    Label: \"2\"", p.Screen);
        p.Do(PAGE_LINK);
        p.Expect("wait 1", "PageNumber: \"3 / 7\"");
        p.Do("key RightArrow");
        p.Expect("wait 1", "PageNumber: \"4 / 7\"");
        p.Do("swipe right");
        p.Expect("wait 1", "PageNumber: \"3 / 7\"");
        p.Do("swipe left");
        p.Expect("wait 1", "PageNumber: \"4 / 7\"");
        // A drag over less than 0.3 of the screen's width (300 of 1080 px) springs back to the page.
        p.Do("drag 700,1000 400,1000");
        p.Expect("wait 1", "PageNumber: \"4 / 7\"");
        p.Do("click PreviousPage");
        p.Expect("wait 1", "PageNumber: \"3 / 7\"");
        p.Do("key LeftArrow");
        p.Expect("wait 1", "PageNumber: \"2 / 7\"");
        p.Do(URL_LINK);
        Assert.Contains("(opened https://example.org)", p.Screen);
        p.Do("click 5");
        p.Expect("wait 1", "PageNumber: \"5 / 7\"");
        // Scrolling the icons two to the left selects the one then centred.
        p.Do("drag 6 4");
        // Page 5 was centred, so dragging icon 6 onto icon 4's place moves two icons and leaves
        // page 7 selected.
        p.Expect("wait 1", "PageNumber: \"7 / 7\"");
        // Page 6, beside the pager's viewport, is not on screen.
        Assert.DoesNotContain("Vocabulario", p.Screen);
        // The menu lists the book's sections by label, and each one jumps to its own page.
        p.Expect("click Menú", "Label: \"Exploración\"");
        p.Do("click Exploración");
        p.Expect("wait 1", "PageNumber: \"4 / 7\"");
        p.Do("click Menú");
        p.Do("click Desafíos");
        p.Expect("wait 1", "PageNumber: \"7 / 7\"");
        // On the games page the back-to-menu button replaces the next arrow, and the menu is
        // closed.
        Assert.Contains("Volver al menú", p.Screen);
        Assert.DoesNotContain("arrow_next", p.Screen);
        Assert.DoesNotContain("BookMenu", p.Screen);
    }

    [Fact]
    public void J7_PageContentShowsAndAnswers()
    {
        using ServerStub tServer = Server();
        using PlayerRun p = Book("alumna2", "--server", tServer.BaseUrl);
        Assert.Contains("Cover(Clone): [img cover_bg] [button]\n  Image0: [img u10_cover]", p.Screen);
        p.Do("click 2");
        p.Expect("wait 1", "Paragraph(Clone): \"Las plantas fabrican su alimento");
        // Tapping a picture opens it full size, with its alt text beneath it.
        p.Expect("click " + PAGE2 + "Scroll/Content/Image(Clone)", "Picture: [img u10_leaf]\n  AltText: [img alt_bg]\n    Text: \"Una hoja verde\"");
        p.Do("click " + PAGE2 + "FullImage/Close");
        Assert.DoesNotContain("FullImage: [img shade]", p.Screen);
        p.Expect("click Edi", "Text: \"Hola, soy Edi. Mi primer consejo es: Las hojas siempre buscan la luz.\"");

        p.Do("click 3");
        p.Do("wait 1");
        // Each touch picture holds its own hotspots: two and one.
        Assert.Equal(3, p.Screen.Split("Hotspot(Clone)").Length - 1);
        p.Expect("click " + PAGE3 + "Scroll/Content/Touch(Clone)/Picture/Hotspot(Clone)", "Picture: [img u10_flower]\n  AltText: [img alt_bg]\n    Text: \"La flor\"");
        p.Do("click " + PAGE3 + "FullImage/Close");
        // The root's audio hotspot plays; the flower's stays a picture hotspot.
        p.Expect("click 540,1275", "Hotspot(Clone): [img hotspot] [button]\n      TouchHint(Clone): [img touch_hint]\n    Hotspot(Clone): [img audio_stop]");
        p.Expect("wait 1", "Hotspot(Clone): [img hotspot] [button]\n      TouchHint(Clone): [img touch_hint]\n    Hotspot(Clone): [img audio_play]");

        p.Do("click 4");
        p.Do("wait 1");
        // Dragging the slider from x 140 to x 540 sets it halfway, which shows the sequence's
        // second picture.
        p.Expect("drag 140,1130 540,1130", "Top: [img u10_seq2]");
        Assert.Contains("<slider 0.5>", p.Screen);
        p.Do("drag 540,630 630,539");
        p.Expect("wait 1", "Bottom: [img u10_anim2]");

        p.Do("click 5");
        p.Do("wait 1");
        p.Expect("click Lava", "Picture: [img u10_volcano_lava]");
        // The third tab has a row of its own; the one-picture sequence stands at its only picture.
        p.Expect("click Gas", "Picture: [img u10_leaf]");
        // With a single picture the slider stays at 0.
        Assert.Contains("<slider 0>", p.Screen);

        p.Do("click 6");
        p.Do("wait 1");
        p.Expect("click Vocabulario: completa", "Sentence: \"La _____ da el color verde a las hojas. / Sustancia verde de las hojas.\"");
        // A wrong word dropped on the blank gives the retry feedback; the right word then fills
        // the blank.
        p.Expect("drag luz Blank", "Feedback: \"Inténtalo otra vez\"");
        p.Expect("drag clorofila Blank", "Blank: [img blank]\n    Back: [img word_item]\n    Text: \"clorofila\"");
        Assert.Contains("Feedback: \"¡Muy bien!\"", p.Screen);
        p.Do("click Vocabulary/Panel/Close");
        Assert.DoesNotContain("Sentence", p.Screen);
        p.Expect("click UrlButton(Clone)", "(opened https://example.org)");
    }

    [Fact]
    public void J8_ExtraContentsOpenFromTheMenuAndTheTeacherGuideOnlyForTeachers()
    {
        // Page 2's first extra content is of a type that no menu button takes.
        using ServerStub tServer = Server();
        using (PlayerRun p = Book("alumna2", "--server", tServer.BaseUrl))
        {
            p.Do("click 2");
            p.Do("wait 1");
            // The menu shows the extra content that has a button, even though the first listed one
            // has none.
            p.Expect("click Menú", "Label: \"¿Sabías que?\"");
            Assert.DoesNotContain("Guía docente", p.Screen);
            p.Expect("click ¿Sabías que?", "Text: \"Algunas plantas viven más de mil años.\"");
            p.Do("click Help/Panel/Close");
            Assert.DoesNotContain("Algunas plantas", p.Screen);
        }
        using (PlayerRun p = Book("profesor", "--server", tServer.BaseUrl))
        {
            // On the cover, before any page is chosen, the teacher's menu has no extra contents.
            p.Expect("click Menú", "NoExtras: \"Esta página no tiene contenidos extra\"");
            p.Do("click 2");
            p.Do("wait 1");
            p.Do("click Menú");
            Assert.Contains("Label: \"Guía docente\"", p.Screen);
            p.Expect("click Guía docente", "Title: \"Guía docente\"\n  Text: \"Pida a los estudiantes que observen una hoja. Luego revisen la página 3.\"");
            p.Do("click Help/Panel/Close");
            p.Do("click 3");
            p.Do("wait 1");
            p.Do("click Menú");
            p.Expect("click Profundiza", "Text: \"La raíz absorbe agua y sales minerales. Vuelve a la fotosíntesis.\"");
        }
    }

    [Fact]
    public void J9_TimeOnAPageIsSavedAndPostedWhenLeftAndRetriedAfterAFailure()
    {
        using ServerStub tServer = ServerStub.Start();
        using Proxy tProxy = new Proxy(new Uri(tServer.BaseUrl).Port);
        using PlayerRun p = Book("alumna2", "--server", tProxy.Url);
        p.Do("click NextPage");
        p.Do("wait 3");
        // The network goes down just before page 2 (id 101) is left, so the post of its time
        // fails.
        tProxy.Up = false;
        p.Do("click NextPage");
        p.Do("wait 1");
        Assert.Null(PageTime(tServer, 101));
        tProxy.Up = true;
        // Waiting long enough lets the player retry the post once the proxy is up again.
        p.Do("wait 30");
        // The server stores milliseconds: about 3 s on the page gives 3000 to 4500, while the save
        // keeps seconds.
        Assert.InRange((int)PageTime(tServer, 101), 3000, 4500);

        SaveData tSave = p.SavedData();
        Assert.InRange(tSave.units[10][101].timeSpent, 3f, 4.5f);
        Assert.True(tSave.units[10][101].seenOnce);
    }

    [Fact]
    public void J15_TheGamesPageListsTheGamesWithTheirStarsAndPlayOpensTheFirst()
    {
        using PlayerRun p = Book();
        p.Do("click Menú");
        p.Do("click Desafíos");
        p.Expect("wait 2", "Name: \"Completa la palabra\"\n  Star1: [img star]\n  Star2: [img star]\n  Star3: [img star]");
        Assert.Contains("Name: \"Elige la respuesta\"\n  Star1: [img star]\n  Star2: [img star]\n  Star3: [img star_empty]", p.Screen);
        Assert.Contains("UnitStar1: [img star_empty]", p.Screen);
        // A game below the list's bottom edge is neither shown nor found until the list is dragged up.
        Assert.DoesNotContain("Memoria", p.Screen);
        // A game outside the list's visible area cannot be clicked.
        p.Expect("click Memoria", "nothing on screen is Memoria");
        p.Expect("drag 540,500 540,1200", "Name: \"Memoria\"\n  Star1: [img star_empty]");
        p.Expect("click Jugar", "== fill ==");
        p.Expect("wait 2", "Clue: \"De ella nace una planta nueva.\"");
    }

    // The unit's stored time of a page, from the server.
    static int? PageTime(ServerStub aServer, int aPage) => (int?)PlayerRun.ServerGetWithToken(aServer, "alumna2", "api/page_stats/3/")
        .FirstOrDefault(t => (int)t["unit"] == 10 && (int)t["page"] == aPage)?["time_spent"];

    /// <summary>Passes connections on to the server; down, it cuts them (the network fails).</summary>
    sealed class Proxy : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Url reads the chosen one from the listener
        /// after Start.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Both ends of each piped pair are kept here so that going down can close them all.
        /// </summary>
        readonly List<TcpClient> _open = new List<TcpClient>();
        readonly int _port;
        bool _up = true;
        public string Url => "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";

        public bool Up
        {
            get => _up;
            // Going down closes every tracked connection. Either way the list is emptied, so only
            // connections made after the change are tracked.
            set { _up = value; lock (_open) { if (!value) _open.ForEach(c => c.Close()); _open.Clear(); } }
        }

        public Proxy(int aPort)
        {
            _port = aPort;
            _listener.Start();
            // The accept loop runs in the background for the proxy's lifetime.
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient tClient;
                // Accept throws once the listener is stopped, and that ends the loop.
                try { tClient = await _listener.AcceptTcpClientAsync(); } catch { return; }
                // While down, new connections are closed at once, so the player's request fails.
                if (!_up) { tClient.Close(); continue; }
                TcpClient tServer = new TcpClient();
                await tServer.ConnectAsync(IPAddress.Loopback, _port);
                lock (_open) { _open.Add(tClient); _open.Add(tServer); }
                // One pipe for each direction; neither is awaited, so the loop goes back to
                // accepting.
                _ = Pipe(tClient, tServer);
                _ = Pipe(tServer, tClient);
            }
        }

        static async Task Pipe(TcpClient aFrom, TcpClient aTo)
        {
            // The copy ends when its source closes or fails. Closing both sockets afterwards also
            // ends the pipe running the other way.
            try { await aFrom.GetStream().CopyToAsync(aTo.GetStream()); } catch { }
            aFrom.Close();
            aTo.Close();
        }

        public void Dispose()
        {
            // Cutting open connections first and then stopping the listener leaves nothing running
            // after disposal.
            Up = false;
            _listener.Stop();
        }
    }
}

/// <summary>No unit of the server stand-in opens on a two-picture (timelapse) cover, so it is set here in-process.</summary>
[Collection("in-process")]
public class BookCoverTests
{
    [Fact]
    public void ATimelapseCoverClearsTheLoadingPlaceholderOfEveryPicture()
    {
        InProcess.Up();
        // The page is hidden so that adding BasicContent to it does not activate it.
        UnityEngine.GameObject g = B.Node("CoverTimelapse"), tPage = B.Node("Page").Hide();
        UnityEngine.GameObject[] tLoading = Enumerable.Range(0, 3).Select(i => B.Node("Loading" + i, g.transform)).ToArray();
        CUnitCover c = g.AddComponent<CUnitCover>().Set("_loading", tLoading)
            .Set("_image", Enumerable.Range(0, 3).Select(i => B.Image(g.transform, "Image" + i)).ToArray());
        c.SetImage(new List<UnityEngine.Sprite> { B.Art("cover_a"), B.Art("cover_b") }, tPage.AddComponent<BasicContent>());
        Assert.All(tLoading, l => Assert.False(l.activeSelf));
        UnityEngine.Object.Destroy(g);
        UnityEngine.Object.Destroy(tPage);
    }
}

/// <summary>What no run of the book shows: the standalone margins of a page, a help popup after another was dismissed,
/// and the font of a text element whose text is found on its object.</summary>
[Collection("in-process")]
public class BookRuleTests
{
    [Fact]
    public void J7_MarginsHelpPopupsAndTheFontOfAnUnlinkedText()
    {
        InProcess.Up();
        // A margin of 10 percent of the screen's width is taken off the content width: on a 1080
        // px screen, 1000 becomes 892.
        GlobalValues.Inst._standaloneMarginPercent = 10;
        // Components are added while their object is hidden, so their fields are set before the
        // object becomes active.
        GameObject g = B.Node("Games").Hide();
        RectTransform tContent = (RectTransform)B.Node("Content", g.transform).Size(1000, 500).transform;
        GameContent tGames = g.AddComponent<GameContent>().Set("_content", tContent);
        g.SetActive(true);
        tGames.CalculateStandaloneMargins();
        Assert.Equal(new Vector2(1000 - Screen.width / 10f, 500), tContent.sizeDelta);

        g = B.Node("Basic").Hide();
        GameObject tAlt = B.Node("AltText", g.transform);
        tAlt.AddComponent<HorizontalLayoutGroup>();
        RectTransform tTextRoot = (RectTransform)B.Node("TextRoot", g.transform).Size(1000, 800).transform;
        BasicContent tBasic = g.AddComponent<BasicContent>().Set("_fullImagePanel", B.Menu(g.transform, "FullImage")).Set("_altImgSquare", tAlt)
            .Set("_altImgText", B.Text(tAlt.transform, "Text")).Set("_textRoot", tTextRoot);
        g.SetActive(true);
        tBasic.CalculateStandaloneMargins();
        Assert.Equal(new Vector2(1000 - Screen.width / 10f, 800), tTextRoot.sizeDelta);

        // A popup dismissed on one screen lets the next one show when its screen opens.
        GameObject tScreen1 = B.Node("Screen1"), tScreen2 = B.Node("Screen2").Hide();
        HelpPopup[] tPopups = { B.Node("Help1", tScreen1.transform).Hide().AddComponent<HelpPopup>(), B.Node("Help2", tScreen2.transform).AddComponent<HelpPopup>() };
        // A unique preference name for each popup keeps dismissals stored by other runs from
        // changing the result.
        foreach (HelpPopup h in tPopups) h.Set("_prefName", "help-" + Guid.NewGuid().ToString("N")).SetPopupList(tPopups);
        tPopups[0].gameObject.SetActive(true);
        // Dismissing the first popup is what lets the second show once its screen is activated.
        tPopups[0].OnAction();
        tScreen2.SetActive(true);
        Assert.True(tPopups[1].Shown);

        // The text starts at size 20; the portrait font data asks for 30, and the TextElement
        // applies it when the object is activated.
        TextMeshProUGUI tText = B.Text(null, "Paragraph", "", 20);
        tText.gameObject.SetActive(false);
        tText.gameObject.AddComponent<TextElement>().Set("_fontPortrait", Scenes.Assets.Make<FontData>(f => f.fontSize = 30));
        tText.gameObject.SetActive(true);
        Assert.Equal(30f, tText.fontSize);
        // All objects made by the test are destroyed, since the in-process collection shares one
        // scene.
        foreach (GameObject o in new[] { tGames.gameObject, g, tScreen1, tScreen2, tText.gameObject }) UnityEngine.Object.Destroy(o);
    }
}
