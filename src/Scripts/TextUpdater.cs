/*
 * Saves a Text's starting content as a template, so GameManager can refill its placeholders each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextUpdater : MonoBehaviour 
{
    [HideInInspector]
    public Text text;
    [HideInInspector]
    public string originalText = "";

    // Use this for initialization
    void Start () 
    {
        text = GetComponent<Text>();
        originalText = text.text;
    }
}
