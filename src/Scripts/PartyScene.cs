/*
 * Holds one party's content: arrays indexed by SelectedSkin, the beat rate, the arrow fall speed
 * and the sort position.
 */
using UnityEngine;

public class PartyScene : MonoBehaviour 
{
    public string Name;
    public int sortID;
    public Sprite[] Arrow;
    public GameObject[] Backgrounds;
    public Sprite[] People;
    public AudioClip[] Music;
    public float bpm;
    public float arrowSpeed;
    public int SelectedSkin;
    [TextArea(3, 10)]
    public string LegalBullshit;
}
