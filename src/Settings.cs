/*
 * Plain data holder for display, quality and volume options.
 */
using UnityEngine;

public class Settings
{
    public bool fullscreen;
    public int textureQuality;
    public int antialiasing;
    public int vSync;
    public int resolutionIndex;
    public float volume;
}
