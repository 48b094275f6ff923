using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each frame, enables Parallax only while this object is the first sibling.
/// </summary>
public class ActivateParallax : MonoBehaviour
{

   

    // Update is called once per frame
    void Update()
    {   
        //Parallax script bisa diaktifin
        if (gameObject.transform.GetSiblingIndex() == 0)
        {
            // GetComponentsInChildren includes this object itself but skips inactive children.
            foreach (Parallax p in gameObject.transform.GetComponentsInChildren<Parallax>())
            {
                p.isActive = true;
            }
        }
        //Parallax script nonaktif
        else
        {
            foreach (Parallax p in gameObject.transform.GetComponentsInChildren<Parallax>())
            {
                p.isActive = false;
            }
        }
    }
}
