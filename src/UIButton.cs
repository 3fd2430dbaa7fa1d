/*
 * Drives the Animator's Selected bool from select and deselect callbacks, resets the text color on
 * each enable, and Show clears the Hidden bool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour
{
    UnityEngine.UI.Button button;
    Animator animator;
    [SerializeField]
    Color startColor;
    
    void OnEnable()
    {
        // Components are fetched on every enable, before any callback uses the animator.
        button = GetComponent<UnityEngine.UI.Button>();
        animator = GetComponent<Animator>();
        GetComponent<Text>().color = startColor;
    }

    public void OnSelect(BaseEventData eventData)
    {
        animator.SetBool("Selected", true);
        // Every selection and deselection is logged with the object's name.
        Debug.Log("Selected: " + gameObject);
    }
    public void OnDeselect(BaseEventData eventData)
    {
        animator.SetBool("Selected", false);
        Debug.Log("Deselected: " + gameObject);
    }

    void Show()
    {
        animator.SetBool("Hidden", false);
    }
}
