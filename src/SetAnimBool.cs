/*
 * On every enable, sets one named Animator bool to the configured value and logs the value read
 * back.
 */
using UnityEngine;

public class SetAnimBool : MonoBehaviour
{
    [SerializeField]
    string whichBool;
    [SerializeField]
    bool trueOrFalse;
    void OnEnable()
    {
        GetComponent<Animator>().SetBool(whichBool, trueOrFalse);
        Debug.Log(GetComponent<Animator>().GetBool(whichBool));
    }
}
