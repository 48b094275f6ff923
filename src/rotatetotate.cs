/*
 * Spins a UI element continuously about its z axis at rotateSpeed degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class rotatetotate : MonoBehaviour
{

    private RectTransform rectComponent;
    private Image imageComp;

    public float rotateSpeed = 200f;

    // Use this for initialization
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by frame time keeps the speed steady, for example 200 × 0.02 s = 4 degrees this
        // frame.
        float rotationAmount = rotateSpeed * Time.deltaTime;

        rectComponent.Rotate(0f, 0f, rotationAmount);


    }
}
