using UnityEngine;
using UnityEngine.UI;

public abstract class SliderController : MonoBehaviour {

    // Reference to animation component.
    protected Animator anim;

    // Set initial state for slider buttons.
    protected abstract void SetInitialState();

    // Define behaviour on slider button change.
    protected abstract void OnValueChange();

    // Get references to objects and set initial states.
    protected void Start() {
        // Looked up in parents because the Animator sits on the slider's parent object; the
        // subclasses' SetInitialState and OnValueChange use it, so it must be set before either
        // runs.
        anim = gameObject.GetComponentInParent<Animator>();
        SetInitialState();
    }

    // Change state of slider.
    public void Change() {
        // Entry point for the UI event; subclasses decide what a change means.
        OnValueChange();
    }
}
