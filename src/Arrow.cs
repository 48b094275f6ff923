using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = gameObject.GetComponent<Animator>();
    }

    /// <summary>
    /// Resets the "Click" parameter. It needs Start to have run first so the animator is set.
    /// </summary>
    public void animEnd()
    {
        anim.SetBool("Click", false);
    }
}
