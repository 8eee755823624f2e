/*
 * Declares an empty component class with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Animations;
using RhoTools.Audio;
using DG.Tweening;
using static ApiManager;
using static SaveData;
using AudioManager = RhoTools.Audio.AudioManager;

public class GamesEndMenu : MonoBehaviour
{
}
