// Scene 18: the trivia wheel (nothing in the code loads it; the player opens it by name), and its CTriviaData asset.
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Indexes 0, 1 and 2 give each category its name in TriviaCategory and each book its object
    /// name in TriviaBook. The order must match the three TriviaCategory calls, the wheel's segment
    /// sets and the book loop below.
    /// </summary>
    static readonly string[] TriviaCategories = { "Tiempo", "Ciudadanía", "Espacio" };
    static CTriviaData _trivia;

    /// <summary>Three categories of three questions each; options[0] is the right answer.</summary>
    public static CTriviaData Trivia => _trivia ??= Assets.Make<CTriviaData>(d => d.categories = new[]
    {
        TriviaCategory(0, new Color(0.9f, 0.6f, 0.1f),
            ("¿Cuántos días tiene una semana?", new[] { "Siete", "Cinco", "Diez" }),
            ("¿Cuántos meses tiene un año?", new[] { "Doce", "Diez", "Catorce" }),
            ("¿Cuántos minutos tiene una hora?", new[] { "Sesenta", "Cien", "Treinta" })),
        TriviaCategory(1, new Color(0.2f, 0.6f, 0.9f),
            ("¿Qué hacemos antes de cruzar la calle?", new[] { "Mirar a ambos lados", "Correr sin mirar", "Cerrar los ojos" }),
            ("¿Dónde se deposita la basura?", new[] { "En el basurero", "En la calle", "En el río" }),
            ("¿Qué derecho tienen todos los niños?", new[] { "Ir a la escuela", "Manejar un auto", "Votar" })),
        TriviaCategory(2, new Color(0.4f, 0.2f, 0.7f),
            ("¿Qué planeta habitamos?", new[] { "La Tierra", "Marte", "Júpiter" }),
            ("¿Por dónde sale el sol?", new[] { "Por el este", "Por el oeste", "Por el norte" }),
            ("¿Cuál es el océano más grande?", new[] { "Pacífico", "Atlántico", "Índico" }))
    });

    /// <summary>
    /// Builds one category from its index. The name comes from TriviaCategories and both sprites
    /// are looked up by index, e.g. aIndex 1 gives "Ciudadanía", "trivia_q_1" and "trivia_mark_1".
    /// Each (q, o) tuple becomes a Question whose options field is that tuple's array.
    /// </summary>
    static CTriviaData.Category TriviaCategory(int aIndex, Color aColor, params (string q, string[] o)[] aQuestions) => new CTriviaData.Category
    {
        name = TriviaCategories[aIndex], color = aColor,
        questionSprite = B.Art("trivia_q_" + aIndex), watermarkSprite = B.Art("trivia_mark_" + aIndex),
        questions = System.Array.ConvertAll(aQuestions, q => new CTriviaData.Question { question = q.q, options = q.o })
    };

    /// <summary>
    /// Registered as scene 18 by Register. Builds the shared objects, the HUD, the wheel, the
    /// question panel, the confirm popup and the feedback HUD, then hands them all to
    /// CTriviaManager through Set by field name.
    /// </summary>
    static void TriviaScene()
    {
        // Common comes first, so this scene holds GlobalValues, the loading overlay and an event
        // system like every other scene.
        Common();
        B.Camera();
        Transform tRoot = B.Canvas("TriviaCanvas").transform;
        B.Image(tRoot, "Background", "trivia_background", false);
        GameObject tMain = new GameObject("TriviaManager");
        CTriviaManager tManager = tMain.AddComponent<CTriviaManager>();
        tMain.AddComponent<AudioSource>();

        // HUD: level, combo with its book stack and meter, record, back.
        TextMeshProUGUI tLevel = B.Text(tRoot, "Level", "1", 48);
        // The level text gets an Animator of its own; only the text is passed to the manager, as
        // _levelText.
        tLevel.gameObject.At(0.05f, 0.9f, 0.25f, 0.97f).AddComponent<Animator>();
        B.Text(tRoot, "LevelLabel", "Nivel", 28).gameObject.At(0.05f, 0.97f, 0.25f, 1);
        TextMeshProUGUI tCombo = B.Text(tRoot, "Combo", "0", 48);
        tCombo.gameObject.At(0.3f, 0.9f, 0.5f, 0.97f);
        B.Text(tRoot, "ComboLabel", "Combo", 28).gameObject.At(0.3f, 0.97f, 0.5f, 1);
        // The fire image sits inside a UIElement, so the whole combo badge reaches the manager as
        // _comboImage.
        UIElement tComboImage = B.Menu(tRoot, "ComboImage");
        B.Image(tComboImage.transform, "Fire", "trivia_combo_fire");
        tComboImage.gameObject.At(0.5f, 0.9f, 0.6f, 0.97f);
        TextMeshProUGUI tRecord = B.Text(tRoot, "Record", "", 48);
        tRecord.gameObject.At(0.65f, 0.9f, 0.85f, 0.97f);
        B.Text(tRoot, "RecordLabel", "Récord", 28).gameObject.At(0.65f, 0.97f, 0.85f, 1);
        GameObject tNewRecord = B.Text(tRoot, "NewRecord", "¡Nuevo récord!", 32).gameObject.At(0.6f, 0.86f, 0.95f, 0.9f);
        Image tMeter = B.Image(tRoot, "ComboMeter", "trivia_meter_0");
        tMeter.gameObject.At(0.9f, 0.3f, 0.98f, 0.85f);
        Image tFluid = B.Image(tMeter.transform, "Fluid", "trivia_meter_fluid");
        // A Filled image draws only a fraction of its sprite, set through its fill amount; this
        // fluid is passed as _comboMeterFluid.
        tFluid.type = Image.Type.Filled;
        // An empty anchor node, passed as _comboFloor together with _bookPrefs and a
        // _bookVerticalSeparation of 40.
        Transform tFloor = B.Node("ComboFloor", tRoot).At(0.02f, 0.05f, 0.2f, 0.1f).transform;
        B.Button(tRoot, "Back", "Volver", tManager.ConfirmGoBack).gameObject.At(0.8f, 0.02f, 0.98f, 0.07f);

        // Category select: the wheel and its spin button.
        UIElement tCatSelect = B.Menu(tRoot, "CatSelect", null, true);
        Transform tWheel = B.Image(tCatSelect.transform, "Wheel", "trivia_wheel").gameObject.Size(800, 800).transform;
        B.Image(tCatSelect.transform, "Pointer", "trivia_pointer", false).gameObject.At(0.45f, 0.72f, 0.55f, 0.76f);
        // The wheel has six segments and each category owns two of them, so segment k belongs to
        // category k % 3. For example, segment 4 is in _category1Gajos, which is "Ciudadanía". A
        // different _nroDeGajos needs the three arrays changed so that every segment is covered.
        CCategoryWheel tCategoryWheel = tCatSelect.gameObject.AddComponent<CCategoryWheel>().Set("_wheelTransform", tWheel).Set("_nroDeGajos", 6);
        CCatSelect tSelect = tCatSelect.gameObject.AddComponent<CCatSelect>().Set("_wheel", tCategoryWheel)
            .Set("_category0Gajos", new[] { 0, 3 }).Set("_category1Gajos", new[] { 1, 4 }).Set("_category2Gajos", new[] { 2, 5 });
        B.Button(tCatSelect.transform, "Spin", "Girar", tSelect.SelectCategory).gameObject.At(0.3f, 0.12f, 0.7f, 0.18f);

        // Question panel: category art, question and the options (a prefab copied per option).
        UIElement tQuestion = B.Menu(tRoot, "Question", null, true);
        // The panel keeps disableWhenHidden off and gets its own Canvas; a nested Canvas in Unity
        // is a separate root for drawing its children.
        tQuestion.disableWhenHidden = false;
        tQuestion.gameObject.AddComponent<Canvas>();
        // Both images start with no sprite; CQuestionPanel receives them as _questionImage and
        // _questionWatermark, next to each category's questionSprite and watermarkSprite.
        Image tQuestionImage = B.Image(tQuestion.transform, "CategoryImage", null, false);
        tQuestionImage.gameObject.At(0.3f, 0.7f, 0.7f, 0.82f);
        Image tWatermark = B.Image(tQuestion.transform, "Watermark", null, false);
        tWatermark.gameObject.At(0.1f, 0.2f, 0.9f, 0.6f);
        TextMeshProUGUI tQuestionText = B.Text(tQuestion.transform, "QuestionText", "", 44);
        tQuestionText.gameObject.At(0.05f, 0.58f, 0.95f, 0.7f);
        // Passed as _optionsRoot; the VerticalLayoutGroup stacks its children with 20 units
        // between them.
        GameObject tOptions = B.Node("Options", tQuestion.transform).At(0.1f, 0.15f, 0.9f, 0.55f);
        tOptions.AddComponent<VerticalLayoutGroup>().spacing = 20;
        // B.Prefab builds one Option template holding a CTriviaOption. Its Select is the click
        // handler of the button, and its _text is that button's TextMeshProUGUI child.
        CTriviaOption tOptionPrefab = B.Prefab(() =>
        {
            GameObject o = B.Node("Option");
            CTriviaOption c = o.AddComponent<CTriviaOption>();
            Button b = B.Button(o.transform, "Button", "", c.Select, "trivia_option");
            return c.Set("_text", b.GetComponentInChildren<TextMeshProUGUI>());
        });
        tQuestion.gameObject.AddComponent<CQuestionPanel>().Set("_questionText", tQuestionText).Set("_optionPrefab", tOptionPrefab)
            .Set("_optionsRoot", tOptions.transform).Set("_questionImage", tQuestionImage).Set("_questionWatermark", tWatermark);

        // The confirm popup (hidden when it starts: CTriviaManager activates it in Awake).
        ConfirmMenu tConfirm = ConfirmPanel(tRoot);
        tConfirm.GetComponent<UIElement>().startHidden = true;

        // Feedback HUD: only its answer feedback is used here.
        FeedbackSystem tFeedbackSystem = Feedback(tRoot, null);

        // One book template per category, in category order, so tBooks[2] is "BookEspacio", using
        // "trivia_book_2a" and "trivia_book_2b".
        GameObject[] tBooks = new GameObject[3];
        for (int i = 0; i < 3; i++) tBooks[i] = TriviaBook(i);
        // _comboForNextLevel has three values, matching _maxLevel 3.
        // _triesUntilGivingUpFindingQuestion is 10. The confetti is a bare ParticleSystem on a new
        // node under the canvas.
        tManager.Set("_feedbackSystem", tFeedbackSystem).Set("_data", Trivia).Set("_catSelect", tCatSelect).Set("_question", tQuestion)
            .Set("_triesUntilGivingUpFindingQuestion", 10).Set("_confirmMenu", tConfirm).Set("_maxLevel", 3)
            .Set("_levelText", tLevel).Set("_comboForNextLevel", new[] { 3, 6, 9 })
            .Set("_partConfetti", B.Node("Confetti", tRoot).AddComponent<ParticleSystem>())
            .Set("_comboText", tCombo).Set("_comboImage", tComboImage).Set("_comboFloor", tFloor).Set("_bookPrefs", tBooks)
            .Set("_bookVerticalSeparation", 40f).Set("_comboMeter", tMeter).Set("_comboMeterFluid", tFluid)
            .Set("_comboMeterSprites", new[] { B.Art("trivia_meter_0"), B.Art("trivia_meter_1"), B.Art("trivia_meter_2") })
            .Set("_comboMeterAnimator", tMeter.gameObject.AddComponent<Animator>())
            .Set("_recordText", tRecord).Set("_newRecordText", tNewRecord)
            .Set("_fxFail", B.Clip("fx_fail")).Set("_fxLevelUp", B.Clip("fx_level_up")).Set("_fxWheelSpin", B.Clip("fx_wheel_spin"));

        new GameObject("Sequencer").AddComponent<StartSequencer>().Set("_objects", new[] { tMain }).Set("_onLoad", new UnityEvent());
    }

    /// <summary>A book stacked for a right answer of category aIndex; its "out" animation ends by calling Kill.</summary>
    static GameObject TriviaBook(int aIndex) => B.Prefab(() =>
    {
        // Made with no parent and no sprite. For aIndex 0 the object is named "BookTiempo", and
        // CTriviaBook gets "trivia_book_0a" and "trivia_book_0b".
        Image i = B.Image(null, "Book" + TriviaCategories[aIndex], null, false);
        i.gameObject.Size(160, 40);
        Animator a = i.gameObject.AddComponent<Animator>();
        a.states.Add(new Animator.State { name = "in" });
        a.states.Add(new Animator.State { name = "out", trigger = "out", seconds = 0.5f, message = "Kill" });
        // Unlike the other fields, anim and fx are set by names without an underscore; fx is an
        // AudioSource on the book's own object.
        i.gameObject.AddComponent<CTriviaBook>().Set("_image", i).Set("_sprites", new[] { B.Art("trivia_book_" + aIndex + "a"), B.Art("trivia_book_" + aIndex + "b") })
            .Set("anim", a).Set("fx", i.gameObject.AddComponent<AudioSource>());
        return i.gameObject;
    });
}
