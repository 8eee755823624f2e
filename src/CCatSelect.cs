using UnityEngine;

/// <summary>
/// Picks a random segment, spins the wheel to it and loads the matching category's question.
/// </summary>
public class CCatSelect : MonoBehaviour
{
    [SerializeField] private CCategoryWheel _wheel;

    [SerializeField] private int[] _category0Gajos;
    [SerializeField] private int[] _category1Gajos;
    [SerializeField] private int[] _category2Gajos;
    private bool _spinning = false;

    public void SelectCategory()
    {
        // Blocks a new spin while one runs, or when the manager refuses.
        if (_spinning || !CTriviaManager.Inst.GetCanSpin())
            return;

        //Seleccionar el gajo, enviar la categoría hacia el panel de juego para los cargue,
        //Girar la ruleta y mostrar los datos de la pregunta en el panel de juego

        int gajo = UnityEngine.Random.Range(0, _wheel.GetNumeroDeGajos());
        int aCat= GetCategoryFromGajo(gajo);

        _spinning = true;
        _wheel.SetCategory(gajo, () => 
            {
                CTriviaManager.Inst.ShowQuestionPanel();
                _spinning = false;
            }
        );
        // The question is set at once; the panel is only shown after the wheel stops.
        CTriviaManager.Inst.SetQuestion(aCat);
    }

    int GetCategoryFromGajo(int gajo)
    {
        for (int i = 0; i < _category0Gajos.Length; i++)
        {
            if (_category0Gajos[i] == gajo)
                return 0;
        }

        for (int i = 0; i < _category1Gajos.Length; i++)
        {
            if (_category1Gajos[i] == gajo)
                return 1;
        }

        for (int i = 0; i < _category2Gajos.Length; i++)
        {
            if (_category2Gajos[i] == gajo)
                return 2;
        }

        // A segment missing from all three lists falls back to category 0.
        Debug.Log("ERROR wheel defaultea a 0");
        return 0;
    }
}
