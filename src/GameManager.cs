using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manejador de minijuegos principal, hereda todos los minijuegos, define los estados que puede llegar a tomar un minijuego (cargando, empezar, a jugar... etc).
/// Establece el score obtenido del minijuego y le envía los resultados a la pantallita del juego para que le muestre feedback al usuario
/// </summary>
public class GameManager : MonoBehaviour
{
    protected const string ITEMS = "items";                                     // Key de los items dentro del JSON
    protected const string TEXT = "text";                                       // Key de texto descriptivo del cuento de cada minijuego
    protected const string IMAGE = "image";                                     // Key de las imágenes de cada ítem dentro del JSON
    protected const string VALUE = "value";                                     // Key para la respuesta correcta o incorrecta de un minijuego de booleano
    private const string GAME = "game";                                         // Key de minijuego

    [SerializeField]
    protected Camera _camera;                                                   // Camarita
    [SerializeField]
    private BoxCollider2D _cameraBounds;                                        // Limitadores de escenario, para ajustar la escala de la escena
    [SerializeField]
    protected TextAsset _backupData;                                            // JSON de seguridad. Datos a cargar si se intenta iniciar un minijuego directamente
    [SerializeField]
    private GameObject _helpPrefab;                                             // Prefab de ayuda.
    [SerializeField]
    private RectTransform scrollView;

    float leftScreenEdge, rightScreenEdge;                                      // Bordes de la pantalla

    [SerializeField, ReadOnly]
    protected int _score;                                                       // Score del minijuego
    [SerializeField, ReadOnly]
    private int _maxScore;                                                      // Score máximo posible para el minijuego
    [SerializeField, ReadOnly]
    protected State _state;                                                     // Estado en el que se encuentra el minijuego

	[SerializeField]
	private float _cameraDistance = 10;                                         // Distancia de cámara
	[SerializeField]
	protected float _startTransitionTime = 0.5f;                                // Tiempo de transición inicial entre textos descriptivos y minijuego
    [SerializeField]
    private Color _topBarColor = Color.white;                                   // Color de la barra superior/inferior de acuerdo a si es PC o celular
	[SerializeField]
    protected float _waitTimeBeforeStart = 0.5f;                                // Tiempo de espera antes de iniciar 

    protected float _timeState;                                                 // Tiempo de duración de cada estado
    protected float _gameTime;                                                  // Tiempo de juego
    protected CCourse.Game _data;                                               // Datos del minijuego seleccionado
    private State _previousState;                                               // El estado anterior al minijuego

