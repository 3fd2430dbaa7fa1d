using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the lines of its dialogue (one line of the TextAsset per box) in the canvas's Dialogue
/// text, one at a time, each Action press showing the next.
/// </summary>
public class DialogueParser : MonoBehaviour
{
    public TextAsset dialogue;
    public bool finished, justExited;
    string[] lines;
    int line = -1; //-1 while no dialogue is shown
    float startTime;
    Text text;

    public void EnterDialogue(AudioClip startSound)
    {
        if (startSound) { AudioPool.PlayOneShot(startSound); }
        PlayerStats.inDialogue = true;
        lines = dialogue.text.Split('\n');
        text = FadeLoader.fl.canvas.Find("Dialogue").GetComponent<Text>();
        text.gameObject.SetActive(true);
        line = 0;
        text.text = lines[0];
        // The press that started the dialogue may still read as down this frame.
        startTime = Time.time;
    }

    void Update()
    {
        if (line < 0 || Time.time == startTime || !InputHandler.GetButton(Button.Action, ButtonState.Down)) return;
        line++;
        if (line < lines.Length)
        {
            text.text = lines[line];
            return;
        }
        text.gameObject.SetActive(false);
        line = -1;
        PlayerStats.inDialogue = false;
        finished = true;
        justExited = true;
    }
}
