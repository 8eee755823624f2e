// Scenes 13-17: truefalse, cat, puzzle, memory and notifications. Each is GameBase (GameScenes.cs) plus its pieces;
// the world-space games (truefalse, memory, notifications) play on a 9x16 board centred on the origin.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// This size is passed to GameBase only by the three world-space games; the cat and puzzle
    /// scenes call it without a size.
    /// </summary>
    static readonly Vector2 Board = new Vector2(9, 16);

    // A deck of statement cards in the middle of the board; the top one is dragged right (true) or left (false).
    static void TrueFalseScene()
    {
        TrueFalseManager m = B.Node("Game").AddComponent<TrueFalseManager>();
        // The inline JSON gives the scene sample content in the shape the manager receives: each
        // item has a text, an image name and a boolean value.
        GameBase(m, "{\"id\":1,\"title\":\"Verdadero o falso\",\"type\":\"truefalse\",\"items\":[" +
            "{\"text\":\"El Sol es una estrella.\",\"image\":\"g_plant.png\",\"value\":true}," +
            "{\"text\":\"Los peces respiran fuera del agua.\",\"image\":\"\",\"value\":false}]}",
            "Desliza la carta a la derecha si es verdadera y a la izquierda si es falsa.", Board);
        // The lambda builds one complete card and returns its TrueFalseCard, which becomes the
        // manager's "_cardPrefab".
        TrueFalseCard tPrefab = B.Prefab(() =>
        {
            GameObject g = new GameObject("Card");
            // The 6 by 8 collider covers the card body, so a drag anywhere on the card is caught.
            g.AddComponent<BoxCollider2D>().size = new Vector2(6, 8);
            GameObject tFront = Child(g.transform, "Front");
            Piece(tFront.transform, "Background", "card_front", Vector3.zero);
            // The image sits 1.5 units above centre and 0.01 lower in z than the background, the
            // same offset the text uses.
            SpriteRenderer tImage = Piece(tFront.transform, "Image", null, new Vector3(0, 1.5f, -0.01f));
            TextMeshPro tText = Label(tFront.transform, "Text", "", new Vector3(0, -2, -0.01f), Color.black);
            GameObject tBack = Piece(g.transform, "Back", "card_back", Vector3.zero).gameObject;
            // The green "True" label sits at x = 1.5 and the red "False" label at x = -1.5,
            // matching a drag to the right for true and to the left for false.
            g.AddComponent<LateralSwipeController>()
                .Set("_trueGraphic", Label(g.transform, "True", "", new Vector3(1.5f, 3.3f, -0.02f), Color.green))
                .Set("_falseGraphic", Label(g.transform, "False", "", new Vector3(-1.5f, 3.3f, -0.02f), Color.red));
            g.AddComponent<CardObject>().Set("_front", tFront).Set("_back", tBack);
            return g.AddComponent<TrueFalseCard>().Set("_text", tText).Set("_image", tImage);
        });
        // The deck is a new, unparented object, so it stays at the world origin in the middle of
        // the board.
        m.Set("_cardPrefab", tPrefab).Set("_deck", new GameObject("Deck").transform);
    }

    // The question and one button per option.
    static void CatScene()
    {
        CatGameManager m = B.Node("Game").AddComponent<CatGameManager>();
        // The transform returned by GameBase is used as the parent for the question and the
        // options.
        Transform g = GameBase(m, "{\"id\":1,\"title\":\"Elige la opción\",\"type\":\"cat\",\"items\":[" +
            "{\"text\":\"¿Qué planeta es el más cercano al Sol?\",\"options\":[\"Mercurio\",\"Marte\",\"Júpiter\"],\"correct\":[1]}," +
            "{\"text\":\"¿Cuántas patas tiene una araña?\",\"options\":[\"Seis\",\"Ocho\"],\"correct\":[2]}]}",
            "Toca la opción correcta.").transform;
        TextMeshProUGUI tQuestion = B.Text(g, "Question", "", 48);
        tQuestion.gameObject.At(0.05f, 0.65f, 0.95f, 0.9f);
        GameObject tRoot = B.Node("Options", g).At(0.1f, 0.1f, 0.9f, 0.6f);
        // The vertical layout stacks however many options are spawned under "Options", with 30
        // units between them.
        tRoot.AddComponent<VerticalLayoutGroup>().spacing = 30;
        // Both particle prefabs are made once here and shared by every option that the prefab
        // below produces.
        GameObject tRight = Particles("CorrectParticles"), tWrong = Particles("WrongParticles");
        CatGameOption tPrefab = B.Prefab(() =>
        {
            // The option button is made with no parent; the manager receives "_optionsRoot" to
            // hold the spawned options.
            Button b = B.Button(null, "Option", "", null, "option");
            CatGameOption o = b.gameObject.AddComponent<CatGameOption>()
                .Set("_text", b.GetComponentInChildren<TextMeshProUGUI>()).Set("particleCorrect", tRight).Set("particleWrong", tWrong);
            B.On(b.onClick, o.Click);
            return o;
        });
        m.Set("_questionText", tQuestion).Set("_optionPrefab", tPrefab).Set("_optionsRoot", tRoot.transform);
    }

    static GameObject Particles(string aName) => B.Prefab(() =>
    {
        GameObject p = new GameObject(aName);
        p.AddComponent<ParticleSystem>();
        // Each particle object gets a SelfDestruct with a time limit of 1.
        p.AddComponent<SelfDestruct>().Set("_timeLimit", 1f);
        return p;
    });

    // A square of 2x2 pieces; each piece is a button that turns its masked part of the picture.
    static void PuzzleScene()
    {
        PuzzleGameManager m = B.Node("Game").AddComponent<PuzzleGameManager>();
        Transform g = GameBase(m, "{\"id\":1,\"title\":\"Rompecabezas\",\"type\":\"puzzle\",\"items\":[{\"image\":\"g_plant.png\"}]}",
            "Toca cada pieza para girarla hasta que la imagen quede derecha.").transform;
        GameObject tRoot = B.Node("Pieces", g).At(0.1f, 0.3f, 0.9f, 0.784f);
        PuzzlePiece tPrefab = B.Prefab(() =>
        {
            Button b = B.Button(null, "Piece", null, null, "piece_frame");
            // The Mask on the holder clips the picture to the holder's "mask" sprite, and
            // "rotatingTransforms" names the holder, so turning it turns the clipped picture with
            // it.
            Image tHolder = B.Image(b.transform, "Holder", "mask", false);
            tHolder.gameObject.AddComponent<Mask>();
            Image tPicture = B.Image(tHolder.transform, "Picture", null, false);
            Animator a = b.gameObject.AddComponent<Animator>();
            // "Entry" fires on the "entry" trigger and sends "PlayFallFX" after 0.1 seconds;
            // "Fall" lasts 0.5 seconds, sends "PlayHitFX" and then goes to "Idle".
            a.states = new List<Animator.State>
            {
                new Animator.State { name = "Idle" },
                new Animator.State { name = "Entry", trigger = "entry", seconds = 0.1f, message = "PlayFallFX" },
                new Animator.State { name = "Fall", seconds = 0.5f, message = "PlayHitFX", next = "Idle" }
            };
            PuzzlePiece p = b.gameObject.AddComponent<PuzzlePiece>().Set("rotatingTransforms", new[] { tHolder.transform }).Set("image", tPicture)
                .Set("fx_rotatePiece", B.Sound("rotate")).Set("fx_fallPiece", B.Sound("fall")).Set("fx_hitPiece", B.Sound("hit"));
            B.On(b.onClick, p.ClickRotate);
            return p;
        });
        // The piece prefab is a UI button, so the manager receives the pieces root as a
        // RectTransform.
        m.Set("_piecePrefab", tPrefab).Set("_piecesRoot", (RectTransform)tRoot.transform);
    }

    // Six places on the table (two columns, three rows) for face-down cards.
    static void MemoryScene()
    {
        MemoryManager m = B.Node("Game").AddComponent<MemoryManager>();
        GameBase(m, "{\"id\":1,\"title\":\"Memoria\",\"type\":\"memory\",\"items\":[{\"image\":\"g_plant.png\"},{\"image\":\"g_volcano.png\"}]}",
            "Toca dos cartas para darlas vuelta y encuentra los pares iguales.", Board);
        // The slots table is a new, unparented object, so the slot positions are also world
        // positions.
        Transform tTable = new GameObject("Slots").transform;
        Transform[] tSlots = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            tSlots[i] = new GameObject("Slot " + (i + 1)).transform;
            tSlots[i].SetParent(tTable, false);
            // Even indices go to x = -2 and odd ones to x = 2, while y = 4 - 4 * (i / 2) uses
            // integer division; for example, slots 0 and 1 are at y = 4, slots 2 and 3 at 0, and
            // slots 4 and 5 at -4.
            tSlots[i].localPosition = new Vector3(i % 2 == 0 ? -2 : 2, 4 - 4 * (i / 2), 0);
        }
        MemoryCard tPrefab = B.Prefab(() =>
        {
            GameObject c = new GameObject("Card");
            // The 3.4 by 3.6 collider is smaller than the 4-unit gap between slots, so
            // neighbouring cards' colliders do not overlap.
            c.AddComponent<BoxCollider2D>().size = new Vector2(3.4f, 3.6f);
            GameObject tFront = Child(c.transform, "Front");
            Piece(tFront.transform, "Background", "card_front", Vector3.zero);
            SpriteRenderer tImage = Piece(tFront.transform, "Image", null, new Vector3(0, 0, -0.01f));
            // The "match" overlay sits on the front, 0.02 in z ahead of the background, above the
            // image at -0.01.
            GameObject tMatch = Piece(tFront.transform, "Match", "match", new Vector3(0, 0, -0.02f)).gameObject;
            GameObject tBack = Piece(c.transform, "Back", "card_back", Vector3.zero).gameObject;
            c.AddComponent<CardObject>().Set("_front", tFront).Set("_back", tBack);
            return c.AddComponent<MemoryCard>().Set("_image", tImage).Set("_matchFront", tMatch);
        });
        m.Set("_cardPrefab", tPrefab).Set("_slots", tSlots);
    }

    // A column of falling notifications in the middle; sorted ones are docked low on each side.
    static void NotificationsScene()
    {
        NotificationTetris m = B.Node("Game").AddComponent<NotificationTetris>();
        GameBase(m, "{\"id\":1,\"title\":\"Notificaciones\",\"type\":\"notifications\",\"items\":[" +
            "{\"text\":\"El perro ladra\",\"image\":\"g_plant.png\",\"value\":true}," +
            "{\"text\":\"La piedra rueda\",\"image\":\"g_volcano.png\",\"value\":false}]}",
            "Desliza cada notificación a la derecha o a la izquierda, a su lado.", Board);
        NotificationElement tPrefab = B.Prefab(() =>
        {
            GameObject n = new GameObject("Notification");
            // The 7 by 1.6 collider spans the notification strip, so a swipe can start anywhere on
            // it.
            n.AddComponent<BoxCollider2D>().size = new Vector2(7, 1.6f);
            Piece(n.transform, "Background", "notification_bg", Vector3.zero);
            SpriteRenderer tIcon = Piece(n.transform, "Icon", null, new Vector3(-2.8f, 0, -0.01f));
            // The text sits under its own "TextObject" child, which is handed to the element
            // separately as "_textObject".
            GameObject tTextObject = Child(n.transform, "TextObject");
            TextMeshPro tText = Label(tTextObject.transform, "Text", "", new Vector3(0.8f, 0, -0.01f), Color.black);
            return n.AddComponent<NotificationElement>().Set("_text", tText).Set("_image", tIcon).Set("_textObject", tTextObject);
        });
        Transform tRight = new GameObject("RightDock").transform, tLeft = new GameObject("LeftDock").transform;
        // The right dock is at x = 3.2 and the left dock at x = -3.2, both 6.5 below the centre,
        // matching the side each notification is swiped to.
        tRight.position = new Vector3(3.2f, -6.5f, 0);
        tLeft.position = new Vector3(-3.2f, -6.5f, 0);
        m.Set("_elementPrefab", tPrefab).Set("_board", new GameObject("Board").transform).Set("_rightDock", tRight).Set("_leftDock", tLeft);
    }

    // An object of the board (world space).
    static GameObject Child(Transform aParent, string aName, Vector3 aPos = default)
    {
        // Because SetParent is called with false, the local values are kept, and the next line
        // then sets the local position, which defaults to zero.
        GameObject g = new GameObject(aName);
        g.transform.SetParent(aParent, false);
        g.transform.localPosition = aPos;
        return g;
    }

    // A sprite of the board.
    static SpriteRenderer Piece(Transform aParent, string aName, string aArt, Vector3 aPos)
    {
        SpriteRenderer s = Child(aParent, aName, aPos).AddComponent<SpriteRenderer>();
        // A null art name leaves the sprite empty; the card images and the notification icon are
        // made this way, with no sprite set here.
        if (aArt != null) s.sprite = B.Art(aArt);
        return s;
    }

    // A text of the board.
    static TextMeshPro Label(Transform aParent, string aName, string aText, Vector3 aPos, Color aColor)
    {
        TextMeshPro t = Child(aParent, aName, aPos).AddComponent<TextMeshPro>();
        t.text = aText;
        // Every board label uses font size 6, and each caller passes in its colour.
        t.fontSize = 6;
        t.color = aColor;
        return t;
    }
}
