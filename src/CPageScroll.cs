/*
 * Holds a serialized ScrollRect reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPageScroll : MonoBehaviour {


    [SerializeField]
    private ScrollRect _scroll;
    

}
