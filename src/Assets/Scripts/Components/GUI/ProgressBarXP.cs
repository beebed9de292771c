/*
 * Adds a value range and an optional "current/max" text label to the progress bar, driving the
 * fill with currValue/maxValue either at once or a little each frame from a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ProgressBarXP : ProgressBar {
    public float maxValue, minValue, currValue;
    float relativeSpeed;
    [HideInInspector]
    public bool changing=false;
    public TextMesh barText;

    public float RelativeSpeed {
        get {
            return relativeSpeed;
        }
        set {
            relativeSpeed = value;
        }
    }

    public void SetBarToValueInstant(float value2Set){
        // The fill ratio divides by maxValue alone and ignores minValue: with min 100, max 200 and
        // value 150, the bar shows 0.75.
        value2Set = Mathf.Clamp(value2Set,minValue,maxValue);
        currValue = value2Set;
        if(barText){
            barText.SetText(Mathf.Round(currValue)+"/"+maxValue+" "+Language.Instance.GetText("XP"), true);
        }
        UpdateProgressBar(currValue/maxValue);
    }
    /// <summary>
    /// Steps relativeSpeed*deltaTime units per frame and then sets the exact target; if the target
    /// is below currValue, the loop does not run and the bar jumps straight to it.
    /// </summary>
    public IEnumerator SetBarToValueFade(float value2set){
        changing = true;
        float changespeed = relativeSpeed * 1f;
        value2set = Mathf.Clamp(value2set,minValue,maxValue);
        for(float i = currValue;i<=value2set;i+=changespeed*Time.deltaTime){
            SetBarToValueInstant(i);
            yield return null;
        }
        SetBarToValueInstant(value2set);
        changing = false;
    }
    public void SetValues(float start, float max, float current){
        minValue = start;
        maxValue = max;
        SetBarToValueInstant(current);
    }
}
