/*
 * Re-picks the CanvasScaler mode on enable and whenever the screen size changes, hiding the switch
 * behind a full-screen cover drawn in OnGUI. CheckScale fades a one-pixel texture in to the
 * background color for the current mode and switches to constant physical size. It then measures
 * the canvas in its own units, and if the canvas is below the configured minimum it scales with
 * screen size, using the minimum as reference resolution. Next it raises the screen size change
 * event through MobileEvents and fades the cover out. Adjusting stops Update from starting a
 * second pass while one is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// Stop preserver seems not to work on some iOSdevices, this script tries to work around that using the dpi
[RequireComponent(typeof(CanvasScaler), typeof(Canvas))]
public class CCanvasScalerCorrector : MonoBehaviour
{
    [SerializeField]
    private bool _debug;
    [SerializeField]
    private Color _debugColor;
    [SerializeField]
    private bool _useGlobalValues = false;

    private int _screenWidth = 0;
    private int _screenHeight = 0;

    [SerializeField]
    private int _minScreenWidth = 600;
    [SerializeField]
    private int _minScreenHeight = 1200;
    private CanvasScaler _scaler;
    private Canvas _canvas;

    [SerializeField]
    private float _fadeTime = 0.3f;
    private bool _fade;
    private Texture2D _fgColor = null;

    public bool Adjusting
    {
        get;
        private set;
    }
    
    private Color GetFadeColor
    {
        get
        {
            // Chooses the night or day book background according to the saved setting, so the
            // cover matches the current background.
            return SaveData.Inst.nightMode ? GlobalValues.BookData.nightBGColor : GlobalValues.BookData.dayBGColor;
        }
    }

    private Color FadeColor
    {
        get
        {
            return Foreground.GetPixel(0, 0);
        }
        set
        {
            Foreground.SetPixel(0, 0, value);
            // Apply uploads the changed pixel so the next OnGUI draw shows the new color.
            Foreground.Apply();
        }
    }

    private Texture2D Foreground
    {
        get
        {
            if(_fgColor == null)
            {
                _fgColor = new Texture2D(1, 1);
            }
            return _fgColor;
        }
    }

    private void Awake()
    {
        _scaler = GetComponent<CanvasScaler>();
        _canvas = GetComponent<Canvas>();
    }
       
    private void Start()
    {
        if( _useGlobalValues)
        {
            // The CheckScale begun in OnEnable reads the minimums only after its fade-in, so these
            // shared values are in place by then.
            _minScreenHeight = GlobalValues.Inst.minScreenHeight;
            _minScreenWidth = GlobalValues.Inst.minScreenWidth;
        }
    }

    private void Update()
    {
        if(!Adjusting)
        {
            if(Screen.height != _screenHeight || Screen.width != _screenWidth)
            {
                // StartCoroutine runs CheckScale at once up to its first yield, so Adjusting is
                // already true by the next Update and only one pass starts.
                StartCoroutine(CheckScale());
            }
        }
    }

    private void OnEnable()
    {
        StartCoroutine(CheckScale());
    }

    private void OnDestroy()
    {
        // The fade texture is made at run time, so it goes with this component.
        if(_fgColor != null)
        {
            Destroy(_fgColor);
        }
    }

    private IEnumerator CheckScale()
    {
        Adjusting = true;
        float tTime = 0;
        Color tColorStart = GetFadeColor;
        tColorStart.a = 0;
        _fade = true;
        // Fades in over unscaled time, so a paused time scale does not stall it; e.g. with
        // _fadeTime 0.3, at 0.15 seconds the cover is half opaque.
        while(tTime < _fadeTime)
        {
            FadeColor = Color.Lerp(tColorStart, GetFadeColor, tTime/_fadeTime);
            tTime += Time.unscaledDeltaTime;
            yield return null;
        }
        FadeColor = GetFadeColor;
        yield return null;
        // Switching to physical size first makes the canvas scale factor follow the device dpi for
        // the measurement below; each yield gives the canvas a frame to apply the change.
        _scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPhysicalSize;
        yield return null;

        // Changing scale will change screen size, prevent infinite loop 
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        // Unity reports a dpi of 0 when it cannot read it, so a physical size cannot be used.
        if(Screen.dpi == 0)
        {
            _scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        }
        else
        {            
            // Screen size in canvas units: e.g. a 1080 pixel wide screen with scale factor 2 gives
            // 540, below the default minimum of 600, so the canvas expands around the minimum
            // resolution.
            int tRealWidth = Mathf.FloorToInt(Screen.width/_canvas.scaleFactor);
            int tRealHeight = Mathf.FloorToInt(Screen.height/_canvas.scaleFactor);
            if(tRealWidth < _minScreenWidth || tRealHeight < _minScreenHeight)
            {
                _scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                _scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                _scaler.referenceResolution = new Vector2(_minScreenWidth, _minScreenHeight);
            }
        }
        yield return null;
        // Listeners such as SpriteToCamera.UpdateSize re-fit while the cover is still opaque, so
        // their relayout stays hidden.
        MobileEvents.InvokeScreenSizeChange();
        yield return null;
        tTime = 0;
        Color tColorEnd = GetFadeColor;
        tColorEnd.a = 0;
        _fade = true;
        while(tTime < _fadeTime)
        {
            FadeColor = Color.Lerp(GetFadeColor, tColorEnd, tTime/_fadeTime);
            tTime += Time.unscaledDeltaTime;
            yield return null;
        }
        FadeColor = GetFadeColor;
        _fade = false;
        Adjusting = false;
    }
    
    private void OnGUI()
    {
        if(_debug)
        {
            GUI.color = _debugColor;
            Rect tRect = new Rect(20, 20, Screen.width, 20);
            GUI.Label(tRect, "Resolution: " + Screen.width +"x"+ Screen.height);
            tRect.y += tRect.height;
            GUI.Label(tRect, "Scaled: " + Screen.width/_canvas.scaleFactor + "x" + Screen.height/_canvas.scaleFactor);
            tRect.y += tRect.height;
            GUI.Label(tRect, "DPI: " + Screen.dpi);
            tRect.y += tRect.height;
            GUI.Label(tRect, "Scale mode: " + _scaler.uiScaleMode);
        }
        if(_fade)
        {
            // Drawn after the debug labels, so the cover hides the whole screen, labels included.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Foreground);
        }
    }
}
