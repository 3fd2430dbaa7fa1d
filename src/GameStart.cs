using UnityEngine;
using UnityEngine.SceneManagement;

//Just an introminal screen bit. You could change "firstScene" to make NEST start differently.
public class GameStart : MonoBehaviour
{
    AsyncOperation async;
    [SerializeField] string firstScene;
    [SerializeField] Transform progress;
    float xScale;
	
	void Start()
    {
        async = SceneManager.LoadSceneAsync(firstScene);
        async.allowSceneActivation = true;
        xScale = progress.localScale.x;
    }
	
	void Update()
    {
        // Unity reports load progress up to 0.9 until activation, so dividing by 0.9 makes the bar
        // reach full width.
        progress.localScale = new Vector3(xScale * async.progress / 0.9f, progress.localScale.y, 1);
    }
}
