/*
 * Shows a page cover once BasicContent has loaded its sprites: SetImage fills every Image,
 * switches off the loading object at the same index and tells the content through
 * DoneLoadingCover. _loading is read at the same indices as _image, so it needs at least as many
 * entries. FullScreen opens the first image in the content's viewer with no alt text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUnitCover : MonoBehaviour
{
    [SerializeField] private Image[] _image;
    [SerializeField] private GameObject[] _loading;

    public bool loaded;

    private BasicContent _content;

    public virtual void SetImage(Sprite aSprite, BasicContent tContent)
    {
        for(int i = 0; i < _image.Length; ++i)
        {
            _image[i].sprite = aSprite;
            _image[i].gameObject.SetActive(true);
            _loading[i].SetActive(false);
        }

        this._content = tContent;
        this._content.DoneLoadingCover();
    }

    /// <summary>
    /// The list must hold at least two sprites whenever _image has more than two entries.
    /// </summary>
    public void SetImage(List<Sprite> aSprites, BasicContent tContent)
    {
        for(int i = 0; i < _image.Length; ++i)
        {
            // The first two images show the first sprite, the rest the second; every placeholder is
            // cleared.
            if(i < 2)
            {
                _image[i].sprite = aSprites[0];
            } else
            {
                _image[i].sprite = aSprites[1];
            }
            
            _image[i].gameObject.SetActive(true);
            _loading[i].SetActive(false);
        }

        this._content = tContent;
        this._content.DoneLoadingCover();
    }

    /// <summary>
    /// Works only after a SetImage call has stored the content.
    /// </summary>
    public void FullScreen()
    {
        _content.FullscreenImage(_image[0].sprite, string.Empty);
    }
}
