/*
 * Collects the player's flag inputs into a list, plays a distinct sound for each flag and mirrors
 * it into the History strip. Run hands the collected list to Controller for playback, and Reset
 * clears both the list and the history, while SilentReset does the same without a sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommandReceiver : MonoBehaviour {

    public List<Flag> flagsReceived;

    Controller controller;

    private History history;

    // Start is called before the first frame update
    void Start() {
        controller = GetComponent<Controller>();
        // Takes the first History found in the scene, which the Receive methods and SilentReset
        // write to.
        history = FindObjectOfType<History>();
    }

    public void ReceiveRightUp() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Flag1); 
        flagsReceived.Add(Flag.RightUp);
        history.AddToHistory(Flag.RightUp);
    }

    public void ReceiveLeftUp() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Flag2); 
        flagsReceived.Add(Flag.LeftUp);
        history.AddToHistory(Flag.LeftUp);
    }

    public void ReceiveRight() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Flag3); 
        flagsReceived.Add(Flag.Right);
        history.AddToHistory(Flag.Right);
    }

    public void ReceiveLeft() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Flag4); 
        flagsReceived.Add(Flag.Left);
        history.AddToHistory(Flag.Left);
    }

    public void Run() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Start);
        // Passes this list itself, not a copy, so playback reads the same instance that later
        // inputs append to.
        controller.ApplyFlagSet(flagsReceived);
    }

    public void Reset() {
        AudioHandeler.PlaySFX(AudioHandeler.SFX.Cancel); 
        SilentReset();
    }

    public void SilentReset(){
        flagsReceived.Clear();
        history.Clear();
    }
}
