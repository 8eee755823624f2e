/*
 * Drives the app through a PlayerRun with commands such as click, type, key, swipe, wait and
 * scene, and checks the text it returns or its Screen, the files in its data folder and its saved
 * data. Tests that need to change the server's token lifetime or latest version start a ServerStub
 * and pass its URL with --server. Restarts are tested by opening a new PlayerRun on the same
 * folder (p.Dir), so a later run sees the earlier run's session, downloads and options. The
 * in-process classes call InProcess.Up first. They build components on inactive GameObjects, wire
 * their fields through Set, then activate them and run engine frames. Each destroys its objects at
 * the end, because the scene is shared.
 */
using System;
using System.IO;
using System.Threading;
using DoozyUI;
using RhoTools.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu's jobs, driven through the player: sign-in, download, index, book, search, options, account, key, teacher.</summary>
public class MainMenuTests
{
    /// <summary>
    /// Gives bare file names, and an empty array when the folder is missing, so a folder deleted by
    /// the app asserts as empty rather than throwing.
    /// </summary>
    static string[] Files(string aDir) => Directory.Exists(aDir) ? Array.ConvertAll(Directory.GetFiles(aDir), Path.GetFileName) : new string[0];

    [Fact]
    public void J2_WrongAndEmptyCredentialsAreAnsweredAndTheRightOnesSignIn()
    {
        using PlayerRun p = new PlayerRun();
        // The intro is skipped, and the login screen must show before the fields are typed into.
        p.Expect("click Saltar", "Iniciar sesión");
        p.Do("wait 1");
        p.Do("type Username alumno");
        p.Do("type Password mala");
        p.Expect("click Entrar", "La combinación usuario/contraseña no es correcta");
        // OK closes the message, so the screen it returns must no longer hold the credentials
        // error.
        Assert.DoesNotContain("usuario/contraseña", p.Do("click OK"));
        // Nothing follows the field name, so both fields are left empty, which brings up the
        // second, distinct message.
        p.Do("type Username ");
        p.Do("type Password ");
        p.Expect("click Entrar", "Debe ingresar usuario y contraseña");
        p.Do("click OK");
        // A student who signs in lands on the index with the courses and gets no teacher tab
        // (TabAlumnos).
        string s = p.SignInOnTheLoginScreen();
        Assert.Contains("La Tierra y sus plantas", s);
        Assert.DoesNotContain("Iniciar sesión", s);
        Assert.DoesNotContain("TabAlumnos", s);
    }

    [Fact]
    public void J2_ASavedSessionSignsInAgainAndAnExpiredOneIsRefreshed()
    {
        using ServerStub tServer = ServerStub.Start();
        // Both values are declared outside the using blocks so the later runs reuse the first
        // run's folder and the moment the short-lived token was issued.
        string tDir;
        DateTime tIssued;
        // The first run only signs in, leaving a saved session in its folder for the next two
        // runs.
        using (PlayerRun p = new PlayerRun(null, "--server", tServer.BaseUrl))
        {
            tDir = p.Dir;
            p.SignIn();
        }
        using (PlayerRun p = new PlayerRun(tDir, "--server", tServer.BaseUrl))
        {
            p.Do("click Saltar");
            // The saved session reaches the index without the login screen.
            p.Expect("wait 2", "La Tierra y sus plantas");
            // A token that lives two seconds, then a restart once it is over.
            tServer.TokenLifetimeSeconds = 2;
            p.Expect("click Opciones", "Cerrar sesión");
            p.Do("click Cerrar sesión");
            p.Expect("wait 1", "Iniciar sesión");
            // Taken just before the sign-in, so the sleep below covers the whole two-second
            // lifetime with half a second to spare.
            tIssued = DateTime.UtcNow;
            p.SignInOnTheLoginScreen();
        }
        // For example, if the run closed 1 s after tIssued, tLeft is 1.5 s and the thread sleeps
        // that long; if 2.5 s have already passed, it does not sleep.
        TimeSpan tLeft = tIssued.AddSeconds(2.5) - DateTime.UtcNow;
        if (tLeft > TimeSpan.Zero) Thread.Sleep(tLeft);
        // Back to an hour, so the token that the third run refreshes cannot run out again during
        // that run.
        tServer.TokenLifetimeSeconds = 3600;
        using (PlayerRun p = new PlayerRun(tDir, "--server", tServer.BaseUrl))
        {
            p.Do("click Saltar");
            string s = p.Do("wait 2");
            Assert.Contains("La Tierra y sus plantas", s);
            Assert.DoesNotContain("!!", s);
        }
    }

