// Scenes 7-12: one scene per mini-game type whose manager came with the app; the others are in MissingGameScenes.cs.
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Picks the builder for aType only after Common has run, so whatever Common adds is in place
    /// before GameBase and the per-game parts. Matching is exact and case-sensitive: a type that
    /// matches no case, or differs only in case such as "Fill", runs Common alone and adds no game.
    /// </summary>
    static void GameScene(string aType)
    {
        Common();
        switch (aType)
        {
            case "fill": FillScene(); break;
            case "multiplechoice": MultipleChoiceScene(); break;
            case "multiplechoice2": MultipleChoice2Scene(); break;
            case "draganddrop": DragAndDropScene(); break;
            case "dnd1": DragAndDrop1Scene(); break;
            case "dnd2": DragAndDrop2Scene(); break;
            case "truefalse": TrueFalseScene(); break;
            case "cat": CatScene(); break;
            case "puzzle": PuzzleScene(); break;
            case "memory": MemoryScene(); break;
            case "notifications": NotificationsScene(); break;
        }
    }

    // Builds what every game scene holds (camera, HUD canvas with GameUI, FeedbackSystem and help, StartSequencer) around aManager's "Game" node; returns that node.
    static GameObject GameBase(GameManager aManager, string aBackupJson, string aHelp = "Toca la pantalla para empezar.", Vector2 aBounds = default, bool aDragCanvas = false)
    {
        // A pixel camera: world units are screen pixels, as on the overlay canvases.
        Camera tCam = B.Camera(Screen.height / 2f);
        // Centring the camera on half the screen width and height puts world (0, 0) at the
        // bottom-left screen corner. On a 1920×1080 screen the camera sits at (960, 540, -10),
        // behind objects at z 0.
        tCam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        BoxCollider2D tBounds = null;
        // The default zero aBounds leaves tBounds null, and that null is what the manager gets as
        // _cameraBounds below. Only a nonzero size makes a CameraBounds collider of that size.
        if (aBounds != Vector2.zero)
        {
            tBounds = new GameObject("CameraBounds").AddComponent<BoxCollider2D>();
            tBounds.size = aBounds;
        }
        Canvas c = B.Canvas("GameCanvas");
        c.worldCamera = tCam;
        Transform r = c.transform;
        // GameUI sits on the canvas object itself, which is why the StartSequencer below lists
        // c.gameObject as its HUD entry.
        GameUI tUI = c.gameObject.AddComponent<GameUI>();

        // The game area spans the full width and the lower 93% of the height. The top bar takes
        // 0.93 to 1 and the help root also stops at 0.93, so these three share that edge and must
        // change together.
        Transform tGameRoot = B.Node("GameRoot", r).At(0, 0, 1, 0.93f).transform;
        // worldPositionStays false keeps the manager's local placement instead of its world one
        // when it moves under GameRoot.
        aManager.transform.SetParent(tGameRoot, false);
        aManager.gameObject.Stretch();

        // Top bar: exit (asks first), progress, and the pause button shown only while playing.
        Image tTop = B.Image(r, "TopBar", "top_bar");
        tTop.gameObject.At(0, 0.93f, 1, 1);
        // Exit calls ShowConfirmationMenu rather than closing. Leaving goes through the
        // ConfirmExit menu built below, whose Sí button calls Close.
        B.Button(tTop.transform, "Exit", "Salir", tUI.ShowConfirmationMenu).gameObject.At(0.02f, 0.15f, 0.22f, 0.85f);
        Image tProgress = B.Image(tTop.transform, "Progress", "progress", false);
        // A Filled image draws only part of its sprite, according to fillAmount. This image goes
        // to the feedback system as _progress.
        tProgress.type = Image.Type.Filled;
        tProgress.gameObject.At(0.25f, 0.35f, 0.75f, 0.65f);
        // This menu is the single entry GameUI gets as _onlyOnPlayElements.
        UIElement tPlay = B.Menu(tTop.transform, "PlayButtons", null, true);
        B.Button(tPlay.transform, "Pause", "Pausa", tUI.Pause).gameObject.At(0.78f, 0.15f, 0.98f, 0.85f);

        // Built before the help, end and other menus. Those are later children of the same canvas,
        // so they draw over the feedback.
        FeedbackSystem tFeedbackSystem = Feedback(r, tProgress);

        // Help: the prefab is put under the help root on start and shown again on pause; a tap goes on.
        UIElement tHelpRoot = B.Menu(r, "Help");
        tHelpRoot.gameObject.At(0, 0, 1, 0.93f);
        // aHelp is captured by the lambda, so each game's own help sentence lands in its panel.
        // The result goes to the manager as _helpPrefab.
        GameObject tHelp = B.Prefab(() =>
        {
            GameObject h = B.Node("HelpPanel");
            B.Image(h.transform, "Background", "help_bg");
            B.Text(h.transform, "Text", aHelp, 44).gameObject.At(0.1f, 0.45f, 0.9f, 0.75f);
            B.Text(h.transform, "Tap", "Toca la pantalla para continuar", 32).gameObject.At(0.1f, 0.2f, 0.9f, 0.3f);
            return h;
        });

        // End of the game: stars, victory text, the card won (or that it was won before), then restart, next, cards or back.
        UIElement tEnd = B.Menu(r, "EndGameMenu");
        B.Image(tEnd.transform, "Background", "end_bg");
        // Each star is 0.2 wide and steps right by 0.2: star 1 spans x 0.2–0.4, star 2 spans
        // 0.4–0.6 and star 3 spans 0.6–0.8, all at y 0.8–0.9.
        Image[] tStars = new Image[3];
        for (int i = 0; i < 3; i++)
            (tStars[i] = B.Image(tEnd.transform, "Star" + (i + 1), "star", false)).gameObject.At(0.2f + i * 0.2f, 0.8f, 0.4f + i * 0.2f, 0.9f);
        // Starts empty. GameUI gets it as _victoryText together with three _victoryStrings and
        // three _victoryClips, one of each per star.
        TextMeshProUGUI tVictory = B.Text(tEnd.transform, "Victory", "", 56);
        tVictory.gameObject.At(0.1f, 0.72f, 0.9f, 0.78f);
        // Starts hidden and goes to GameUI as _noCardUnlocked.
        GameObject tNoCard = B.Text(tEnd.transform, "NoCard", "Ya ganaste la carta de esta actividad", 36).gameObject.At(0.1f, 0.55f, 0.9f, 0.65f).Hide();
        B.Button(tEnd.transform, "Restart", "Reiniciar", tUI.Restart).gameObject.At(0.05f, 0.15f, 0.3f, 0.22f);
        B.Button(tEnd.transform, "Next", "Siguiente", tUI.Next).gameObject.At(0.375f, 0.15f, 0.625f, 0.22f);
        B.Button(tEnd.transform, "Cards", "Mis cartas", tUI.ShowCardMenu).gameObject.At(0.7f, 0.15f, 0.95f, 0.22f);
        B.Button(tEnd.transform, "Back", "Volver al libro", tUI.Close).gameObject.At(0.25f, 0.05f, 0.75f, 0.12f);
        // The victory clip is tied to the moment the end menu's in-animation starts.
        B.On(tEnd.onInAnimationsStart, tUI.PlayVictoryClip);
        // The new card pops up over the end menu (beside it, so that GameUI finds the card's parts when it puts it in); it goes with it.
        GameObject tUnlocked = B.Image(r, "CardUnlocked", "panel_bg").gameObject.At(0.1f, 0.3f, 0.9f, 0.7f).Hide();
        B.Text(tUnlocked.transform, "Text", "¡Ganaste una carta nueva!", 44).gameObject.At(0, 0.85f, 1, 1);
        Transform tHolder = B.Node("CardHolder", tUnlocked.transform).At(0.3f, 0.2f, 0.7f, 0.8f).transform;
        B.Button(tUnlocked.transform, "Ok", "Aceptar", tUI.HideCardMessage).gameObject.At(0.3f, 0.02f, 0.7f, 0.15f);
        // HideCardMessage also runs whenever the end menu finishes animating out, so the card
        // popup closes with that menu and not only through Aceptar.
        B.On(tEnd.onOutAnimationsFinish, tUI.HideCardMessage);

        // The summary menu gets no content here; only its reference goes to GameUI as
        // _summaryMenu.
        UIElement tSummary = B.Menu(r, "Summary");
        UIElement tCards = B.Menu(r, "CardMenu");
        B.Image(tCards.transform, "Background", "panel_bg");
        B.Text(tCards.transform, "Text", "Juega con tus cartas en el juego de cartas", 40).gameObject.At(0.1f, 0.55f, 0.9f, 0.7f);
        B.Button(tCards.transform, "Deck", "Ir a mis cartas", tUI.GoToGame).gameObject.At(0.25f, 0.4f, 0.75f, 0.48f);
        // Made with no handler; its only listener is tCards.Hide with false, added on the next
        // line.
        Button tClose = B.Button(tCards.transform, "Close", "Cerrar");
        B.On(tClose.onClick, tCards.Hide, false);
        tClose.gameObject.At(0.25f, 0.3f, 0.75f, 0.38f);

        UIElement tConfirm = B.Menu(r, "ConfirmExit");
        B.Image(tConfirm.transform, "Background", "panel_bg");
        B.Text(tConfirm.transform, "Text", "¿Quieres salir del juego y volver al libro?", 40).gameObject.At(0.1f, 0.55f, 0.9f, 0.7f);
        B.Button(tConfirm.transform, "Yes", "Sí", tUI.Close).gameObject.At(0.1f, 0.4f, 0.45f, 0.48f);
        // No has two listeners, tUI.Resume and tConfirm.Hide. Cancelling the exit therefore both
        // resumes the game and closes this menu.
        Button tNo = B.Button(tConfirm.transform, "No", "No", tUI.Resume);
        B.On(tNo.onClick, tConfirm.Hide, false);
        tNo.gameObject.At(0.55f, 0.4f, 0.9f, 0.48f);

        // Every HUD part above reaches GameUI here by field name. The card prefab is built fresh
        // by GameCardPrefab.
        tUI.Set("_stars", tStars).Set("_victoryStrings", new[] { "¡Bien!", "¡Muy bien!", "¡Excelente!" })
            .Set("_victoryClips", new[] { B.Clip("victory1"), B.Clip("victory2"), B.Clip("victory3") })
            .Set("_victoryText", tVictory).Set("_feedbackSystem", tFeedbackSystem).Set("_endGameMenu", tEnd)
            .Set("_onlyOnPlayElements", new[] { tPlay }).Set("_topBar", tTop).Set("_gameRoot", tGameRoot).Set("_helpRoot", tHelpRoot.transform)
            .Set("_confirmationMenu", tConfirm).Set("_noCardUnlocked", tNoCard).Set("_summaryMenu", tSummary).Set("_cardMenu", tCards)
            .Set("cardPrefab", GameCardPrefab()).Set("cardHolder", tHolder);
        // Card and boss data come from Assets. CardUnlocked is assigned directly, unlike the named
        // fields above.
        tUI.CardsData = Assets.Cards;
        tUI.BossData = Assets.Bosses;
        tUI.CardUnlocked = tUnlocked;

        // dnd1 and dnd2 pass true. They get a second canvas, called with 10, that shares the game
        // camera and carries CDragAndDropCanvas.
        if (aDragCanvas)
        {
            Canvas d = B.Canvas("DragCanvas", 10);
            d.worldCamera = tCam;
            d.gameObject.AddComponent<CDragAndDropCanvas>();
        }

        // The backup JSON is wrapped in a new TextAsset and given as _backupData, so the manager
        // has data without loading anything.
        aManager.Set("_camera", tCam).Set("_cameraBounds", tBounds).Set("_backupData", new TextAsset(aBackupJson)).Set("_helpPrefab", tHelp);
        // The HUD first, then the game: each is woken, then each gets ApiStart.
        new GameObject("StartSequencer").AddComponent<StartSequencer>()
            .Set("_objects", new[] { c.gameObject, aManager.gameObject }).Set("_onLoad", new UnityEvent());
        // Callers use this node's transform as the parent of their game-specific parts.
        return aManager.gameObject;
    }

    // Fill in the word: picture and clue, 16 letter slots, a keyboard of two rows, a clue button.
    static void FillScene()
    {
        FillGame m = B.Node("Game").AddComponent<FillGame>();
        // The backup holds two words. The second, SOL, has an empty image name.
        Transform g = GameBase(m, """
            {"id":1,"title":"Completa la palabra","type":"fill","items":[
            {"title":"PLANTA","text":"Ser vivo que hace la fotosíntesis.","image":"g_plant.png"},
            {"title":"SOL","text":"Estrella que nos da luz y calor.","image":""}]}
            """, "Escribe la palabra de la pista con las letras. Toca una letra puesta para quitarla.").transform;
        // The picture fills the upper part of the game area (y 0.62–0.95) and the clue sits below
        // it at 0.5–0.6.
        m.Image = B.Image(g, "Picture", "picture", false);
        m.Image.gameObject.At(0.3f, 0.62f, 0.7f, 0.95f);
        m.Text = B.Text(g, "Clue", "", 40);
        m.Text.gameObject.At(0.05f, 0.5f, 0.95f, 0.6f);
        // Pista calls m.UseClue. Its counter text is anchored to the button's top-right corner (x
        // 0.8–1, y 0.6–1) and goes to the game as _cluesCounter.
        Button tClue = B.Button(g, "ClueButton", "Pista", m.UseClue);
        tClue.gameObject.At(0.76f, 0.63f, 0.98f, 0.7f);
        TextMeshProUGUI tCounter = B.Text(tClue.transform, "Counter", "", 28);
        tCounter.gameObject.At(0.8f, 0.6f, 1, 1);
        m.Set("_clueButton", tClue).Set("_cluesCounter", tCounter);
        // With only y0 given, FillRow makes a row 0.09 tall, so the letter slots span 0.38–0.47,
        // above the keyboard that ends at 0.32.
        m.LetterContainer = FillRow(g, "Letters", 0.38f);
        m.Keyboard = (RectTransform)B.Node("Keyboard", g).At(0, 0, 1, 0.32f).transform;
        // These y values are fractions of the keyboard's own height: the top row spans 0.6–0.92
        // and the bottom row 0.1–0.42.
        m.KeyboardTop = FillRow(m.Keyboard, "Top", 0.6f, 0.92f);
        m.KeyboardBottom = FillRow(m.Keyboard, "Bottom", 0.1f, 0.42f);
        // Each slot is a button whose click goes to its FillLetter's OnClick; its text starts
        // empty.
        m.LetterPrefab = B.Prefab(() =>
        {
            Button b = B.Button(null, "Letter", null, null, "letter_slot");
            FillLetter l = b.gameObject.AddComponent<FillLetter>();
            l.Text = B.Text(b.transform, "Text", "", 44);
            B.On(b.onClick, l.OnClick);
            return b.gameObject;
        });
        // Each key carries its own "key" sound as _onClickAudio, and its click goes to
        // FillKey.OnClick.
        m.KeyPrefab = B.Prefab(() =>
        {
            Button b = B.Button(null, "Key", null, null, "key");
            FillKey k = b.gameObject.AddComponent<FillKey>().Set("_onClickAudio", B.Sound("key"));
            k.Text = B.Text(b.transform, "Text", "", 48);
            B.On(b.onClick, k.OnClick);
            return b.gameObject;
        });
    }

    // Feedback of each answer (animator, particles, sounds), the unused game clock and the progress bar, if any.
    static FeedbackSystem Feedback(Transform aParent, Image aProgress)
    {
        GameObject g = B.Node("Feedback", aParent);
        // The Time node is hidden from the start. Its text starts as "00".
        GameObject tTime = B.Node("Time", g.transform).At(0.4f, 0.85f, 0.6f, 0.9f).Hide();
        // The Animator and both particle systems are added to fresh nodes under Feedback. The
        // positive and negative sounds are "correct" and "incorrect".
        return g.AddComponent<FeedbackSystem>().Set("_timeObject", tTime).Set("_timeText", B.Text(tTime.transform, "Text", "00"))
            .Set("_feedbackAnimator", g.AddComponent<Animator>())
            .Set("_positiveParticles", B.Node("Positive", g.transform).AddComponent<ParticleSystem>())
            .Set("_negativeParticles", B.Node("Negative", g.transform).AddComponent<ParticleSystem>())
            .Set("_audioPositive", B.Sound("correct")).Set("_audioNegative", B.Sound("incorrect")).Set("_progress", aProgress);
    }

    /// <summary>
    /// Lays out a horizontal row from x 0.02 to 0.98 with spacing 8. A y1 of zero or less means y0
    /// + 0.09, so FillRow(g, "Letters", 0.38f) spans 0.38–0.47, while a positive y1 is used as
    /// given.
    /// </summary>
    static RectTransform FillRow(Transform aParent, string aName, float y0, float y1 = 0)
    {
        GameObject g = B.Node(aName, aParent).At(0.02f, y0, 0.98f, y1 > 0 ? y1 : y0 + 0.09f);
        g.AddComponent<HorizontalLayoutGroup>().spacing = 8;
        return (RectTransform)g.transform;
    }

    // Scanning choice: the question, four options lit one after another, one big button that picks the lit one.
    static void MultipleChoiceScene()
    {
        MultipleChoiceGame m = B.Node("Game").AddComponent<MultipleChoiceGame>();
        Transform g = GameBase(m, """
            {"id":2,"title":"Elige la respuesta","type":"multiplechoice","items":[
            {"text":"¿Cuántas patas tiene una araña?","options":["Seis","Ocho","Cuatro","Diez"],"correct":[2]},
            {"text":"¿Qué planeta está más cerca del Sol?","options":["Venus","Marte","Mercurio","Tierra"],"correct":[3]}]}
            """, "Las respuestas se marcan una tras otra: toca el botón cuando se marque la correcta.").transform;
        m.Set("_onClickAudio", B.Sound("click"));
        m.Text = B.Text(g, "Question", "", 44);
        m.Text.gameObject.At(0.05f, 0.75f, 0.95f, 0.95f);
        // Exactly four options are built, each with its own text holder.
        m.Options = new MultipleChoiceOption[4];
        for (int i = 0; i < 4; i++)
        {
            Image tImage = B.Image(g, "Option" + (i + 1), "option", false);
            // Each option is 0.07 tall and steps down by 0.08. Option 1 spans 0.64–0.71 and option
            // 4 spans 0.40–0.47, leaving a 0.01 gap between options.
            tImage.gameObject.At(0.1f, 0.64f - i * 0.08f, 0.9f, 0.71f - i * 0.08f);
            m.Options[i] = tImage.gameObject.AddComponent<MultipleChoiceOption>();
            m.Options[i].TextHolder = B.Text(tImage.transform, "Text", "", 40);
            // Every option shares the option_lit sprite as its SelectedSprite.
            m.Options[i].SelectedSprite = B.Art("option_lit");
        }
        // The big button's only game action is m.OnClick. BigButton gets the big_button_pressed
        // sprite to show.
        Button tBig = B.Button(g, "BigButton", "¡Esta!", m.OnClick, "big_button");
        tBig.gameObject.At(0.15f, 0.05f, 0.85f, 0.3f);
        tBig.gameObject.AddComponent<BigButton>().PressedSprite = B.Art("big_button_pressed");
    }

    // Yes or no per option: the question (and its picture), the options as cards shown one at a time, Sí and No.
    static void MultipleChoice2Scene()
    {
        CMultipleChoice2Manager m = B.Node("Game").AddComponent<CMultipleChoice2Manager>();
        Transform g = GameBase(m, """
            {"id":3,"title":"¿Sí o no?","type":"multiplechoice2","items":[
            {"text":"¿Cuáles son animales?","image":"","options":["Perro","Mesa","Gato"],"correct":[0,2]}]}
            """, "¿La opción responde la pregunta? Toca Sí o No.").transform;
        // The question, picture, answers, options and both buttons all live under Mobile, which
        // goes as mobileContent. An empty Standalone node is given as standaloneContent.
        GameObject tMobile = B.Node("Mobile", g);
        TextMeshProUGUI tQuestion = B.Text(tMobile.transform, "Question", "", 44);
        tQuestion.gameObject.At(0.05f, 0.85f, 0.95f, 0.97f);
        Image tPicture = B.Image(tMobile.transform, "Picture", null, false);
        tPicture.gameObject.At(0.3f, 0.62f, 0.7f, 0.84f);
        Transform tAnswers = B.Node("Answers", tMobile.transform).At(0.1f, 0.53f, 0.9f, 0.6f).transform;
        tAnswers.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10;
        Transform tOptions = B.Node("Options", tMobile.transform).At(0.15f, 0.25f, 0.85f, 0.5f).transform;
        // i = 0 builds Sí with button_yes at x 0.1–0.45, and i = 1 builds No with button_no at
        // 0.55–0.9. Each click passes i == 0, so Sí sends true and No sends false to
        // SetCurrentOptionValue.
        for (int i = 0; i < 2; i++)
        {
            Button b = B.Button(tMobile.transform, i == 0 ? "Yes" : "No", i == 0 ? "Sí" : "No", null, i == 0 ? "button_yes" : "button_no");
            b.gameObject.At(0.1f + i * 0.45f, 0.05f, 0.45f + i * 0.45f, 0.18f);
            B.On(b.onClick, m.SetCurrentOptionValue, i == 0);
        }
        UIElement tLoading = B.Menu(g, "NextQuestion");
        B.Image(tLoading.transform, "Background", "panel_bg");
        B.Text(tLoading.transform, "Text", "Siguiente pregunta...", 44).gameObject.At(0.1f, 0.45f, 0.9f, 0.55f);
        // Turned on together with the listener on the next line, which calls m.Refresh when the
        // loading panel's in-animation starts.
        tLoading.useInAnimationsStartEvents = true;
        B.On(tLoading.onInAnimationsStart, m.Refresh);
        // In the answer prefab, the answer's own image is both the only _coloredObjs entry and
        // _image. The option prefab is a card image with an Animator and a CMultipleChoiceOption
        // holding its text.
        m.Set("_optionsRoot", tOptions).Set("_questionTexts", new[] { tQuestion }).Set("_images", new[] { tPicture })
            .Set("_answersRoot", tAnswers).Set("_loadingPanel", tLoading).Set("mobileContent", tMobile).Set("standaloneContent", B.Node("Standalone", g))
            .Set("_optionPref", B.Prefab(() =>
            {
                Image i = B.Image(null, "Option", "card", false);
                i.gameObject.AddComponent<Animator>();
                CMultipleChoiceOption o = i.gameObject.AddComponent<CMultipleChoiceOption>();
                o.Set("_text", B.Text(i.transform, "Text", "", 48));
                return o;
            }))
            .Set("_answerPref", B.Prefab(() =>
            {
                Image i = B.Image(null, "Answer", "answer", false);
                CAnswerObj a = i.gameObject.AddComponent<CAnswerObj>();
                a.Set("_selectedObj", B.Image(i.transform, "Selected", "answer_selected", false).gameObject).Set("_coloredObjs", new Graphic[] { i })
                    .Set("_num", B.Text(i.transform, "Num", "", 32)).Set("_image", i);
                return a;
            }));
    }

    // Drag pictures to names, two pairs a round: two drop labels, two pictures on their holders.
    static void DragAndDropScene()
    {
        DragAndDropGame.Game m = B.Node("Game").AddComponent<DragAndDropGame.Game>();
        Transform g = GameBase(m, """
            {"id":4,"title":"Arrastra y une","type":"draganddrop","items":[
            {"image":"g_seed.png","text":"Semilla"},{"image":"g_leaf.png","text":"Hoja"}]}
            """, "Arrastra cada imagen a su nombre.").transform;
        // Edu.DragAndDrop is added to the game node itself, next to the game component.
        g.gameObject.AddComponent<Edu.DragAndDrop>();
        // Exactly two drops and two option holders are made, matching two pairs per round.
        m.Drops = new DNDGDrop[2];
        m.OptionObjects = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            Image tDrop = B.Image(g, "Drop" + (i + 1), "drop");
            // Drop 1 spans x 0.1–0.48 and drop 2 spans 0.52–0.9, both at y 0.55–0.68.
            tDrop.gameObject.At(0.1f + i * 0.42f, 0.55f, 0.48f + i * 0.42f, 0.68f);
            // Each drop carries both a Drop and a DNDGDrop, and the DNDGDrop gets the label text.
            tDrop.gameObject.AddComponent<Drop>();
            m.Drops[i] = tDrop.gameObject.AddComponent<DNDGDrop>();
            m.Drops[i].Text = B.Text(tDrop.transform, "Text", "", 44);
        }
        for (int i = 0; i < 2; i++)
        {
            // The holders sit below the drops, at x 0.15–0.43 and 0.57–0.85.
            GameObject tHolder = B.Node("Option" + (i + 1), g).At(0.15f + i * 0.42f, 0.2f, 0.43f + i * 0.42f, 0.36f);
            Image tPicture = B.Image(tHolder.transform, "Picture", null);
            // The dragged picture is a fixed 200×200 child with Drag and DNDGOption. OptionObjects
            // stores the holder, not the picture.
            tPicture.gameObject.Size(200, 200);
            tPicture.gameObject.AddComponent<Drag>();
            tPicture.gameObject.AddComponent<DNDGOption>().Image = tPicture;
            m.OptionObjects[i] = tHolder;
        }
    }

    // Pictures dragged from a row onto their slots over a background picture, then checked.
    static void DragAndDrop1Scene()
    {
        CDragAndDropGame1 m = B.Node("Game").AddComponent<CDragAndDropGame1>();
        // In this backup the title field holds a picture file name, and each item carries a
        // position in x and y.
        Transform g = GameBase(m, """
            {"id":5,"title":"g_dnd1_bg.png","description":"Arrastra cada parte a su lugar en la planta.","type":"dnd1","slot":"g_slot.png","items":[
            {"image":"g_flower.png","text":"Flor","position":{"x":200,"y":60}},{"image":"g_root.png","text":"Raíz","position":{"x":200,"y":260}}]}
            """, "Arrastra cada imagen a su lugar y toca Comprobar.", aDragCanvas: true).transform;
        // A CPlaceHolderDropZone is placed on its own object at the scene root, outside the game
        // tree.
        new GameObject("PlaceHolderDropZone").AddComponent<CPlaceHolderDropZone>();
        TextMeshProUGUI tHelp = B.Text(g, "HelpText", "", 36);
        tHelp.gameObject.At(0.05f, 0.9f, 0.95f, 0.98f);
        Image tBackground = GameBackground(g);
        // FitInParent keeps the background's aspect ratio inside BackgroundArea.
        tBackground.gameObject.AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        GameObject tRow = B.Image(g, "Pictures", "tray").gameObject.At(0.05f, 0.12f, 0.95f, 0.3f);
        // The tray row, at y 0.12–0.3, lays its pictures out centred with spacing 20. It is itself
        // a CDropZone, as is each slot from _dropPref, and the slots differ by _limit set to true.
        B.Layout<HorizontalLayoutGroup>(tRow, 20, TextAnchor.MiddleCenter, true);
        tRow.AddComponent<CDropZone>();
        // Comprobar calls m.CheckState.
        B.Button(g, "Check", "Comprobar", m.CheckState).gameObject.At(0.3f, 0.02f, 0.7f, 0.1f);
        m.Set("_optionsRoot", tRow.transform).Set("_background", tBackground).Set("_helpText", tHelp)
            .Set("_dropPref", B.Prefab(() => B.Image(null, "Slot", "slot").gameObject.AddComponent<CDropZone>().Set("_limit", true)))
            .Set("_optionPref", B.Prefab(() =>
            {
                // The item root holds the layout element, canvas group and both draggable parts.
                // The picture is a child, and ShakeImageUI.go points at it.
                GameObject d = B.Node("Item");
                Image i = B.Image(d.transform, "Picture", null);
                d.AddComponent<LayoutElement>();
                d.AddComponent<CanvasGroup>();
                d.AddComponent<CDraggable>();
                d.AddComponent<ShakeImageUI>().go = i.gameObject;
                return d.AddComponent<CTargetedDraggable>().Set("_image", i);
            }));
    }

    // Copies of a picture dragged from its spawner onto slots over a background picture; decoy slots stay empty.
    static void DragAndDrop2Scene()
    {
        CDragAndDropGame2 m = B.Node("Game").AddComponent<CDragAndDropGame2>();
        Transform g = GameBase(m, """
            {"id":6,"title":"g_dnd2_bg.png","description":"Planta una semilla en cada surco; deja vacía la piedra.","type":"dnd2","slot":"g_slot.png",
            "extraSlots":[{"x":260,"y":230}],
            "items":[{"title":"g_sack.png","image":"g_seed.png","position":{"x":60,"y":150},"slots":[{"x":200,"y":100},{"x":320,"y":100}]}]}
            """, "Arrastra copias de cada imagen a sus lugares y toca Comprobar.", aDragCanvas: true).transform;
        TextMeshProUGUI tHelp = B.Text(g, "HelpText", "", 36);
        tHelp.gameObject.At(0.05f, 0.9f, 0.95f, 0.98f);
        Image tBackground = GameBackground(g);
        AspectRatioFitter f = tBackground.gameObject.AddComponent<AspectRatioFitter>();
        f.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        // The fitter is added but left disabled, unlike dnd1's, which is left enabled.
        f.enabled = false;
        // Comprobar calls m.CheckResult.
        B.Button(g, "Check", "Comprobar", m.CheckResult).gameObject.At(0.3f, 0.02f, 0.7f, 0.1f);
        m.Set("_background", tBackground).Set("_helpText", tHelp)
            .Set("_dropPref", B.Prefab(() => B.Image(null, "Slot", "slot").gameObject.AddComponent<CDropZone2>()))
            .Set("_spawnerPref", B.Prefab(() =>
            {
                // Each spawner carries its own nested item prefab. An item is a 120×120 node with
                // a canvas group, a CSpawnedItem and a 120×120 picture.
                Image i = B.Image(null, "Spawner", null, false);
                return i.gameObject.AddComponent<CDNDSpawner>().Set("_itemPref", B.Prefab(() =>
                {
                    GameObject d = B.Node("Item").Size(120, 120);
                    d.AddComponent<CanvasGroup>();
                    d.AddComponent<CSpawnedItem>();
                    B.Image(d.transform, "Picture", null).gameObject.Size(120, 120);
                    return d;
                }));
            }));
    }

    // The picture the dnd games lay their slots on, inside the area between the help text and the bottom row.
    static Image GameBackground(Transform aGame)
    {
        // The area spans y 0.32–0.88. That sits above dnd1's tray, which tops out at 0.3, and
        // below the help text at 0.9.
        Transform tArea = B.Node("BackgroundArea", aGame).At(0.05f, 0.32f, 0.95f, 0.88f).transform;
        return B.Image(tArea, "Background", "background", false);
    }

    /// <summary>The card shown when a game unlocks one: TTCard's parts, with four sides of seven point marks.</summary>
    static GameObject GameCardPrefab() => B.Prefab(() =>
    {
        GameObject g = B.Node("Card");
        g.AddComponent<Animator>();
        g.AddComponent<Drag>();
        TTCard t = g.AddComponent<TTCard>();
        t.Set("_background", B.Image(g.transform, "Background", null, false)).Set("_cardImage", B.Image(g.transform, "Image", null, false));
        // Each field name doubles as a node name without its leading underscore, so "_topCounters"
        // becomes a node called "topCounters".
        foreach (string s in new[] { "_topCounters", "_rightCounters", "_bottomCounters", "_leftCounters" })
        {
            GameObject tSide = B.Node(s.Substring(1), g.transform);
            // Each side gets seven images, Point0 to Point6.
            for (int i = 0; i < 7; i++) B.Image(tSide.transform, "Point" + i, null, false);
            t.Set(s, tSide);
        }
        // The back face starts inactive. Front is the card root itself, and the Glow node starts
        // hidden.
        t.HiddenSide = B.Image(g.transform, "HiddenSide", "card_back", false);
        t.HiddenSide.gameObject.SetActive(false);
        t.Front = g;
        t.GlowEffect = B.Node("Glow", g.transform).Hide();
        return g;
    });
}
