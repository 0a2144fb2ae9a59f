/*
 * Drives the tutorial scene's overlays and jump summary: it places the jumper on the bench at
 * start, forwards each landing to JumpSummaryTutorial, and shows or hides the in-run, in-air and
 * landing overlays by firing EnterAnimation and ExitAnimation animator triggers. The three overlay
 * RectTransforms are assigned in the Inspector, while the bench, jumper and summary are found in
 * Awake, so Start and every later call depend on those objects being in the scene.
 */
using UnityEngine;


public class TutorialController : MonoBehaviour
{
	private BenchController bench;
	private JumperController jumper;
	private ParticleSystem jumperParticleSystem;
	public RectTransform onRoadTutorial;
	public RectTransform onAirTutorial;
	public RectTransform onLandingTutorial;
	private AudioSource[] allAudioSources;
	private JumpSummaryTutorial summary;
	void Awake()
	{
		bench			= FindObjectOfType<BenchController>();
		jumper			= FindObjectOfType<JumperController>();
		summary = FindObjectOfType<JumpSummaryTutorial>();
	}

	void Start ()
	{
		ResetGamePlay();
		FindObjectOfType<SpineAttachmentController>().SetCurrentPlayerSkin();

		jumperParticleSystem = jumper.GetComponentInChildren<ParticleSystem>();

		jumper.OnPlayerLanded += OnPlayerLanded;
	}

	private void ResetGamePlay()
	{
		// The jumper is placed on the bench before its own state reset runs.
		SetJumperInitialState();
		jumper.ResetJumperState();
	}

	public void OnPlayerLanded()
	{
		summary.SummarizeJump(jumper.jumpStrength, jumper.jumpQuality, jumper.landType, 200, 200, jumper.jumpDistance);
	}
	
	private void SetJumperInitialState()
	{
		jumper.transform.position 		= bench.transform.position;
		// Rotation only around z, matching the bench's angle.
		jumper.transform.eulerAngles 	= new Vector3(0.0f, 0.0f, bench.getBenchAngle());
	}

		public void ShowOnRoadTutorialOverlay()
	{
		// Stops every AudioSource in the scene; only the in-run overlay does this before
		// appearing.
		allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
          foreach (AudioSource aSource in allAudioSources)
          {
                aSource.Stop();
          }
          onRoadTutorial.GetComponent<Animator>().SetTrigger("EnterAnimation");
	}

	public void HideOnRoadTutorialOverlay()
	{
		onRoadTutorial.GetComponent<Animator>().SetTrigger("ExitAnimation");
	}
	public void ShowOnAirTutorialOverlay()
	{
		onAirTutorial.GetComponent<Animator>().SetTrigger("EnterAnimation");
	}

	public void HideOnAirTutorialOverlay()
	{
		onAirTutorial.GetComponent<Animator>().SetTrigger("ExitAnimation");
	}

	public void ShowOnLandingTutorialOverlay()
	{
		onLandingTutorial.GetComponent<Animator>().SetTrigger("EnterAnimation");
	}

	public void HideOnLandingTutorialOverlay()
	{
		onLandingTutorial.GetComponent<Animator>().SetTrigger("ExitAnimation");
	}
	
	public void OnJumperJump()
	{
		if (jumperParticleSystem != null)
		{
			ParticleSystem.EmissionModule em = jumperParticleSystem.emission;
			if (jumperParticleSystem != null)
			{
				// Raises the emission rate to 200 and plays the effect; without a child
				// ParticleSystem on the jumper the call does nothing.
				em.rateOverTimeMultiplier = 200;
			jumperParticleSystem.Play ();
			}
		}
	}
}