    [Fact]
    public void J3_TheAssignedCoursesAndTheirImagesLandOnDisk()
    {
        using PlayerRun p = new PlayerRun();
        string s = p.SignIn();
        foreach (string t in new[] { "1° Básico - Lenguaje 1", "3° Básico - Ciencias 3", "La Tierra y sus plantas", "El agua" }) Assert.Contains(t, s);
        string tData = Path.Combine(p.Dir, "data");
        string[] tCourses = Files(Path.Combine(tData, "courses"));
        // An ordinal sort fixes the order, whatever order the file system lists the files in.
        Array.Sort(tCourses, StringComparer.Ordinal);
        // Two courses, each with its data file and its meta file, make four files.
        Assert.Equal(new[] { "1.json", "1.meta.json", "2.json", "2.meta.json" }, tCourses);
        Assert.Contains("\"title\":\"La fotosíntesis\"", File.ReadAllText(Path.Combine(tData, "courses", "1.json")));
        string[] tAssets = Files(Path.Combine(tData, "assets"));
        // The assets folder holds images from unit pages and covers, a game's image and a sound,
        // all in one flat folder.
        foreach (string a in new[] { "u10_cover.png", "u10_seq2.png", "u10_flower.png", "u20_cover.png", "g_puzzle1.png", "sonido.wav" }) Assert.Contains(a, tAssets);
        // Started again on the saved session, a course list that fails ends the download too and the index shows the courses
        // on disk: a server out of reach, and a server that does not know the token (it answers an object, not a list).
        p.Dispose();
        using ServerStub tOther = ServerStub.Start();
        foreach (string tUrl in new[] { "http://127.0.0.1:1/", tOther.BaseUrl })
        {
            using PlayerRun q = new PlayerRun(p.Dir, "--server", tUrl);
            q.Do("click Saltar");
            Assert.Contains("Title: \"La Tierra y sus plantas\"", q.Do("wait 3"));
        }
    }

    [Fact]
    public void J4_TheIndexShowsCoursesUnitCoversThePopupAndTheCardGame_AlsoOffline()
    {
        // Kept so that the offline run opens on the data downloaded while signed in.
        string tDir;
        using (PlayerRun p = new PlayerRun())
        {
            tDir = p.Dir;
            string s = p.SignIn();
            foreach (string t in new[] { "Cover: [img ccnn_course_1]", "Cover: [img u10_cover]", "Cover: [img u11_cover]" }) Assert.Contains(t, s);
            s = p.Do("click La Tierra y sus plantas");
            foreach (string t in new[] { "Number: \"A\"", "Star3: [img star_empty]", "Introducción", "Desafíos", "Cerrar" }) Assert.Contains(t, s);
            // Cerrar closes the unit popup, so none of its sections is left on screen.
            Assert.DoesNotContain("Section1", p.Do("click Cerrar"));
        }
        // With --offline, the index, popup, options and search must all work from the data on disk
        // alone.
        using (PlayerRun p = new PlayerRun(tDir, "--offline"))
        {
            p.Do("click Saltar");
            string s = p.Do("wait 2");
            Assert.Contains("Cover: [img u10_cover]", s);
            Assert.DoesNotContain("Iniciar sesión", s);
            p.Expect("click La Tierra y sus plantas", "Experimento");
            p.Do("click Cerrar");
            // The tab bar shows offline too: options and search.
            p.Expect("click Opciones", "Restablecer opciones");
            p.Do("click Buscar");
            p.Do("type SearchInput volcán");
            p.Expect("wait 2", "Los volcanes - Pág. 05");
            p.Do("click Unidades");
            p.Do("wait 1");
            // The card-game entry is clicked only after a swipe up.
            p.Do("swipe up");
            p.Do("click Juego de cartas");
            s = p.Do("wait 2");
            // The card game opens the map scene.
            Assert.Contains("== map ==", s);
            Assert.DoesNotContain("!!", s);
        }
    }

