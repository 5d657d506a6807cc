/*
 * Counts frames in Update and clears the developer console once the count passes 2000, then starts
 * counting again.
 */
using UnityEngine;

[System.Serializable]
public class ConsoleTidy : MonoBehaviour
{
    private int framesSinceClear;
    
    public virtual void Start()
    {
    }
    
    public virtual void Update()
    {
        this.framesSinceClear++;
        if (this.framesSinceClear > 2000)
        {
            Debug.ClearDeveloperConsole();
            this.framesSinceClear = 0;
        }
    }
}
