/*
 * Holds two inspector-assigned sprites, a normal and a selected look, for a menu button.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class BottomMenuButton : MonoBehaviour
{
    [SerializeField]
    private Sprite _normalSprite;
    [SerializeField]
    private Sprite _selectedSprite;

}