    [Fact]
    public void J5_TheBookOpensAtASectionAndAtAPageFoundBySearch()
    {
        using PlayerRun p = new PlayerRun();
        p.SignIn();
        p.Do("click La Tierra y sus plantas");
        // Opening a unit's section from the popup loads the book scene.
        p.Expect("click Experimento", "== book ==");
        // The second section starts on the unit's second page; the search hit is its fifth.
        p.Expect("wait 2", "\"2 / 7\"");
        // The scene command returns to the main menu without going through the book's own
        // controls.
        p.Do("scene mainmenu");
        p.Do("wait 3");
        p.Do("click Buscar");
        p.Do("type SearchInput volcán");
        p.Do("wait 2");
        p.Expect("click Los volcanes", "== book ==");
        p.Expect("wait 2", "\"5 / 7\"");
        // Back from a book opened by search, the menu opens on the search with its results again.
        p.Do("scene mainmenu");
        string s = p.Do("wait 3");
        Assert.Contains("[input \"volcán\"]", s);
        Assert.Contains("Los volcanes - Pág. 05", s);
        // Staying in the book after a search: the time on the page counts again.
        p.Do("click Los volcanes");
        // Clicking a result after coming back from the book brings up a prompt whose "Quedarme
        // aquí" keeps the player in the book.
        p.Expect("wait 2", "Quedarme aquí");
        p.Do("click Quedarme aquí");
        p.Do("wait 3");
        p.Do("click NextPage");
        p.Do("wait 1");
        // After the 3 s stay and the page turn, the saved time for unit 10's entry 104 must lie
        // between 3 and 5 s, which leaves room for the frame timing around the waits.
        Assert.InRange(p.SavedData().units[10][104].timeSpent, 3f, 5f);
    }

    [Fact]
    public void J10_SearchListsUnitsAndPagesOrTellsThatNothingWasFound()
    {
        using PlayerRun p = new PlayerRun();
        p.SignIn();
        p.Do("click Buscar");
        // The "Buscando..." text shows as soon as the query is typed, before any result arrives.
        p.Expect("type SearchInput fotosíntesis", "Buscando...");
        string s = p.Do("wait 2");
        // One hit must bring its unit, its page line, a snippet of the text and the tag that
        // matched.
        foreach (string t in new[] { "Se encontraron 1 resultados.", "Title: \"La Tierra y sus plantas\"", "La fotosíntesis - Pág. 02", "se llama fotosíntesis y ocurre", "Etiquetado bajo fotosíntesis" })
            Assert.Contains(t, s);
        p.Do("type SearchInput dinosaurio");
        s = p.Do("wait 2");
        Assert.Contains("No se encontró ningún resultado.", s);
        // With no hit, no PageResult entries are left from the earlier search.
        Assert.DoesNotContain("PageResult", s);
        // Two letters are too few, and the length message shows at once.
        p.Expect("type SearchInput el", "la búsqueda debe tener al menos 3 caracteres");
        // Sent twice within the search's start delay, the results show once.
        p.Do("type SearchInput fotosíntesis");
        p.Do("type SearchInput fotosíntesis");
        p.Expect("wait 2", "Se encontraron 1 resultados.");
    }

    [Fact]
    public void J11_OptionsAreAppliedAndKeptForTheNextStart()
    {
        using ServerStub tServer = ServerStub.Start();
        string tDir;
        using (PlayerRun p = new PlayerRun(null, "--server", tServer.BaseUrl))
        {
            tDir = p.Dir;
            p.SignIn();
            p.Do("click Opciones");
            // Two A+ and one A- add up to a size step of 1, as the next assertion expects.
            foreach (string c in new[] { "click A+", "click A+", "click A-", "click Serif", "click Modo nocturno" }) p.Do(c);
            SaveData tSave = p.SavedData();
            Assert.Equal((1, "Serif", true), (tSave.fontSizeMod, tSave.font, tSave.nightMode));
            // With General muted, the music and voice buttons show as off, while General's own
            // button stays active.
            string s = p.Do("click General");
            foreach (string t in new[] { "MuteGeneral: [img sound_off] [button]", "MuteMúsica: [img sound_on] [button off]", "MuteVoz: [img sound_on] [button off]", "NightMode: [img toggle] [x]" })
                Assert.Contains(t, s);
            p.Do("click General");
            // General is unmuted again first, so muting Efectos alone leaves the music button
            // active.
            s = p.Do("click Efectos");
            Assert.Contains("MuteEfectos: [img sound_off] [button]", s);
            Assert.Contains("MuteMúsica: [img sound_on] [button]", s);
            p.Expect("click Pantalla completa", "Fullscreen: [img toggle] [x]");
            p.Do("click Unidades");
            // The toggle reads the screen's mode when shown again.
            p.Expect("click Opciones", "Fullscreen: [img toggle] [x]");
        }
        // A new run on the same folder must keep the effects muted and General unmuted from the
        // first run.
        using (PlayerRun p = new PlayerRun(tDir, "--server", tServer.BaseUrl))
        {
            p.Do("click Saltar");
            p.Do("wait 2");
            string s = p.Do("click Opciones");
            Assert.Contains("MuteEfectos: [img sound_off] [button]", s);
            Assert.Contains("MuteGeneral: [img sound_on] [button]", s);
        }
    }

