// Shared UI components that no scene of the player holds (margins, in-line layout, tiled and camera-fitted sprites,
// the canvas scaler corrector, the popup message), run in-process.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection run one after another instead of in parallel, and each test
/// here starts by calling InProcess.Up().
/// </summary>
[Collection("in-process")]
public class SharedUITests
{
    /// <summary>
    /// The cast throws InvalidCastException if the node's transform is not a RectTransform.
    /// </summary>
    static RectTransform Rect(string aName, Transform aParent, float aWidth, float aHeight) => (RectTransform)B.Node(aName, aParent).Size(aWidth, aHeight).transform;

    [Fact]
    public void MarginsAndInLineLayoutInsetAndSizeByWhatIsShown()
    {
        InProcess.Up();
        // A 300 x 50 bottom bar insets the panel's bottom edge 50 up.
        RectTransform tBar = Rect("Bar", null, 300, 50);
        GameObject tPanel = B.Node("Panel").Hide();
        tPanel.AddComponent<ConditionalMargins>().Set("_bottomMargin", tBar);
        tPanel.SetActive(true);
        Engine.RunFrame();
        // The panel's bottom offset equals the bar's 50 height.
        Assert.Equal(50f, ((RectTransform)tPanel.transform).offsetMin.y);

        // Three 100-wide children, the middle one hidden, left padding 20, right 5, spacing 10.
        GameObject tRow = B.Node("Row").Hide();
        Rect("A", tRow.transform, 100, 40);
        Rect("B", tRow.transform, 100, 40).gameObject.SetActive(false);
        Rect("C", tRow.transform, 100, 40);
        CInLineLayout tLayout = tRow.AddComponent<CInLineLayout>().Set("_padding", new RectOffset(20, 5, 0, 0))
            .Set("_alignment", TextAnchor.UpperLeft).Set("_horizontal", true).Set("_spacing", 10f);
        tRow.SetActive(true);
        // The first visible child starts at the left padding, 20.
        Assert.Equal(20f, ((RectTransform)tRow.transform.GetChild(0)).anchoredPosition.x);
        Assert.Equal(210f, ((RectTransform)tRow.transform).sizeDelta.x);
        // Only the vertical part of the alignment changes, so the horizontal start stays at the
        // left padding.
        tLayout.Set("_alignment", TextAnchor.LowerLeft).Fix();
        Assert.Equal(20f, ((RectTransform)tRow.transform.GetChild(0)).anchoredPosition.x);
        // These objects are destroyed so that later tests in the same in-process run do not meet
        // them.
        Object.Destroy(tBar.gameObject);
        Object.Destroy(tPanel);
        Object.Destroy(tRow);
    }

    [Fact]
    public void SpritesKeepTheirMeshRunWithoutACameraAndTheFadeTextureGoesWithItsCanvas()
    {
        InProcess.Up();
        GameObject tTiles = B.Node("Tiles").Hide();
        tTiles.AddComponent<MeshFilter>();
        tTiles.AddComponent<MeshRenderer>();
        tTiles.AddComponent<TiledSprite>().Set("_sprite", B.Art("tile"));
        tTiles.SetActive(true);
        Mesh tMesh = tTiles.GetComponent<MeshFilter>().mesh;
        Engine.RunFrames(2);
        // Assert.Same compares references, so after two frames the filter must still hold the same
        // Mesh instance, not a replacement.
        Assert.Same(tMesh, tTiles.GetComponent<MeshFilter>().mesh);

        // The error count is taken before the scene has a camera-fitted sprite, so any error
        // logged during the next frame would raise it.
        int tErrors = Engine.Errors.Count;
        GameObject tBackdrop = new GameObject("Backdrop");
        tBackdrop.AddComponent<SpriteToCamera>();
        Engine.RunFrame();
        Assert.Equal(tErrors, Engine.Errors.Count);

        GlobalValues.Inst.Set("_bookData", Scenes.Assets.Book);
        GameObject tCanvas = B.Node("Canvas").Hide();
        tCanvas.AddComponent<Canvas>();
        tCanvas.AddComponent<CanvasScaler>();
        CCanvasScalerCorrector tCorrector = tCanvas.AddComponent<CCanvasScalerCorrector>();
        tCanvas.SetActive(true);
        // The private texture is read by reflection; if the field is renamed, GetField returns
        // null and this line throws.
        Texture2D tFade = (Texture2D)typeof(CCanvasScalerCorrector).GetField("_fgColor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tCorrector);
        Object.Destroy(tCanvas);
        // Unity destroys objects at the end of a frame, so frames run before the check.
        Engine.RunFrames(2);
        // Unity's overloaded == makes a destroyed object equal null, while Assert.Null would see
        // the live C# reference.
        Assert.True(tFade == null);
        Object.Destroy(tTiles);
        Object.Destroy(tBackdrop);
    }

    [Fact]
    public void APopupMessageHidesOnceAndOnlyByItsOwnAutoHide()
    {
        InProcess.Up();
        GameObject tHost = B.Node("Popup").Hide();
        PopupMessage tPopup = tHost.AddComponent<PopupMessage>().Set("_msgPrefab", B.Prefab(() => B.Node("Msg")));
        tHost.SetActive(true);
        Engine.RunFrame();
        Transform tMsg = tHost.transform.GetChild(0);
        // A second hide during the hide animation goes on shrinking from where the first got to.
        tPopup.ShowMessage();
        Engine.RunSeconds(0.5f);
        tPopup.HideMessage();
        Engine.RunFrames(3);
        tPopup.HideMessage();
        // The scale is still below 1 three frames after the first hide, so the second hide did not
        // restart at full size.
        Assert.True(tMsg.localScale.x < 1);
        Engine.RunSeconds(0.5f);
        // Shown twice while growing, tapped away and shown again: no earlier show's auto-hide hides it before its own 10 s.
        tPopup.ShowMessage();
        Engine.RunFrame();
        tPopup.ShowMessage();
        Engine.RunSeconds(0.5f);
        tPopup.HideMessage();
        Engine.RunSeconds(0.5f);
        tPopup.ShowMessage();
        // Both earlier shows were made about 1 s before the last show, so their 10 s auto-hides
        // fall inside this run, which ends at the last show's own 10 s mark.
        Engine.RunSeconds(10);
        Assert.Equal(Vector3.one, tMsg.localScale);
        Object.Destroy(tHost);
    }
}