    public float LeftScreenEdge {
        get {
            // Uses Camera.main, not _camera.
            return Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).x;
        }
    }

    public float RightScreenEdge {
        get {
            return Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0)).x;
        }
    }

    public static GameManager Inst { get; private set; }

	public struct UnitUnlockables
	{
		public int startIndex;
		public int endIndex;
		public int UnlockCount => endIndex - startIndex;
	}

	
    protected enum State
    {
        Loading,
        Start,
        HelpScreen,
        Playing,
        Pause,
        EndGame
    }

    protected virtual void Awake()
    {
        // The most recently awakened manager becomes the instance.
        Inst = this;
        GlobalValues.Portrait();
    }

    public virtual void MayCheckResult() { }

    protected virtual void ApiStart()
    {
        if (_camera == null)
            _camera = Camera.main;

        AdjustCamera();
        // Registered here and removed in OnDestroy.
        MobileEvents.AddOnScreenSizeChange(AdjustCamera);


        // Must run before ActivityStart, because entering Loading calls LoadData, which sets _data
        // synchronously.
        SetState(State.Loading);
        GameUI.Inst.SetTopBarColor(_topBarColor);
        // Progress is (current index + 1) / number of games. For example, index 2 of 5 games gives
        // 0.6.
        GameUI.Inst.feedbackSystem.SetProgress((float)(GlobalValues.currentGame + 1) / (float)GlobalValues.GamesLength);
        // A game started directly (backup data) has no unit yet: the default one, as the book does.
        if (GlobalValues.currentUnit == null) GlobalValues.Inst.LoadDefaultUnit();
        DataCollection.ActivityStart(_data.id, GlobalValues.currentUnit.id);        
    }

	private void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(AdjustCamera);
	}

    protected virtual void SetState(State aState)
    {
        // Compares against the old state before it is replaced. Setting Playing again while
        // already playing does not hide the play elements.
        if(_state == State.Playing && _state != aState)     // Hide play elements when leaving the playing state
        {
			GameUI.Inst.HideOnlyOnPlayElements();
        }

        _state = aState;
        // Each state measures its own elapsed time from zero.
        _timeState = 0;
        switch(_state)
        {
            case State.Loading:
                _score = 0;
                if (_data != null)     // Data is not null, just load it
                {
                    LoadData(_data);
                }
                else
                {
                    if (GlobalValues.loadGames)
                    {
                        LoadData(GlobalValues.GameData);
                    }
                    else
                    {
                        // Used when the scene is started without game data being passed in.
                        LoadData(JsonUtility.FromJson<CCourse.Game>(_backupData.text));     // If there's no data from javascript call, load backup json
                    }
                }
                break;
            case State.HelpScreen:
                LoadingScreen.DoneLoading();
                GameUI.Inst.SetHelpScreen(_helpPrefab);
                break;
            case State.Start:
                break;
            case State.Playing:     // Playing state, show only play elements (pause buttons, time, score, etc)
				GameUI.Inst.ShowOnlyOnPlayElements();
				break;
            case State.EndGame:
                SetScore(GetNormalizedScore());
                Debug.Log("Score: " + _score);
                GameUI.Inst.ShowEndGameMenu();
                break;
            case State.Pause:       // Pause state, stop time
                // timeScale is 0 only in Pause. Every other state restores it to 1 below.
                Time.timeScale = 0;
                GameUI.Inst.ShowHelpScreen();
                break;
        }
        if(_state != State.Pause)
            Time.timeScale = 1;
    }

	public struct UnlockablesData
	{
		public int unlockedIndex;
		public UnitUnlockables unitUnlockables;
	}

	public static UnitUnlockables UnlockablesForUnit(int unit, CardData cardsData, BossData bossData)
	{
		var cardsUnlockable = cardsData.Unlockables(bossData);
		int unlockablesPerUnit = 4;
		// Splits the unlockable cards into four slices of ceil(count/4). With 10 cards: [0,3),
		// [3,6), [6,9), [9,10).
		int perUnit = Mathf.CeilToInt((float)cardsUnlockable.Count / unlockablesPerUnit);
		int from = perUnit * unit;
		int to = Mathf.Clamp(from+perUnit, 0, cardsUnlockable.Count);		
		return new UnitUnlockables {
			startIndex = from,
			endIndex = to
		};
	}
	
	public static UnlockablesData GetUnlockableForScore(int unitScore, CardData CardsData, BossData bossData, int bookUnit)
    {
		int _gameCount = GlobalValues.UnitGameCount(bookUnit);
		UnitUnlockables unitUnlockables = UnlockablesForUnit(bookUnit, CardsData, bossData);
		var maxScore = _gameCount * 3f;
		// Maps a unit score of 3 to startIndex, and the maximum score toward the last card. For
		// example, 5 games (max 15) with UnlockCount 3: a score of 9 gives floor(6/12 × 2) = 1, so
		// startIndex + 1.
		int unlockedIndex = Mathf.FloorToInt((unitScore - 3f) / (maxScore-3f) * (unitUnlockables.UnlockCount-1)) + unitUnlockables.startIndex;
		// Below 3 points nothing is unlocked. With a single game, maxScore − 3 is 0, and these two
		// overrides decide the result.
		if (unitScore < 3)
			unlockedIndex = -1;
		if (unitScore == Mathf.FloorToInt(maxScore))
			unlockedIndex = unitUnlockables.endIndex-1;
		return new UnlockablesData
		{
			unlockedIndex = unlockedIndex,
			unitUnlockables = unitUnlockables
		};
    }

    protected void SetScore(float score)
    {
        // Score 0 a 1
        int stars = Mathf.FloorToInt(Mathf.Clamp01(score) * 3);         // De 1 a 3 explosiones de fuegos artificiales, de acuerdo a una decena
		stars = Mathf.Max(1, stars);

        // A card is offered only while this game's saved score is 0.
        if (CGameSave.Inst.GameScore(GlobalValues.currentUnit.id, _data.id) == 0)
        {
			//if the user can get a randomCard
			var anyAvailable = false;

			// Card ids are taken as 1 to pool.Length. First throws when no card has that id, and
			// UnlockedCardIndex must reach index pool.Length.
			for (int i = 1; i <= GlobalValues.Inst.GetCardData().pool.Length; i++) {
                if (!CGameSave.Inst.ttData.UnlockedCardIndex[i] && GlobalValues.Inst.GetCardData().pool.First(c => c.id == i).activityUnlockable) //look for a locked card
				{
					anyAvailable = true;
					break;
				}
            }
			// The scan above guarantees at least one locked unlockable card, so the random redraw
			// loop below can finish.
			if (anyAvailable)
			{
				//Grant a new Card
				int index = 0;
				bool found = false;

				bool available = false;
				bool notUnlocked = false;

				//take a random card from the list of unlockable cards
				//health cards, toy cards and other kind of cards are not unlockable (they are not included)
				while (!found) {
					// Redraws until it hits a card that is both unlockable and still locked.
					index = CMath.RandInt(1, GlobalValues.Inst.GetCardData().pool.Length);
					available = GlobalValues.Inst.GetCardData().pool.First(c => c.id == index).activityUnlockable;
					notUnlocked = !CGameSave.Inst.ttData.UnlockedCardIndex[index];
					if (available && notUnlocked)
						found = true;
				}


				CGameSave.Inst.ttData.UnlockedCardIndex[index] = true;
				SaveData.Inst.newCardNotificationSeen = false;

				GameUI.Inst.ShowCardUnlocked(index);			    

			}
			else
			{	
				GameUI.Inst.ShowCardCollectionFull();
			}
        }
        else
        {
            GameUI.Inst.ShowCardAlreadyUnlocked();            
        }
        // Stars and raw score are saved on every finish, whichever card branch ran.
        CGameSave.Inst.SetGameStars(GlobalValues.currentUnit.id, _data.id, stars, _score);
        CGameSave.UploadGameScore(GlobalValues.currentUnit.id, _data.id, stars, _score);
        SaveData.Save();
        CGameSave.Save();
        GameUI.Inst.SetScore1(stars);
        DataCollection.ActivityComplete(_data.id, stars, GlobalValues.currentUnit.id);
    }

    protected virtual void Update()
    {
        switch (_state)
        {
            // Loading case, do nothing
            case State.Loading:
                break;
            // HelpScreen case, looks for input to start the game
            case State.HelpScreen:
                if (CTouchInputControl.GetOneTouchDown())
                {
                    GameUI.Inst.HideHelpScreen();
					SetState(State.Start);
					return;
				}
				break;
            // Start case, do nothing
            case State.Start:
                break;
            // Playing case, counts game time
            case State.Playing:
                // Game time only advances while playing, so pauses are not counted.
                _gameTime += Time.deltaTime;
                break;
            // Pause case, looks for input to stop pause
            case State.Pause:
                if (CTouchInputControl.GetOneTouchDown())
                {
					GameUI.Inst.HideHelpScreen();
					SetState(State.Playing);
					return;
				}
				break;
            case State.EndGame:
                break;
        }
        // Frames that change state return early and skip this increment.
        _timeState += Time.deltaTime;
    }

    /// <summary>
    /// Ajusta la camarita a la pantalla del dispositivo
    /// </summary>	
    public void AdjustCamera()
    {
		if (_cameraBounds == null)
			return;
        // Screen aspect ratio
        float screenRatio = (float)Screen.width / (float)Screen.height;
        // the viewable area of your 2d game bounding box
        float targetRatio = _cameraBounds.bounds.extents.x / _cameraBounds.bounds.extents.y;
        // if the viewable area is wider than we need to size the camera scale 
        if (screenRatio < targetRatio)
        {
            // orthographicSize is half the view height. This size makes the full bounds width fit.
            // For example, extents 8 by 4 on a 0.5625 screen gives 8 / 0.5625 ≈ 14.2.
            _camera.orthographicSize = _cameraBounds.bounds.extents.x / screenRatio;
        }
        else
        {
            // make the camera's new size such that the whole bounding is in view.
            _camera.orthographicSize = _cameraBounds.bounds.extents.y;
        }
        // make sure we're centered on the bounding box position.
        _camera.transform.position = _cameraBounds.bounds.center - Vector3.forward * _cameraDistance;
    }

	public Collider2D GetBounds()
	{
		return _cameraBounds;
	}

    /// <summary>
    /// Carga los datos del minijuego seleccionado
    /// </summary>
    /// <param name="aData">Minijuego seleccionado</param>
    public void LoadData(CCourse.Game aData)
    {
        _data = aData;
        StartCoroutine(LoadDataCoroutine());
    }

    /// <summary>
    /// Corutina de carga de datos, por defecto no hace nada
    /// </summary>
    public virtual IEnumerator LoadDataCoroutine()
    {
		// Games with data override this. The default loads nothing and never leaves Loading.
		yield return null;
    }

    /// <summary>
    /// Muestra u oculta la ayuda (Pausa el juego)
    /// </summary>
    public virtual bool ShowPause()
    {
        // Returns true only when this call paused the game.
        if (_state == State.Playing)        // Show help screen, go to pause state
        {
            SetState(State.Pause);
            return true;
        }
        else if (_state == State.Pause)     // Hide help screen, go back to play state
        {
            GameUI.Inst.HideHelpScreen();
            SetState(State.Playing);
        }
        return false;
    }

	public virtual bool HidePause()
	{
        if (_state == State.Pause)     // Hide help screen, go back to play state            
        {
            GameUI.Inst.HideHelpScreen();
            SetState(State.Playing);
            return true;
        }
        return false;
	}

    public virtual void Restart()
    {
		// Leaves pause first so time runs again. Re-entering Loading resets _score and reloads the
		// data.
		HidePause();
        GameUI.Inst.HideEndGameMenu();
        SetState(State.Loading);
    }

    public bool IsPaused()
    {
        return _state == State.Pause;
    }

	public bool IsPlaying()
	{
		return _state == State.Playing;
	}

    protected void AddMaxScore(int aAnswers)
    {
        // Adds to the current max score, whereas SetMaxScore replaces it.
        _maxScore += GlobalValues.RightAnswerPoints * aAnswers;
    }

    protected void SetMaxScore(int aTotalAnswers)
    {
        _maxScore = GlobalValues.RightAnswerPoints * aTotalAnswers;
        print("Max score possible: " + _maxScore);
    }
    
    /// <summary>
    /// Añade score por respuesta correcta
    /// </summary>
    public void RegisterRightAnswer()
    {
        _score += GlobalValues.RightAnswerPoints;
    }

    /// <summary>
    /// Añade score por respuesta incorrecta
    /// </summary>
    public void RegisterWrongAnswer()
    {
        _score += GlobalValues.WrongAnswerPoints;
    }

    public virtual void RegisterRetryAnswer()
    {
        _score += GlobalValues.RetryAnswerPoints;
    }

    public int GetScore()
    {
        return _score;
    }

    public float GetNormalizedScore()
    {
        // _maxScore must be set by the game before EndGame. For example, 7 points of 10 gives 0.7,
        // which is 2 stars.
        return (float)_score / (float)_maxScore;
    }
}