    [Fact]
    public void J12_RemoveDataForceUpdateLogoutAndResetDefaults()
    {
        using PlayerRun p = new PlayerRun();
        // The path is taken before sign-in, because the folder is checked after each option has
        // wiped or kept it.
        string tData = Path.Combine(p.Dir, "data");
        p.SignIn();
        p.Do("click Opciones");
        p.Expect("click Borrar datos descargados", "Se borrarán todos los datos guardados localmente");
        p.Do("click Sí");
        p.Expect("wait 1", "Iniciar sesión");
        // Removing downloaded data empties the courses folder, deletes the assets folder and sends
        // the player back to the login screen.
        Assert.Empty(Files(Path.Combine(tData, "courses")));
        Assert.False(Directory.Exists(Path.Combine(tData, "assets")));

        p.SignInOnTheLoginScreen();
        p.Do("click Opciones");
        p.Expect("click Forzar actualización", "Puede llevar unos minutos en actualizar.");
        p.Do("click Sí");
        p.Expect("wait 1", "Iniciar sesión");
        // A forced update also clears the courses and goes back to the login screen.
        Assert.Empty(Files(Path.Combine(tData, "courses")));

        p.SignInOnTheLoginScreen();
        p.Do("click Opciones");
        p.Do("click Cerrar sesión");
        p.Expect("wait 1", "Iniciar sesión");
        // Logging out, unlike the two options above, keeps the four course files.
        Assert.Equal(4, Files(Path.Combine(tData, "courses")).Length);

        p.SignInOnTheLoginScreen();
        p.Do("click Opciones");
        // The General mute set here must be undone by the reset that follows, so after signing in
        // again it shows as on.
        p.Expect("click General", "MuteGeneral: [img sound_off]");
        p.Expect("click Restablecer opciones", "Se perderán todos los datos guardados de las opciones.");
        p.Do("click Sí");
        p.Do("wait 2");
        p.SignInOnTheLoginScreen();
        p.Expect("click Opciones", "MuteGeneral: [img sound_on]");
    }

    [Fact]
    public void J12_QuitMinimizeAndTheRatingPrompt()
    {
        using PlayerRun p = new PlayerRun();
        p.SignIn();
        p.Do("click Opciones");
        p.Expect("click Calificar aplicación", "¿Calificar aplicación?");
        // Más tarde closes the rating prompt without the thanks message.
        Assert.DoesNotContain("¿Calificar aplicación?", p.Do("click Más tarde"));
        p.Do("click Calificar aplicación");
        p.Expect("click Calificar", "¡Gracias! Califica la aplicación en la tienda.");
        Assert.DoesNotContain("¡Gracias!", p.Do("click Volver"));
        p.Expect("click Salir", "¿Deseas salir?");
        // Minimizing leaves a "(minimized)" mark on the screen, and Escape then closes the quit
        // dialog.
        p.Expect("click Minimizar", "(minimized)");
        Assert.DoesNotContain("¿Deseas salir?", p.Do("key Escape"));
        // A second Escape with nothing open brings the quit dialog back.
        p.Expect("key Escape", "¿Deseas salir?");
        p.Expect("click Sí", "(quit)");
    }

