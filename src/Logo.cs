using UnityEngine;

public class Logo : MonoBehaviour
{
    public float duration = 3f;
    public string nextSceneName = "MainMenu";

    // Use this for initialization
    void Start()
    {
        Screen.showCursor = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Leaves after duration seconds, or earlier on Escape or a left click; the cursor hidden
        // in Start is shown again.
        if (Time.timeSinceLevelLoad > duration || Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(0))
        {
            Application.LoadLevel(nextSceneName);
            Screen.showCursor = true;
        }
    }
}
