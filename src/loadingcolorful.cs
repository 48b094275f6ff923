/*
 * Loops a radial or bar Image fill from empty to full at speed units per second, then snaps back
 * to empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingcolorful : MonoBehaviour
{

    private RectTransform rectComponent;
    private Image imageComp;

    public float speed;

    // Use this for initialization
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
        imageComp.fillAmount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (imageComp.fillAmount != 1)
        {
            // The clamp at 1 makes the equality test above succeed, so the next frame resets the
            // fill.
            imageComp.fillAmount = imageComp.fillAmount + Time.deltaTime * speed;
        }
        else
        {
            imageComp.fillAmount = 0;
        }
    }
}