    [Fact]
    public void J12_ANewerAppWipesOldDataAndANewerVersionOnTheServerOffersTheUpdate()
    {
        using ServerStub tServer = ServerStub.Start();
        string tDir;
        // The first run, on version 1.0.0, signs in and leaves courses on disk.
        using (PlayerRun p = new PlayerRun(null, "--server", tServer.BaseUrl, "--version", "1.0.0"))
        {
            tDir = p.Dir;
            p.SignIn();
        }
        using (PlayerRun p = new PlayerRun(tDir, "--server", tServer.BaseUrl, "--version", "1.1.0"))
        {
            p.Do("click Saltar");
            // Starting the same folder with a newer app version wipes the courses and asks for the
            // login again.
            p.Expect("wait 2", "Iniciar sesión");
            Assert.Empty(Files(Path.Combine(tDir, "data", "courses")));
            // No update is offered while the server's latest version is not above the app's.
            Assert.DoesNotContain("Hay una versión nueva", p.Do("wait 6"));
        }
        // The server now reports a newer version, so the same 1.1.0 app offers the update.
        tServer.LatestVersionOverride = "1.2.0";
        using (PlayerRun p = new PlayerRun(tDir, "--server", tServer.BaseUrl, "--version", "1.1.0"))
        {
            p.Do("click Saltar");
            p.Expect("wait 6", "Hay una versión nueva disponible.");
            p.Expect("click Sí", "(opened http://downloads.example/descarga/)");
        }
    }

    [Fact]
    public void J12_TheFirstStartOfAnOlderAppOffersTheUpdate()
    {
        using PlayerRun p = new PlayerRun(null, "--version", "0.9.0");
        p.Do("click Saltar");
        p.Expect("wait 6", "Hay una versión nueva disponible.");
    }

    [Fact]
    public void J13_EveryActivationKeyIsRefused()
    {
        using PlayerRun p = new PlayerRun();
        p.SignIn();
        p.Do("click Opciones");
        p.Expect("click Clave de activación", "Ingresa tu clave de activación");
        // Refused by the button and by Enter: the panel stays open.
        p.Do("type KeyInput ABCD-1234");
        // A refused key leaves the key panel open, whether it is sent by the button or by Return.
        p.Expect("click Activar", "Ingresa tu clave de activación");
        p.Expect("key Return", "Ingresa tu clave de activación");
        Assert.DoesNotContain("Ingresa tu clave", p.Do("click Cerrar"));
    }

    [Fact]
    public void J14_TheTeacherSeesHisStudentsAndTheirResults()
    {
        using PlayerRun p = new PlayerRun();
        p.SignIn("profesor");
        string s = p.Do("click Alumnos");
        // The teacher's list shows each student with a score given as stars won out of stars
        // available.
        foreach (string t in new[] { "Name: \"Ana Pérez\"", "Score: \"0/13\"", "Name: \"Berta Soto\"", "Score: \"3/12\"" }) Assert.Contains(t, s);
        // Ver opens the unit cards for Berta Soto, and Volver closes them.
        s = p.Do("click Ver");
        foreach (string t in new[] { "Name: \"Berta Soto\"", "Unit: \"Ciencias 3 A\"", "Stars: \"5/33\"", "Unit: \"Ciencias 3 B\"", "Stars: \"1/3\"" }) Assert.Contains(t, s);
        Assert.DoesNotContain("UnitCard", p.Do("click Volver"));
    }

    [Fact]
    public void J26_SignInTakesTheServersGameStats()
    {
        using PlayerRun p = new PlayerRun();
        // This student's game stats on the server give El agua's game one star, which shows after
        // sign-in with no game played.
        p.SignIn("alumna2");
        p.Do("swipe up");
        string s = p.Do("click El agua");
        Assert.Contains("Star1: [img star_full]", s);
        Assert.Contains("Star2: [img star_empty]", s);
    }
}

