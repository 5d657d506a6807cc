/*
 * Mirrors both fighters' health onto two UI sliders. Start looks up the Slider components and the
 * Fighter components of GameState's robots, and Update copies each health value into its slider
 * every frame. Properties are read and set by name through late binding.
 */
using UnityEngine;

[System.Serializable]
public class ArenaUI : MonoBehaviour
{
    public GameObject myStats;
    public GameObject opponentStats;
    public GameObject myHealth;
    public GameObject opponentHealth;
    private object myStatsText;
    private object opponentStatsText;
    private object myHealthSlider;
    private object opponentHealthSlider;
    private object myFighter;
    private object opponentFighter;

    public virtual void Start()
    {
        myStatsText = myStats.GetComponent("Text");
        opponentStatsText = opponentStats.GetComponent("Text");
        myHealthSlider = myHealth.GetComponent("Slider");
        opponentHealthSlider = opponentHealth.GetComponent("Slider");
        myFighter = GameState.myRobot.GetComponent("Fighter");
        opponentFighter = GameState.opponentRobot.GetComponent("Fighter");
    }
    
    public virtual void Update()
    {
        // Health is passed through as it is, so the slider's own min and max decide what is shown.
        Boo.Lang.Runtime.RuntimeServices.SetProperty(myHealthSlider, "value", UnityScript.Lang.UnityRuntimeServices.GetProperty(myFighter, "health"));
        Boo.Lang.Runtime.RuntimeServices.SetProperty(opponentHealthSlider, "value", UnityScript.Lang.UnityRuntimeServices.GetProperty(opponentFighter, "health"));
    }
}
