using UnityEngine;
using TMPro;
using RhoTools.Audio;

/// <summary>
/// Sistema de feedback general del juego. Se comunica con las pantallitas del juego que muestran
/// el tiempo, el feedback de las respuestas y algunos otros feedbacks.
/// </summary>
public class FeedbackSystem : MonoBehaviour
{
    [SerializeField]
    private GameObject _timeObject;                                                     // Objeto de tiempo de juego
    [SerializeField]
    private TextMeshProUGUI _timeText;                                                  // Texto de tiempo (minutos y segundos)
    [SerializeField]
    private Animator _feedbackAnimator;                                                 // Animador de feedbacks
    [SerializeField]
    private Color _lowTimeColor = Color.red;                                            // Color del tiempo al llegar al final
    [SerializeField, Tooltip("Change time color when time mark is under this time in seconds")]
    private float _changeTimeColorAfter = 5;                                            // Límite para la advertencia de que el tiempo se acaba
    [SerializeField]
    private ParticleSystem _positiveParticles;                                          // Partículas para feedback positivo
    [SerializeField]
    private ParticleSystem _negativeParticles;                                          // Partículas para feedback negativo
    [SerializeField, Space]
    private AudioEvent _audioPositive;                                                  // Sonido de respuesta correcta
    [SerializeField]
    private AudioEvent _audioNegative;                                                  // Sonido de respuesta incorrecta
    [SerializeField, Space]
    private UnityEngine.UI.Image _progress;                                             // Imagen de progreso de cada minijuego. Puede ser de relleno
    [SerializeField]
    private string _correctAnimName = "Correct";                                        // Nombre de animación de respuesta correcta
    [SerializeField]
    private string _incorrectAnimName = "Incorrect";                                    // Nombre de animación de respuesta incorrecta
    [SerializeField]
    private string _scoreVarName = "Score";                                             // Nombre de variable para el score final (1 a 3 explosiones)
    [SerializeField]
    private string _randomVarName = "Random";                                           // Nombre de variable para las explosiones de score
    [SerializeField]
    private string _scoreTriggerName = "ShowScore";                                     // Nombre de animación que muestra el feedback
    [SerializeField]
    private int _randomLength = 2;                                                      // Número máximo de versiones de explosiones que tenemos, por blendtrees
    private Color _normalTimeColor;                                                     // Color normal del tiempo

    private int _correctAnim, _incorrectAnim, _scoreVar, _randomVar, _scoreTrigger;     // Hashes de cada nombre para optimización de las animaciones

    private void Awake()
    {
        // Captures the inspector-set text color before any SetTime call, so the clock can switch
        // back to it after turning to the low-time color.
        _normalTimeColor = _timeText.faceColor;
        // Names are hashed once here. Changing the name fields after Awake has no effect on which
        // parameters or triggers get set.
        _correctAnim = Animator.StringToHash(_correctAnimName);
        _incorrectAnim = Animator.StringToHash(_incorrectAnimName);
        _scoreVar = Animator.StringToHash(_scoreVarName);
        _randomVar = Animator.StringToHash(_randomVarName);
        _scoreTrigger = Animator.StringToHash(_scoreTriggerName);
    }

    /// <summary>
    /// Muestra u oculta el reloj de juego
    /// </summary>
    /// <param name="aValue">True para mostrarlo, false para ocultarlo</param>
    public void ShowTime(bool aValue)
    {
        _timeObject.SetActive(aValue);
    }

    /// <summary>
    /// Establece el tiempo actual
    /// </summary>
    /// <param name="aTime">Tiempo</param>
    public void SetTime(float aTime)
    {
        // Rounds up, so 4.2 seconds shows as 5. The color check uses this rounded value: with
        // _changeTimeColorAfter at 5, 5.3 shows 6 in the normal color, while 4.9 shows 5 in the
        // low-time color.
        int _time = Mathf.CeilToInt(aTime);
		_timeText.text = CMath.ZeroFill(_time, 2);
        if (_time > _changeTimeColorAfter)
            _timeText.faceColor = _normalTimeColor;
        else
            _timeText.faceColor = _lowTimeColor;
    }

    /// <summary>
    /// Muestra el feedback correcto o incorrecto
    /// </summary>
    /// <param name="aCorrect">True para correcto, false para incorrecto</param>
    public void ShowCorrectFeedback(bool aCorrect)
    {
        // The integer Random.Range excludes its maximum, so with _randomLength 2 the blend value
        // is 0 or 1. It is set before the trigger so the variant is already chosen when the
        // transition fires.
        _feedbackAnimator.SetFloat(_randomVar, Random.Range(0, _randomLength));
        _feedbackAnimator.SetTrigger(aCorrect ? _correctAnim : _incorrectAnim);

        if(aCorrect)
        {
            _positiveParticles.Play();
            AudioManager.PlayFX(_audioPositive);
        }
        else
        {
            _negativeParticles.Play();
            AudioManager.PlayFX(_audioNegative);
        }
    }

    /// <summary>
    /// Muestra el score final, las explosiones
    /// </summary>
    /// <param name="aScore">1, 2 o 3 explosiones</param>
    public void ShowScoreFeedback(int aScore)
    {
        // The star count is set before the trigger so the score animation reads the new value,
        // which is expected to be 1 to 3.
        _feedbackAnimator.SetFloat(_scoreVar, aScore);
        _feedbackAnimator.SetTrigger(_scoreTrigger);
    }

    /// <summary>
    /// Establece el progreso actual, relación entre los minijuegos
    /// </summary>
    public void SetProgress(float aProgress)
    {
        // fillAmount works in the 0 to 1 range and only shows when the Image is of the Filled
        // type.
        _progress.fillAmount = aProgress;
    }
}