/// <summary>What the screen cannot show: text styles and volumes as applied, and the refused key's colour.</summary>
[Collection("in-process")]
public class MainMenuRuleTests
{
    [Fact]
    public void J11_FontSizeNightModeFontAndVolumesAreAppliedAndSaved()
    {
        InProcess.Up();
        // A style of size 30 that follows the saved size, font, colour and night colour, so every
        // change below reaches the text.
        FontData tStyle = Scenes.Assets.Make<FontData>(f => { f.fontSize = 30; f.useSavedConfig = f.useSavedFont = f.useSavedFontSize = f.useSavedColor = f.useNightColor = true; });
        TMP_FontAsset tSerif = Scenes.Assets.Make<TMP_FontAsset>(f => f.name = "Serif");
        // Set returns its target, so the fonts, the serif font asset and an empty book data are
        // set on GlobalValues in one chain.
        GlobalValues.Inst.Set("_fontDatas", new[] { tStyle }).Set("_tmpFonts", new[] { tSerif }).Set("_bookData", Scenes.Assets.Make<BookData>(b => { }));
        TextMeshProUGUI tText = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        tStyle.Apply(tText);
        GlobalValues.ModifyFontSize(2);
        GlobalValues.ModifyFontSize(2);
        GlobalValues.ModifyFontSize(-1);
        GlobalValues.SetNightMode(true);
        GlobalValues.SetFont("Serif");
        GlobalValues.SetMusicVolume(0);
        // 30 plus the steps +2, +2 and -1 gives 33. Night mode turns the text white, and the music
        // volume is 0.
        Assert.Equal((33f, Color.white, tSerif, 0f), (tText.fontSize, tText.color, tText.font, AudioManager.MusicVolume));
        SaveData.Load();
        // Reloaded from disk, the saved values must match what the setters applied: size step 3,
        // night mode, serif font, silent music.
        Assert.Equal((3, true, "Serif", 0f), (SaveData.Inst.fontSizeMod, SaveData.Inst.nightMode, SaveData.Inst.font, SaveData.Inst.musicVolume));
        GlobalValues.ResetFontSize();
        // The reset drops the size step, so the text is back at the style's 30.
        Assert.Equal(30f, tText.fontSize);
        SaveData.Reset();
        // Resetting the saved data also puts the music volume back to 1.
        Assert.Equal(1f, AudioManager.MusicVolume);
        UnityEngine.Object.Destroy(tText.gameObject);
    }

    [Fact]
    public void J10_ASnippetBoldsItsOnlyMatchAtTheFirstWordOnceAndEndsWithoutASpace()
    {
        InProcess.Up();
        GameObject g = new GameObject("Search");
        g.SetActive(false);
        SearchMenu tSearch = g.AddComponent<SearchMenu>();
        // SnipText is not public, so it is found by name and invoked directly on the search menu
        // with the text, the searched words and true.
        object tSnip = typeof(SearchMenu).GetMethod("SnipText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tSearch, new object[] { "tierra, lava", new[] { "tierra" }, true });
        Assert.Equal("<b>tierra</b>, lava", tSnip);
        UnityEngine.Object.Destroy(g);
    }

    [Fact]
    public void J14_AStudentWithNoStarsToEarnShowsAnEmptyStarBar()
    {
        InProcess.Up();
        GameObject g = new GameObject("StudentLine");
        // The object is kept inactive, so the line is wired without ever being enabled.
        g.SetActive(false);
        StudentLine tLine = g.AddComponent<StudentLine>();
        tLine.Name = new GameObject("Name").AddComponent<TextMeshProUGUI>();
        tLine.Name.text = "<nombre> <apellido>";
        tLine.Score = new GameObject("Score").AddComponent<TextMeshProUGUI>();
        tLine.StarFullMask = new GameObject("Full", typeof(RectTransform)).GetComponent<RectTransform>();
        tLine.StarFullMask.sizeDelta = new Vector2(100, 20);
        tLine.SetData(new CConnection.Profile { first_name = "Ana", last_name = "Pérez" });
        // With no stars to earn, the star mask's height goes from 20 to 0 while its width of 100
        // is kept.
        Assert.Equal(new Vector2(100, 0), tLine.StarFullMask.sizeDelta);
        // Every object is destroyed, because the in-process scene is shared with the other tests.
        foreach (Component c in new Component[] { tLine, tLine.Name, tLine.Score, tLine.StarFullMask }) UnityEngine.Object.Destroy(c.gameObject);
    }

    [Fact]
    public void J13_ARefusedKeyTurnsTheFieldTheWrongColourAndIsNotKept()
    {
        InProcess.Up();
        GameObject g = new GameObject("KeyMenu");
        g.SetActive(false);
        g.AddComponent<UIElement>();
        Image tField = new GameObject("KeyInput").AddComponent<Image>();
        InputField tInput = tField.gameObject.AddComponent<InputField>();
        // The input is wired while the object is inactive, and only then is the menu activated.
        KeyMenu k = g.AddComponent<KeyMenu>().Set("_keyInput", tInput);
        g.SetActive(true);
        tInput.text = "ABCD-1234";
        k.EnterKey();
        Assert.Equal(Color.red, tField.color);
        // A refused key turns the field red and is never written to PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("activationKey"));
        UnityEngine.Object.Destroy(g);
        UnityEngine.Object.Destroy(tField.gameObject);
    }
}

/// <summary>Loading parts of the main menu that no job reaches: one unit's image download, a unit without a course, and a
/// search result scrolled out of view and back.</summary>
[Collection("in-process")]
public class MainMenuLoadingTests
{
    [Fact]
    public void J3_OneUnitsImageDownloadFillsTheBar()
    {
        InProcess.Up();
        // An empty one_unit.png is written into the data folder's assets before the unit that
        // names it is loaded.
        Directory.CreateDirectory(COptions.Inst.dataPath + "/assets");
        File.WriteAllBytes(COptions.Inst.dataPath + "/assets/one_unit.png", new byte[0]);
        GameObject g = new GameObject("Loading", typeof(RectTransform));
        g.SetActive(false);
        UIElement tTryAgain = B.Menu(g.transform, "TryAgain");
        tTryAgain.gameObject.AddComponent<Canvas>();
        Image tFill = B.Image(g.transform, "Fill");
        // Every field the loader uses is given an object of its own, including a Canvas on the
        // TryAgain menu.
        CLoadContent c = g.AddComponent<CLoadContent>().Set("_loadingElement", B.Menu(g.transform, "Panel")).Set("_loadingAnimator", g.AddComponent<Animator>())
            .Set("_loadingMsg", B.Text(g.transform, "Message")).Set("_loadingMsg2", B.Text(g.transform, "Message2")).Set("_loadingBarObj", B.Node("Bar", g.transform))
            .Set("_loadingBarFill", tFill).Set("_stopLoadingButton", B.Node("Stop", g.transform)).Set("_connectionMsg", B.Node("Connection", g.transform)).Set("_tryAgainMsg", tTryAgain);
        g.SetActive(true);
        bool tDone = false;
        // A unit with one page naming one image and no games has exactly one image to load, and
        // the callback records when the loading ends.
        c.DownloadUnitImages(new CCourse.Unit { pages = new[] { new CCourse.Page { text = "<img src=\"one_unit.png\"/>" } }, games = new CCourse.Game[0] }, () => tDone = true);
        Engine.RunFrames(3);
        // Three frames are enough for the single image to finish, with the bar at 1 of 1.
        Assert.Equal((true, 1f), (tDone, tFill.fillAmount));
        UnityEngine.Object.Destroy(g);
    }

