using UnityEngine;

/// <summary>
/// While active, moves opposite to the mouse's offset from the screen centre.
/// </summary>
public class Parallax : MonoBehaviour
{
    public bool isActive;
    [Tooltip("Distance moved per pixel of mouse offset")]
    public float parallaxFactor = 0.02f;

    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.localPosition;
    }

    void Update()
    {
        if (!isActive) return;
        Vector3 offset = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        transform.localPosition = startPosition - offset * parallaxFactor;
    }
}
