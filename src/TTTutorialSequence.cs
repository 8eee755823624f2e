/*
 * Shows or hides a tutorial object on Awake. The flag chooses between the deck tutorial and the
 * game tutorial, each tied to its own saved "seen" flag.
 */
using UnityEngine;

public class TTTutorialSequence : MonoBehaviour
{
    [SerializeField, Tooltip("Otherwise it's game sequence")] bool _deckSequence;
    [SerializeField] GameObject _tutorial;

    void Awake()
    {
        if (_deckSequence)
        {
            if (!SaveData.Inst.deckTutorialSeen)
            {
                _tutorial.SetActive(true);
                // The deck tutorial is marked seen and saved as soon as it is shown, so it appears
                // only once.
                SaveData.Inst.deckTutorialSeen = true;
                SaveData.Save();
            }
            else
            {
                _tutorial.SetActive(false);
            }
        }
        else
        {
            // The game tutorial is only read here, not marked seen; TTGame also pauses both hands
            // while this flag is unset.
            if (!SaveData.Inst.ttGameTutorialSeen)
            {
                _tutorial.SetActive(true);
            }
            else
            {
                _tutorial.SetActive(false);
            }
        }
    }
}
