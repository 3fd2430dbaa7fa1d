/*
 * Moves UI selection to the referenced Button whenever Select is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectButton : MonoBehaviour
{
    public UnityEngine.UI.Button button;
    
    void Select()
    {
        button.Select();
    }
}
