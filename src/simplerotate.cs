/*
 * Turns a UI element in discrete 72-degree clockwise steps, advancing one step per whole unit of
 * accumulated time × speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class simplerotate : MonoBehaviour
{
    private RectTransform rectComponent;
    private Image imageComp;
    private float currentvalue;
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
        currentvalue = currentvalue + Time.deltaTime * rotateSpeed;
        // Truncating to int snaps the angle, for example 3.7 → 3 → −216 degrees. Five steps make a
        // full turn.
        rectComponent.transform.rotation = Quaternion.Euler(0f, 0f, -72f * (int)currentvalue);
    }
}