    [Fact]
    public void J4_J10_AUnitWithoutACourseIsDoneLoadingAndASearchResultKeepsItsIconsTexture()
    {
        InProcess.Up();
        GameObject g = new GameObject("UnitButton", typeof(RectTransform));
        g.SetActive(false);
        UnitButton b = g.AddComponent<UnitButton>().Set("_unitNumber", B.Text(g.transform, "Number")).Set("_grade", B.Text(g.transform, "Grade"))
            .Set("_title", B.Text(g.transform, "Title")).Set("_image", B.Image(g.transform, "Cover")).Set("_content", B.Node("Content", g.transform));
        g.SetActive(true);
        // A unit is given with no course (null), which SetImage must still finish, as doneLoading
        // shows.
        b.SetUnit(0, new CCourse.Unit { title = "Extra" }, null);
        b.SetImage(false);
        Assert.True(b.doneLoading);
        Sprite tIcon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        GameObject r = new GameObject("UnitResult", typeof(RectTransform));
        UnitSearchButton s = r.AddComponent<UnitSearchButton>().Set("_images", new[] { B.Image(r.transform, "Icon") }).Set("_sprites", new[] { tIcon })
            .Set("_content", B.Node("Content", r.transform)).Set("_course", new CCourse());
        GameObject tViewport = new GameObject("Viewport", typeof(RectTransform));
        s.Mask = (RectTransform)tViewport.transform;
        // The result starts inside the viewport, moves 10000 units away and comes back, so
        // CheckIfVisible runs once for each position.
        foreach (float y in new[] { 0f, 10000f, 0f })
        {
            ((RectTransform)r.transform).anchoredPosition = new Vector2(0, y);
            s.CheckIfVisible();
            Engine.RunFrames(1);
        }
        // After scrolling out of view and back, the icon's sprite must still have its texture.
        Assert.True(tIcon.texture != null);
        foreach (GameObject o in new[] { g, r, tViewport }) UnityEngine.Object.Destroy(o);
    }
}
