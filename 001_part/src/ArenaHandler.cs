/*
 * Runs one match between the player's robot and the opponent held in GameState. Start resizes both
 * fighters, places them under the two spawn points, links their AIs and gives them the camera's
 * background audio. Update fades that audio each frame and watches both health values while time
 * is running. When one value drops below zero, FinishMatch freezes time and shows the summary
 * panel, and WinMatch or LoseMatch update rating, record, fame and cash. EndMatch restores the
 * player's robot, advances the day, adds fatigue and loads the Office scene.
 */
using UnityEngine;

[System.Serializable]
public class ArenaHandler : MonoBehaviour
{
    public GameObject spawnLeft;
    public GameObject spawnRight;
    public GameObject battleSummaryPanel;
    private object winLoseText;
    private object summaryText;
    private Fighter myFighter;
    private Fighter opponentFighter;
    /// <summary>
    /// Elo K-factor. It scales every rating change in eloChange and is also the divisor in
    /// getFameChange.
    /// </summary>
    private float K;
    private AudioSource backgroundSound;

    public ArenaHandler() => K = 128f;

    public virtual void Start()
    {
        myFighter = (Fighter)GameState.myRobot.GetComponent("Fighter");
        opponentFighter = (Fighter)GameState.opponentRobot.GetComponent("Fighter");
        // Sizing must come first, because the spawn offset below is read from the same scaling
        // factor.
        myFighter.AdjustMassSize();
        opponentFighter.AdjustMassSize();
        GameState.myRobot.transform.parent = spawnLeft.transform;
        var newPos1 = GameState.myRobot.transform.localPosition;
        // A larger robot is pushed further along x from its spawn point. A factor of 2.2 gives x =
        // 1.2, and a factor of 1 gives x = 0.
        newPos1.x = myFighter.getScalingFactor() - 1;
        GameState.myRobot.transform.localPosition = newPos1;
        GameState.opponentRobot.transform.parent = spawnRight.transform;
        var newPos2 = GameState.opponentRobot.transform.localPosition;
        newPos2.x = opponentFighter.getScalingFactor() - 1;
        GameState.opponentRobot.transform.localPosition = newPos2;
        GameState.myRobot.SetActive(true);
        GameState.opponentRobot.SetActive(true);
        ((SimpleFighterAI)GameState.myRobot.GetComponent(typeof(SimpleFighterAI))).SetOpponentParts();
        ((SimpleFighterAI)GameState.opponentRobot.GetComponent(typeof(SimpleFighterAI))).SetOpponentParts();
        GameObject main = GameObject.Find("Main Camera");
        backgroundSound = (AudioSource)main.GetComponent(typeof(AudioSource));
        myFighter.backgroundSound = backgroundSound;
        opponentFighter.backgroundSound = backgroundSound;
        // The panel's child order matters: child 0 holds the win/lose text and child 1 holds the
        // summary text.
        winLoseText = battleSummaryPanel.transform.GetChild(0).GetComponent("Text");
        summaryText = battleSummaryPanel.transform.GetChild(1).GetComponent("Text");
    }
    
    public virtual void Update()
    {
        // FinishMatch sets timeScale to 0, so this guard stops the match from finishing again on
        // later frames.
        if (Time.timeScale != 0)
        {
            // Fades the volume by 0.001 per frame down to 0.1. Fighter.TakeDamage pushes it back
            // up on hits.
            if (!(backgroundSound.volume <= 0.1f))
            {
                backgroundSound.volume -= 0.001f;
            }
            // The opponent is checked first, so the player wins if both fall below zero in the
            // same frame. A health of exactly 0 does not end the match.
            if (opponentFighter.health < 0)
            {
                FinishMatch(true);
            }
            else
            {
                if (myFighter.health < 0)
                {
                    FinishMatch(false);
                }
            }
        }
    }
    
    public virtual void FinishMatch(bool win)
    {
        Time.timeScale = 0f;
        backgroundSound.volume = 0f;
        battleSummaryPanel.SetActive(true);
        if (win)
        {
            WinMatch();
        }
        else
        {
            LoseMatch();
        }
    }
    
    public virtual void SetSummary(object fame, object cash)
    {
        Boo.Lang.Runtime.RuntimeServices.SetProperty(summaryText, "text", string.Format("Fame: {0:F2}\nCash: {1:F2}", fame, cash));
    }
    
    public virtual object getFameChange(object deltaELO, object opponentRating)
    {
        // fame = 20 * dE / K * (opponentRating / DEFAULTELO)^2. For example, dE = 64 against an
        // opponent at DEFAULTELO gives 20 * 64 / 128 * 1 = 10. A loss has a negative dE, so the
        // result is negative.
        return 20 * System.Convert.ToSingle(deltaELO) / K * (System.Convert.ToSingle(opponentRating) / GameState.DEFAULTELO) * (System.Convert.ToSingle(opponentRating) / GameState.DEFAULTELO);
    }
    
    public virtual void LoseMatch()
    {
        Boo.Lang.Runtime.RuntimeServices.SetProperty(winLoseText, "text", "You Lose!");
        float dE = eloChange(0, myFighter.rating, opponentFighter.rating);
        myFighter.rating += dE;
        myFighter.losses++;
        // A loss costs half the fame that the same rating change would earn.
        object dFame = (float)getFameChange(dE, opponentFighter.rating) / 2f;
        GameState.ChangeFame(dFame);
        SetSummary(dFame, 0);
    }
    
    public virtual void WinMatch()
    {
        Boo.Lang.Runtime.RuntimeServices.SetProperty(winLoseText, "text", "You Win!");
        // The cash prize is twice the opponent's match cost.
        float dC = System.Convert.ToSingle(OfficeMenu.getMatchCost(opponentFighter)) * 2;
        GameState.cash += dC;
        float dE = eloChange(1, myFighter.rating, opponentFighter.rating);
        myFighter.rating += dE;
        myFighter.wins++;
        object dFame = getFameChange(dE, opponentFighter.rating);
        GameState.ChangeFame(dFame);
        SetSummary(dFame, dC);
    }
    
    public virtual void EndMatch()
    {
        // Only the player's robot is restored here, with health set back to 100 and its parts
        // returned to their recorded poses.
        myFighter.health = 100;
        myFighter.ResetPositions();
        FighterBrain brain = (FighterBrain)GameState.myRobot.GetComponent(typeof(FighterBrain));
        brain.stageReset();
        GameState.myRobot.transform.parent = null;
        GameState.myRobot.SetActive(false);
        GameState.ChangeDay(1f);
        // Each match adds 0.2 fatigue, which divides the robot's effective stats.
        myFighter.fatigue += 0.2f;
        Application.LoadLevel("Office");
    }
    
    public virtual float eloExpected(float Ra, float Rb)
    {
        // Expected score for A against B. Equal ratings give 0.5. If B is 400 points higher, the
        // result is 1 / 11 ≈ 0.091.
        return 1 / (1 + Mathf.Pow(10, (Rb - Ra) / 400f));
    }
    
    public virtual float eloChange(float score, float Ra, float Rb)
    {
        // A win at equal ratings gives 128 * (1 - 0.5) = +64, and a loss gives -64.
        return K * (score - eloExpected(Ra, Rb));
    }
}
