/*
 * Picks a random sprite when it starts and mirrors the object horizontally with even odds. Fail
 * triggers the "out" animation, Kill destroys the object and PlaySound plays its audio source.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CTriviaBook : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private Animator anim;
    [SerializeField] private AudioSource fx;

    // Use this for initialization
    void Start()
    {
        _image.sprite = _sprites[Random.Range(0, _sprites.Length)];

        float side = Random.value;

        if (side < 0.5f)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public void Fail()
    {
        anim.SetTrigger("out");

    }

    public void Kill()
    {
        Destroy(gameObject);
    }

    public void PlaySound()
    {
        fx.Play();
    }
}
