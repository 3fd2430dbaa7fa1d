using System.Collections.Generic;
using UnityEngine;

//Handles some game initalization.
public class GameMaster : MonoBehaviour
{
    public static GameMaster gm;
    public GameObject playerPrefab;
    public GameObject cameraPrefab;
    public static List<Transform> frameActivators = new List<Transform>(); //List of objects that need to be deactivated once the player exits their intended reach.

    //Used for making the main menu work.
    [HideInInspector] public bool startFrom;
    [HideInInspector] public string startingFrame;

    public void Start() //Spawning in the player.
    {
        // Only the first instance is kept as gm; later ones still run the spawn below.
        if (gm == null) { gm = this; }
        // Does nothing unless startingFrame names an existing GameObject.
        GameObject frame = GameObject.Find(startingFrame);
        if (frame)
        {
            if (!GameObject.Find("Player")) //Make sure we have a player to work with.
            {
                GameObject p = Instantiate(playerPrefab);
                p.name = "Player";
            }
            // Clears any black fade immediately, skipping the normal fade-in.
            FadeLoader.fl.fader.color = new Color(0, 0, 0, 0); //Make sure screens aren't black.
            GameObject.Find("Player").GetComponent<NewPlayer>().Teleport(new Vector3(frame.transform.position.x, frame.transform.position.y, GameObject.Find("Player").transform.position.z));
        }
    }
}
