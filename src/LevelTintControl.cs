using UnityEngine;

[ExecuteInEditMode]
public class LevelTintControl : MonoBehaviour
{
    public Color LevelTintColor = new Color(1, 1, 1, 1);

    // Use this for initialization
    void Start()
    {
        // Sets the shared shader global once at play start; changes at runtime are not pushed.
        Shader.SetGlobalColor("GlobalLevelTint", LevelTintColor);
    }

    // Update is called once per frame
    void Update()
    {
        // In the editor the tint is pushed every frame so inspector edits show live.
        if (!Application.isPlaying)
        {
            Shader.SetGlobalColor("GlobalLevelTint", LevelTintColor);
        }
    }
}
