/*
 * Fills a UI Image repeatedly, adding speed per second to its fill amount and restarting from
 * empty once it is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingbar : MonoBehaviour {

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
            // fillAmount is clamped to 1, so the overshooting step lands on exactly 1. With speed
            // 0.5 a sweep takes about two seconds.
            imageComp.fillAmount = imageComp.fillAmount + Time.deltaTime * speed;
        }
        else {
            imageComp.fillAmount = 0;
        }
    }
}
