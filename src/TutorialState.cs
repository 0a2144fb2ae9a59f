/// <summary>
/// None is first, so a state never set matches no tutorial step.
/// </summary>
public enum TutorialState {
	None,
	OnInroadTutorial,
	OnAirTutorial,
	OnLandingTutorial,
	TutorialPassed
}
