/*
 * Forwards each frame's Update to NutUGUIDebug.Keydown, passing this component.
 */
using UnityEngine;

public class gm_keydown_Action : MonoBehaviour
{
    private void Update()
    {
        NutUGUIDebug.Keydown(this);
    }
}
