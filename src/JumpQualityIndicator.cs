/*
 * Slides a UI element horizontally to an offset chosen from a list of value bands, using an iTween
 * value tween from 0 to 1 that eases out with overshoot. InitializeStates must supply the bands
 * before PlayAnimation is called. Each call to PlayAnimation snaps the element back to x = 0,
 * finds the end offset, and lets UpdateIndicatorPosition interpolate toward it.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpQualityIndicator : MonoBehaviour
{
    public class StateParams
    {
        private float max;
        private float min;
        private float minOffset;
        private float maxOffset;

        public StateParams(float min, float max, float minOffset, float maxOffset)
        {
            this.max = max;
            this.min = min;
            this.minOffset = minOffset;
            this.maxOffset = maxOffset;
        }

        public bool IsInState(float value)
        {
            // Both ends are inclusive, so a value on a shared boundary matches whichever band
            // comes first in the list.
            return (value >= min) && (value <= max);
        }

        public float GetProgressDistance(float value)
        {
            //progress from 0.0f to 1.0f
            float progress = (max - value) / (max - min);
            return minOffset + (maxOffset - minOffset) * progress;
        }

        public override string ToString()
        {
            return "Max:" + max + " Min: " + min + " MinOff: " + minOffset + " MaxOff: " + maxOffset;
        }
    }
    private float endPosition;

    private float perfect = 35;
    private List<StateParams> states = new List<StateParams>();
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void InitializeStates(List<StateParams> states)
    {
        this.states = states;
    }

    public void ResetPosition()
    {
        SetXPosition(0);
    }

    public void PlayAnimation(float strenght, int sign)
    {
        ResetPosition();

        foreach (var state in states)
        {
            if (state.IsInState(strenght))
            {
                endPosition = state.GetProgressDistance(strenght) * sign;
                break;
            }
        }
        // Stopping any running tween first keeps two tweens from writing the position at once.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0,
                                                    "to", 1,
                                                    "time", 0.7f,
                                                    "onupdate", "UpdateIndicatorPosition",
                                                    "easetype", iTween.EaseType.easeOutBack));
    }

    public void UpdateIndicatorPosition(float update)
    {
        SetXPosition(Mathf.Lerp(0, endPosition, update));
    }

    private void SetXPosition(float value)
    {
        var position = rectTransform.anchoredPosition;
        position.x = value;
        rectTransform.anchoredPosition = position;
    }
}
