/*
 * Lets another component trigger the shared GameManager's GUI panel switch.
 */
using UnityEngine;

public class FadeMessenger : MonoBehaviour 
{
    public void SendGUIUpdate()
    {
        GameManager.instance.SwitchGUI();
    }
}
