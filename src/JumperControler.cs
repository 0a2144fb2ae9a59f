/*
 * Runs one ski jumper through its run as a state machine kept in jumperState: start beam, inroad,
 * air, landing, then either landed or control lost. Other components drive it through public calls
 * in a fixed order. OnStartSkiController starts the descent, OnSkiController takes off,
 * OnControllCharacterInAir tilts the body, and OnControllLanding picks a landing type. Update then
 * handles per-frame checks for each state, and FixedUpdate adds the air forces only during flight.
 * Ground contacts come in through OnGroundColliderEnter and can end the run early.
 * ResetJumperState returns everything to the beam. Static Android helpers save a texture to the
 * device gallery.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using Spine.Unity.Modules;

/// <summary>
/// Holds the run state, the skill-derived tuning values that SetJumperStatisticsFromJumperData
/// overwrites, and references to sibling components found in Awake and Start.
/// </summary>
public class JumperController : MonoBehaviour
{
    /// <summary>
    /// Java binary name of the nested MediaStore.Images.Media class; the '$' separators are how JNI
    /// names nested classes.
    /// </summary>
    private const string MediaStoreImagesMediaClass = "android.provider.MediaStore$Images$Media";
    /// <summary>
    /// Static cache filled on first read of Activity and shared by every instance.
    /// </summary>
    private static AndroidJavaObject _activity;

    /// <summary>
    /// Chosen by CalculateLandingType and forced to FallDown by OnControllLost;
    /// PlayLandingAnimation and PlayLandingSound switch on it.
    /// </summary>
    public LandType landType;
    /// <summary>
    /// Set by CalculateLandingDistance in steps of 0.5, and zeroed by ResetJumperState.
    /// </summary>
    public float jumpDistance { get; protected set; }
    public float jumpQuality { get; protected set; }
    /// <summary>
    /// Clamped to 0..1 by AddOnJumpForce; it scales lift through JumpForceModifier and is what
    /// getJumpQuality returns.
    /// </summary>
    public float jumpStrength { get; set; }
    /// <summary>
    /// +1 when the jumper is to the right of the hill's perfect point, otherwise -1, including when
    /// exactly on it; it queries slopController on every read, so it needs Start to have run.
    /// </summary>
    public int jumpQualitySign { get { return (transform.position.x > slopController.getSlopPerfectPoint().x) ? 1 : -1; } }
    /// <summary>
    /// Normally within -1..1, where positive values mean landing closer to the ground and negative
    /// values mean farther; OnGroundColliderEnter forces it to 1 on a slope crash.
    /// </summary>
    public float onLandingQualityPercent { get; protected set; }
    public float onInroadSpeed { get; protected set; }

    /// <summary>
    /// Per-landing-type value between 0 and 1, passed to the trail particles when the jumper lands.
    /// </summary>
    private float landQuality;

    public JumperState jumperState;
    /// <summary>
    /// Looping "taking_speed" source created in OnStartSkiController; it is stopped at takeoff,
    /// landing and every crash path.
    /// </summary>
    private GameObject SoundObject1;
    /// <summary>
    /// Looping "wind" source; SetStartPose stops the old one before creating a new one.
    /// </summary>
    private GameObject SoundObject2;
    private AudioSource[] allAudioSources;

    private SkiHillController slopController;

    [SerializeField]
    private float onLeaveBenchInitialVelocity;

    /// <summary>
    /// Kinematic on the beam, on the inroad and after landing or a crash; dynamic only from
    /// OnSkiController until one of those endings.
    /// </summary>
    protected Rigidbody2D rgBody;
    /// <summary>
    /// False until setLandPermission fires timeToGetControll seconds after takeoff; it gates
    /// OnControllLanding and the crash on touching the "Najazd" layer.
    /// </summary>
    private bool canLand;
    private WindController windController;
    [SerializeField]
    private Vector2 FlyStartPosition;
    private Vector2 lastFrameMousePosition;
    private Vector2 currentCarryForce;

    /// <summary>
    /// Covers layers "Najazd" and "Stok" for both downward raycasts; skiLayer and slopeLayer keep
    /// the single indices so they can be compared with a collider's layer.
    /// </summary>
    protected LayerMask layerMask;
    private int skiLayer;
    private int slopeLayer;

    /// <summary>
    /// Name looked up with transform.Find when the ragdoll takes over, so the camera can follow
    /// that child.
    /// </summary>
    [SpineBone]
    public string boneToFollowOnRagdoll;

    private JumperSpineAnimationsController animationsController;
    private SkisRotationController skisRotationController;
    private JumperRotationController jumperRotationController;
    private JumperPhysicOverride jumperPhysicOverride;
    private CameraController cameraController;
    private SkiHillEnd skiHillEnd;
    private JumperInputController inputController;
    private JumperSkisController jumperSkisController;

    private GameController gameController;

    private ParticleSystem jumperParticleSystem;
    private ParticleSystem landingParticleSystem;
    private ParticleSystem landingContinuousEmissionParticleSystem;

    private AudioController audioController;

    private JumperTrail jumperTrail;

    /// <summary>
    /// Distance from the start position to skiHillEnd, captured when the descent begins; it is the
    /// denominator in SetSoundLowPassFilterValue.
    /// </summary>
    private float onBenchDistance;

    #region jump quality

    private const float maxTimeToShowSummary = 2.0f;
    /// <summary>
    /// Seconds between the tilt samples taken by CalculateFlyQuality.
    /// </summary>
    public float jumpQualityCheckRatio = 0.2f;
    /// <summary>
    /// Stops AddOnJumpForce from applying the takeoff force twice in one run; cleared only by
    /// ResetJumperState.
    /// </summary>
    private bool forceAdded;
    private Coroutine flyQualityCoroutine;

    #endregion

    #region controller

    protected float ratioAngleChange = -0.225f;

    protected float ratioCarryForce = 0.005f;
    protected float ratioOnJumpMaxForceScale = 0.005f;
    protected float ratioOnAirForceScale = 0.003f;
    protected float ratioOnAirSlowingForceScale = -0.005f;
    protected float ratioOnPhysicsScale = 0.01f;
    protected float ratioMaxSafeDistance = 0.05f;
    protected float ratioToMinTelemarkDistance = -0.05f;
    protected float ratioToDistanceForWeakTelemark = -0.05f;
    protected float ratioToDistanceForLandfall = -0.055f;
    protected float ratioToDistanceForWeakLandfall = -0.0325f;
    protected float ratioToDistanceForMinimalLanding = -0.01f;

    /// <summary>
    /// Result of CalculateLandingType; when false, OnLandingController ends the landing in
    /// OnControllLost.
    /// </summary>
    private bool canLandSafe = true;

    /// <summary>
    /// Downward raycast distance below which the Landing state counts as touchdown.
    /// </summary>
    protected float toLandDistance = 0.3f;

    /// <summary>
    /// Landing bands measured from the body to the ground when landing is triggered;
    /// CalculateLandingType assumes minimalLanding &lt; maxWeakLandfall &lt; maxLandfall &lt;
    /// maxWeakTelemar &lt; maxTelemark &lt; maxLand.
    /// </summary>
    [Header("Skills")]
    [SerializeField]
    protected float maxLandDistance = 10.0f;

    [SerializeField]
    protected float maxTelemarkDistance = 8.0f;

    [SerializeField]
    private float maxWeakTelemarDistance = 6.0f;

    [SerializeField]
    private float maxLandfallDistance = 4.0f;

    [SerializeField]
    private float maxWeakLandfallDistance = 2.0f;

    [SerializeField]
    private float minimalLandingDistance = 0.5f;

    /// <summary>
    /// The drag terms follow 0.5 × Cx × density × area × v², with speeds multiplied by 3.6 to turn
    /// m/s into km/h before squaring.
    /// </summary>
    [Header("Air Velocities")]

    [SerializeField, Range(0.1f, 2.0f)]
    private float CxValue = 0.2f;

    [SerializeField, Range(0.5f, 5.0f)]
    private float AirDensity = 1.226f;

    [SerializeField, Range(0.1f, 2.0f)]
    private float BodyArea = 0.72f;

    /// <summary>
    /// Delay after takeoff before a landing can be started.
    /// </summary>
    private float timeToGetControll = 0.3f;
    /// <summary>
    /// Cap on upward speed, applied one physics step after the takeoff force.
    /// </summary>
    private float maxYVelocityAfterJump = 2.6f;

    [SerializeField, Range(0.1f, 0.6f)]
    protected float pixelToAngle = 0.25f;
    [SerializeField]
    private float maxAngleToLostControll = 90.0f;
    [SerializeField, Range(0.0f, 45.0f)]
    protected float maxAngleChange = 0.25f;

    [SerializeField]
    protected float distanceToLand = 0.1f;
    /// <summary>
    /// Touchdown position written by CalculateLandingDistance and returned by getLandPosition.
    /// </summary>
    private Vector2 landPosition = Vector2.zero;
    [SerializeField, Range(0.0f, 5.0f)]
    private float carryForceScale = 1.75f;

    [SerializeField]
    private float onJumpMaxForceScale = 0.25f;
    [SerializeField, Range(0.0f, 0.1f)]
    private float jumpTime = 0.02f;

    [SerializeField, Range(0.0f, 5.0f)]
    private float airForceScale = 0.65f;

    [SerializeField, Range(0.0f, 5.0f)]
    private float airSlowingForceScale = 0.45f;

    #endregion

    #region jumper state machine

    /// <summary>
    /// Puts the body into a kinematic beam state and adds a shadow controller. If no
    /// AudioController exists in the scene, it adds one to this object so later sound calls have a
    /// target.
    /// </summary>
    void Awake()
    {
        layerMask = LayerMask.GetMask("Najazd", "Stok");

        skiLayer = LayerMask.NameToLayer("Najazd");
        slopeLayer = LayerMask.NameToLayer("Stok");

        rgBody = GetComponent<Rigidbody2D>();
        rgBody.isKinematic = true;

        jumperState = JumperState.OnStartBeam;
        gameObject.AddComponent<JumperShadowController>();

        audioController = FindObjectOfType<AudioController>();
        if (audioController == null)
        {
            audioController = gameObject.AddComponent<AudioController>();
        }

        cameraController = FindObjectOfType<CameraController>();
    }

    /// <summary>
    /// The particle lookups by name throw if those objects are missing; the continuous landing
    /// system is searched scene-wide, not among children.
    /// </summary>
    protected void Start()
    {
        slopController = FindObjectOfType<SkiHillController>();
        windController = FindObjectOfType<WindController>();

        animationsController = GetComponent<JumperSpineAnimationsController>();
        skisRotationController = GetComponent<SkisRotationController>();
        jumperRotationController = GetComponent<JumperRotationController>();
        jumperPhysicOverride = GetComponent<JumperPhysicOverride>();
        skiHillEnd = FindObjectOfType<SkiHillEnd>();
        inputController = GetComponent<JumperInputController>();
        gameController = FindObjectOfType<GameController>();
        jumperSkisController = GetComponent<JumperSkisController>();

        jumperTrail = GetComponentInChildren<JumperTrail>();

        jumperParticleSystem = transform.Find("SkiingParticleSystem_1").GetComponent<ParticleSystem>();
        landingParticleSystem = transform.Find("LandingParticleSystem").GetComponent<ParticleSystem>();
        landingContinuousEmissionParticleSystem = GameObject.Find("LandingParticleSystem_ContinuousEmission").GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Silences music and sounds and restarts the wind loop, then seats the jumper. When there is
    /// no animations controller it returns before the animation and before the
    /// "permission_to_start" sound.
    /// </summary>
    protected void SetStartPose()
    {
        audioController.MuteBackgroundMusic();
        audioController.StopAllSounds();

        if (SoundObject2 != null)
        {
            SoundObject2.GetComponent<AudioSource>().Stop();
        }

        SoundObject2 = audioController.Play("wind", null, false, true);

        // Animation control
        if (animationsController == null)
        {
            return;
        }

        animationsController.StopAllAnimations();
        animationsController.PlayAnimation(animationsController.sitIdle, true);

        if (SoundObject1 != null)
        {
            SoundObject1.GetComponent<AudioSource>().Stop();
        }

        audioController.Play("permission_to_start", null, false, false);
    }

    /// <summary>
    /// Per-frame work for each state. It returns immediately after a loss of control, although
    /// OnControllLost also disables the component.
    /// </summary>
    protected void Update()
    {
        if (jumperState == JumperState.OnControllLost)
        {
            return;
        }

        if (jumperState == JumperState.OnInroad)
        {
            onInroadSpeed = rgBody.velocity.magnitude;
            SetSoundLowPassFilterValue();
        }

        if (jumperState == JumperState.OnAir)
        {
            // Wind tilts the body every frame before the tilt limit is checked, so wind alone can
            // push the jumper past maxAngleToLostControll.
            changeAngleOnWindDirection();
            if (isControllLost())
            {
                if (SoundObject1 != null)
                {
                    SoundObject1.GetComponent<AudioSource>().Stop();
                }
                audioController.Play("only_scream", null, true);
                // The fail coroutine keeps running after OnControllLost disables this component,
                // because disabling a MonoBehaviour does not stop its coroutines.
                StartCoroutine(PlaySoundOnPlayerLandedFail());
                OnControllLost();
            }
        }

        if (jumperState == JumperState.Landing)
        {
            OnLandingController();
        }
    }

    /// <summary>
    /// progress is the remaining distance over the starting distance, so the cutoff starts at 144
    /// and opens toward 6740 near the hill end. Halfway gives Lerp(6740, 144, 0.5) = 3442. Lerp
    /// clamps progress to 0..1.
    /// </summary>
    private void SetSoundLowPassFilterValue()
    {
        float distanceToSkiHillEnd = Vector3.Distance(skiHillEnd.transform.position, transform.position);
        float progress = distanceToSkiHillEnd / onBenchDistance;
        Singleton<AudioController>.instance.SetClipLowPassFilter("taking_speed", Mathf.Lerp(6740.0f, 144.0f, progress));
    }

    IEnumerator setLandPermission()
    {
        yield return new WaitForSeconds(timeToGetControll);
        canLand = true;
    }

    /// <summary>
    /// Runs every frame in the Landing state. It casts one unit straight down in world space and
    /// does nothing until the ground is within toLandDistance. It then decides between a clean
    /// landing and a crash, using canLandSafe and the layer that was hit.
    /// </summary>
    private void OnLandingController()
    {
        RaycastHit2D hit2D = Physics2D.Raycast(transform.position, new Vector2(0.0f, -1.0f), 1.0f, layerMask);
        if (hit2D.collider == null)
        {
            return;
        }

        if (hit2D.distance < toLandDistance)
        {
            CalculateLandingDistance();
            PlayLandingSound();

            if (!canLandSafe || hit2D.collider.gameObject.layer == skiLayer)
            {
                OnControllLost();
            }
            else
            {
                OnPlayerLandedController();
            }
        }
    }

    /// <summary>
    /// Straight-line distance from skiHillEnd to the touchdown point, rounded to the nearest 0.5.
    /// For example, 97.3 gives 2 × 97.3 = 194.6, which rounds to 195, giving 97.5. decimal.Round
    /// rounds exact halves to even, so 97.25 gives 194.5, then 194, then 97.0. Landing at or before
    /// the end's x gives 0.
    /// </summary>
    protected void CalculateLandingDistance()
    {
        landPosition = transform.position;

        Vector3 skiEndPosition = skiHillEnd.transform.position;
        if (landPosition.x > skiEndPosition.x)
        {
            decimal dist = System.Convert.ToDecimal(Vector2.Distance(skiEndPosition, landPosition));
            decimal len = decimal.Round(2 * dist) * new decimal(0.5f);
            jumpDistance = (float)len;
        }
        else
        {
            jumpDistance = 0.0f;
        }
    }

    /// <summary>
    /// Ends a clean landing and hands the body back to the physics override as kinematic.
    /// </summary>
    protected void OnPlayerLandedController()
    {
        skisRotationController.stopSkisRotation();

        jumperState = JumperState.Landed;
        rgBody.isKinematic = true;
        jumperPhysicOverride.enabled = true;

        // The full speed is turned into horizontal speed, so (3, -4) becomes (5, 0).
        float velocityX = rgBody.velocity.magnitude;
        rgBody.velocity = new Vector2(velocityX, 0.0f);

        StartCoroutine(PlaySoundOnPlayerLanded());

        landingParticleSystem.Play();
        StartCoroutine(slowingDownLandingParticlesEmission());

        if (jumperTrail != null)
        {
            jumperTrail.PlayParticles(landQuality);
        }

        if (gameController != null)
        {
            gameController.OnPlayerLanded();
        }

        audioController.StopSounds("flight");


    }

    /// <summary>
    /// Each frame it reads horizontal speed. Between 15 and 40 it scales the base rate by speed /
    /// 35, so 20 gives about 0.57 of the base and 40 about 1.14. Above 40 it leaves the rate alone.
    /// At 15 or below it stops the system, restores the base rate and exits.
    /// </summary>
    IEnumerator slowingDownLandingParticlesEmission()
    {
        var emissionModule = landingContinuousEmissionParticleSystem.emission;

        float emissionModifier = emissionModule.rateOverTimeMultiplier;

        while (true)
        {
            float velocity = getVelocity().x;
            if (velocity <= 40f && velocity > 15f)
            {
                emissionModule.rateOverTimeMultiplier = emissionModifier * (velocity / 35f);
            } else if (velocity <= 15f)
            {
                landingContinuousEmissionParticleSystem.Stop();
                emissionModule.rateOverTimeMultiplier = emissionModifier;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Plays "slowing_down" after 0.35 s. Outside training it adds crowd_success_1 to
    /// crowd_success_4 after another 0.65 s, because Random.Range with integers excludes its upper
    /// bound.
    /// </summary>
    protected IEnumerator PlaySoundOnPlayerLanded()
    {
        yield return new WaitForSeconds(0.35f);
        audioController.Play("slowing_down", null, true);

        bool isTraining = FindObjectOfType<TrainingController>() != null;

        if (isTraining)
        {
            yield break;
        }



        yield return new WaitForSeconds(0.65f);
        audioController.Play("crowd_success_" + Random.Range(1, 5));
    }

    /// <summary>
    /// Same timing as the success version, but ends on "crowd_fail".
    /// </summary>
    protected IEnumerator PlaySoundOnPlayerLandedFail() 
    {
        yield return new WaitForSeconds(0.35f);
        audioController.Play("slowing_down", null, true);

        bool isTraining = FindObjectOfType<TrainingController>() != null;

        if (isTraining)
        {
            yield break;
        }


        yield return new WaitForSeconds(0.65f);
        audioController.Play("crowd_fail", null, true);
    }

    /// <summary>
    /// Skips the 0.35 s step and the "slowing_down" sound, and only cheers the failure outside
    /// training.
    /// </summary>
    protected IEnumerator PlaySoundOnPlayerLandedFailOnAir()
    {
        bool isTraining = FindObjectOfType<TrainingController>() != null;

        if (isTraining)
        {
            yield break;
        }


        yield return new WaitForSeconds(0.65f);
        audioController.Play("crowd_fail", null, true);
    }

    /// <summary>
    /// Waits maxTimeToShowSummary seconds, then runs OnCrowdReach.
    /// </summary>
    private IEnumerator ShowSummaryWhenMaxTimePassed()
    {
        yield return new WaitForSeconds(maxTimeToShowSummary);
        OnCrowdReach();
    }

    /// <summary>
    /// Ignored until canLand is set. It casts along the body's own down axis up to maxLandDistance.
    /// A miss leaves distance at float.MaxValue, which CalculateLandingType treats as too far.
    /// Entering Landing hands touchdown over to OnLandingController in Update.
    /// </summary>
    public virtual void OnControllLanding()
    {
        if (!canLand)
        {
            return;
        }

        StopFlyQuality();

        RaycastHit2D hit2D = Physics2D.Raycast(transform.position, transform.TransformDirection(-Vector2.up), maxLandDistance, layerMask);
        skisRotationController.stopSkisRotation();

        jumperState = JumperState.Landing;

        jumperRotationController.enabled = true;

        float distance = float.MaxValue;
        if (hit2D.collider != null)
        {
            distance = Vector2.Distance(transform.position, hit2D.point);
        }
        CalculateLandingType(distance);
        PlayLandingAnimation();
    }

    /// <summary>
    /// Starts from a failed result, then picks a band by distance. With the default values, 3 falls
    /// between 2 and 4, giving Landfall with quality 0.8 and percent 0.3 + 0.2 × 0.5 = 0.4. A
    /// distance of 9 falls in the last band, giving Landfall with quality 0 and percent -0.4 - 0.6
    /// × 0.5 = -0.7. Below the minimum the percent is 1; beyond maxLandDistance it is -1.
    /// </summary>
    protected void CalculateLandingType(float distance)
    {
        canLandSafe = false;
        landType = LandType.FallDown;
        landQuality = 0f;
        onLandingQualityPercent = -1;

        if (distance > maxLandDistance || distance < minimalLandingDistance)
        {
            onLandingQualityPercent = distance > maxLandDistance ? -1.0f : 1.0f;
            return;
        }

        canLandSafe = true;
        if (distance < maxWeakLandfallDistance)
        {
            landType = LandType.LandfallWeak;
            landQuality = 0.7f;
            onLandingQualityPercent = 0.5f + 0.5f*GetQualityPercent(distance, minimalLandingDistance, maxWeakLandfallDistance);
        }
        else if (distance < maxLandfallDistance)
        {
            landType = LandType.Landfall;
            landQuality = 0.8f;
            onLandingQualityPercent = 0.3f + 0.2f * GetQualityPercent(distance, maxWeakLandfallDistance, maxLandfallDistance);
        }
        else if (distance < maxWeakTelemarDistance)
        {
            landType = LandType.TelemarkWeak;
            landQuality = 0.9f;
            onLandingQualityPercent = 0.1f + 0.2f * GetQualityPercent(distance, maxLandfallDistance, maxWeakTelemarDistance);
        }
        else if (distance < maxTelemarkDistance)
        {
            landType = LandType.Telemark;
            landQuality = 1.0f;
            onLandingQualityPercent = -0.1f + 0.2f * GetQualityPercent(distance, maxWeakTelemarDistance, maxTelemarkDistance);
        }
        else
        {
            landType = LandType.Landfall;
            landQuality = 0f;

            onLandingQualityPercent = -0.4f + -0.6f* GetQualityPercent(distance, maxTelemarkDistance, maxLandDistance);
        }
    }

    /// <summary>
    /// Fraction of the way from min to max, clamped to 0..1, so 3 within 2..4 gives 0.5.
    /// </summary>
    private float GetQualityPercent(float value, float min, float max)
    {
        return Mathf.Clamp((value - min) / (max - min), 0, 1);
    }

    /// <summary>
    /// FallDown reuses the landfall animation; an enum value not listed plays nothing.
    /// </summary>
    protected void PlayLandingAnimation()
    {
        if (SoundObject1 != null)
        {
            SoundObject1.GetComponent<AudioSource>().Stop();
        }

        switch (landType)
        {
            case LandType.Landfall:
                animationsController.PlayAnimation(animationsController.landfall, false);
                break;
            case LandType.LandfallWeak:
                animationsController.PlayAnimation(animationsController.landfallWeak, false);
                break;
            case LandType.Telemark:
                animationsController.PlayAnimation(animationsController.landfallTelemark, false);
                break;
            case LandType.TelemarkWeak:
                animationsController.PlayAnimation(animationsController.landfallTelemarkWeak, false);
                break;
            case LandType.FallDown:
                animationsController.PlayAnimation(animationsController.landfall, false);
                break;
        }
    }

    /// <summary>
    /// Each listed type currently maps to "landing"; the empty-string check means any other value
    /// plays no sound.
    /// </summary>
    protected void PlayLandingSound()
    {
        if (SoundObject1 != null)
        {
            SoundObject1.GetComponent<AudioSource>().Stop();
        }

        string audioToPlay = string.Empty;
        switch (landType)
        {
            case LandType.Landfall:
            case LandType.LandfallWeak:
            case LandType.Telemark:
            case LandType.TelemarkWeak:
            case LandType.FallDown:
                audioToPlay = "landing";
                break;
        }

        if (audioToPlay.Length > 0)
        {
            audioController.Play(audioToPlay, null, true);
        }
    }

    /// <summary>
    /// All three forces go through AddForce and are summed for the step, so their order does not
    /// change the result.
    /// </summary>
    protected void FixedUpdate()
    {
        if (CalculateForcesAllowed())
        {
            CalculateAirForce();
            CalculateCarryForce();
            CalculateSlowingForce();
        }
    }

    protected bool CalculateForcesAllowed()
    {
        return jumperState == JumperState.OnAir;
    }

    private void CalculateCarryForce()
    {
        Vector2 force = GetCarryForce();
        AddForceToBody(force);
    }

    /// <summary>
    /// Upward lift that grows with the square of vertical speed, so it pushes up whether the jumper
    /// rises or falls. At vy = -10, (36)² = 1296 and 0.5 × 0.2 × 1.226 × 0.72 × 1296 ≈ 114.4 before
    /// the tilt and skill multipliers.
    /// </summary>
    private Vector2 GetCarryForce()
    {
        float angle = formatedEulerAngle();
        
        float carryForceAngleModifier = CarryForceAngle(angle);
        float airModifier = getAirModifier(carryForceAngleModifier);

        float dragForce = 0.5f * CxValue * AirDensity * BodyArea * Mathf.Pow(rgBody.velocity.y * 3.6f, 2);
        Vector2 dragForceDirection = dragForce * new Vector2(0, 1.0f);
        Vector2 result = dragForceDirection * airModifier * carryForceScale * JumpForceModifier();
        return result;
    }

    /// <summary>
    /// Strength of 0.2 or less gives no lift at all. Above that, 0.6 gives 0.9 and 1 gives 1.
    /// </summary>
    private float JumpForceModifier()
    {
        return jumpStrength > 0.2f ? (0.75f + 0.25f * jumpStrength) : 0f;
    }

    /// <summary>
    /// Scales the tilt by 1.25, so getAirModifier peaks at about 8.8 degrees of tilt for lift.
    /// </summary>
    private static float CarryForceAngle(float eulerAngle)
    {
        return Mathf.Abs(1.25f * eulerAngle * Mathf.Deg2Rad);
    }

    protected void AddForceToBody(Vector2 force)
    {
        rgBody.AddForce(force);
    }

    /// <summary>
    /// Maps z in 0..360 to a distance from level between 0 and 180, regardless of direction, so
    /// both 10 and 350 give 10.
    /// </summary>
    protected float formatedEulerAngle()
    {
        return (transform.eulerAngles.z < 180) ? transform.eulerAngles.z : 360 - transform.eulerAngles.z;
    }

    /// <summary>
    /// Keeps a running average in which each sample halves the old value and adds half the new
    /// tilt. Tilts of 10 and 10 from zero give 5, then 7.5. It ends when the state reaches Landed
    /// or when StopFlyQuality cancels it.
    /// </summary>
    private IEnumerator CalculateFlyQuality()
    {
        jumpQuality = 0.0f;
        while (true)
        {
            yield return new WaitForSeconds(jumpQualityCheckRatio);
            if (jumperState == JumperState.Landed)
            {
                break;
            }

            jumpQuality += formatedEulerAngle();
            jumpQuality *= 0.5f;
        }
    }

    private void CalculateSlowingForce()
    {
        Vector2 force = GetSlowingForce();
        AddForceToBody(force);
    }

    /// <summary>
    /// Horizontal drag that always points in -x, whatever the sign of vx. Its multiplier 1.75 -
    /// getAirModifier is lowest, 0.75, near 7.3 degrees of tilt and rises to about 1.75 at steep
    /// tilt.
    /// </summary>
    private Vector2 GetSlowingForce()
    {
        float angle = formatedEulerAngle();
        float carryForceAngleModifier = Mathf.Abs(1.5f * angle * Mathf.Deg2Rad);

        float airModifier = 0.75f + (1f - getAirModifier(carryForceAngleModifier));

        float dragForce = 0.5f * CxValue * AirDensity * BodyArea * Mathf.Pow(rgBody.velocity.x * 3.6f, 2) * 0.35f;
        Vector2 dragForceDirection = new Vector2(-1.0f, 0) * dragForce * airSlowingForceScale;
        Vector2 result = dragForceDirection * airModifier;
        return result;
    }

    private void CalculateAirForce()
    {
        Vector2 force = GetAirForce();
        AddForceToBody(force);
    }

    /// <summary>
    /// Wind push along the wind direction, growing with the square of wind speed in km/h. It is
    /// weakened by tilt through getAirModifier with no extra scale, so it peaks near 11 degrees.
    /// </summary>
    private Vector2 GetAirForce()
    {
        float angle = formatedEulerAngle();

        float angleInRadians = Mathf.Abs(angle * Mathf.Deg2Rad);

        float airModifier = getAirModifier(angleInRadians);

        float dragForce = airForceScale * CxValue * AirDensity * BodyArea * Mathf.Pow(windController.windSpeed * 3.6f, 2);

        Vector2 dragForceDirection = dragForce * windController.windDirection.normalized;
        Vector2 result = dragForceDirection * airModifier;
        return result;
    }

    /// <summary>
    /// cos⁴ of the angle minus 0.1919 rad. It equals 1 when the angle is 0.1919, is about 0.93 at
    /// 0, and falls to about 0 once the angle reaches 0.1919 + π/2, where Min caps it. The fourth
    /// power keeps it non-negative.
    /// </summary>
    private float getAirModifier(float angle)
    {
        return Mathf.Pow(Mathf.Cos(Mathf.Min(angle - 0.1919f, 1.5707964f)), 4);
    }

    /// <summary>
    /// Takeoff, accepted only on the inroad. AddOnJumpForce runs while the state is still OnInroad,
    /// which it requires, and the state becomes OnAir only afterwards.
    /// </summary>
    public virtual void OnSkiController(float jumpTimeWsp)
    {
        if (jumperState != JumperState.OnInroad)
        {
            return;
        }

        jumperPhysicOverride.enabled = false;
        jumperRotationController.enabled = false;

        transform.localEulerAngles = new Vector3(0, 0, -11);

        skisRotationController.startSkisRotaion();

        // Velocity is read before the body turns dynamic and written back afterwards, so the
        // inroad speed carries into flight.
        var velocity = rgBody.velocity;
        rgBody.isKinematic = false;
        rgBody.velocity = velocity;

        AddOnJumpForce(jumpTimeWsp);

        animationsController.PlayAnimationWithIdle(animationsController.jump, animationsController.fly_idle);

        StartCoroutine(slowingParticlesEmission());

        jumperState = JumperState.OnAir;

        if (SoundObject1 != null)
        {
            SoundObject1.GetComponent<AudioSource>().Stop();
        }
        audioController.Play("flight", null, false, true);

        // Starts the delay before landing is allowed and keeps a handle on the quality sampler so
        // StopFlyQuality can cancel it.
        StartCoroutine(setLandPermission());
        flyQualityCoroutine = StartCoroutine(CalculateFlyQuality());

        if (gameController != null)
        {
            gameController.OnJumperJump();
        }

        if (jumperTrail != null)
        {
            jumperTrail.PlayParticles(jumpStrength);
        }
    }

    /// <summary>
    /// Safe to call more than once; the handle is cleared after stopping.
    /// </summary>
    private void StopFlyQuality()
    {
        if (flyQualityCoroutine != null)
        {
            StopCoroutine(flyQualityCoroutine);
            flyQualityCoroutine = null;
        }
    }

    /// <summary>
    /// Lowers the rate multiplier by 0.02 per frame, about 50 frames in all, using absolute values
    /// rather than fractions of the base. It then stops the system and restores the base multiplier
    /// for the next run.
    /// </summary>
    IEnumerator slowingParticlesEmission()
    {
        var emissionModule = jumperParticleSystem.emission;
        float baseRateModifier = emissionModule.rateOverTimeMultiplier;

        float rateModifier = 1f;
        while (rateModifier > 0)
        {
            rateModifier -= 0.02f;
            emissionModule.rateOverTimeMultiplier = rateModifier;
            yield return null;
        }

        jumperParticleSystem.Stop();
        emissionModule.rateOverTimeMultiplier = baseRateModifier;
    }

    /// <summary>
    /// Strength is the input value times the hill's ratio at the current position, clamped to 0..1.
    /// The direction (0.4, 1) is not normalised. If the fixed step equals jumpTime, g = 9.81,
    /// strength is 1 and the scale is 0.25, the speed change is about (0.98, 2.45).
    /// </summary>
    protected void AddOnJumpForce(float jumpTimeWsp)
    {
        if (jumperState != JumperState.OnInroad)
        {
            return;
        }

        if (forceAdded)
        {
            return;
        }

        jumpStrength = jumpTimeWsp * slopController.getJumpRatioFromPosition(transform.position);
        jumpStrength = Mathf.Clamp(jumpStrength, 0, 1);
        
        
        Vector2 upRightVector2 = new Vector2(0.4f, 1f);
        Vector2 jumpForce = upRightVector2 * (rgBody.mass * -Physics2D.gravity.y / jumpTime) * jumpStrength * onJumpMaxForceScale;

        forceAdded = true;
        AddForceToBody(jumpForce);

        StartCoroutine(LimitVelocityAfterJump());
    }

    /// <summary>
    /// Waits one physics step so the takeoff force has been integrated, then cuts vertical speed
    /// down to maxYVelocityAfterJump.
    /// </summary>
    protected IEnumerator LimitVelocityAfterJump()
    {
        yield return new WaitForFixedUpdate();
        if (rgBody.velocity.y > maxYVelocityAfterJump)
        {
            var actualVelocity = rgBody.velocity;
            actualVelocity.y = maxYVelocityAfterJump;
            rgBody.velocity = actualVelocity;
        }
    }

    /// <summary>
    /// Starts the descent, accepted only on the beam. The filter starts at 144, matching the cutoff
    /// SetSoundLowPassFilterValue gives at full remaining distance. The horizontal speed is set
    /// last, while the body is still kinematic.
    /// </summary>
    public virtual void OnStartSkiController()
    {
        if (jumperState != JumperState.OnStartBeam)
        {
            return;
        }

        audioController.Play("start_jump", null, true);

        jumperState = JumperState.OnInroad;
        jumperRotationController.enabled = true;

        animationsController.PlayAnimationWithIdle(animationsController.downHillAnimation, "default");

        cameraController.SetIncreaseCameraAnimation();

        SoundObject1 = audioController.Play("taking_speed", null, true, true);
        audioController.SetClipLowPassFilter("taking_speed", 144.0f);

        onBenchDistance = Vector3.Distance(transform.position, skiHillEnd.transform.position);

        jumperParticleSystem.Play();

        if (gameController != null)
        {
            gameController.OnJumperLeaveBench();
        }

        rgBody.velocity = new Vector2(onLeaveBenchInitialVelocity, 0);
    }

    /// <summary>
    /// No state check is made here. An input of 20 at the default 0.25 adds 5 degrees.
    /// </summary>
    public virtual void OnControllCharacterInAir(float mouseDistance)
    {
        AddEulerAngle(new Vector3(0, 0, mouseDistance * pixelToAngle));
    }

    /// <summary>
    /// Wind pointing more than 90 degrees from the angle returned by getAngleFromVector2 turns the
    /// body the opposite way. maxAngleChange 0.25 with wind speed 4 gives 1 degree per second.
    /// </summary>
    private void changeAngleOnWindDirection()
    {
        var angleFromVector = windController.getAngleFromVector2(windController.windDirection);
        float sign = Mathf.Abs(angleFromVector) > 90 ? -1.0f : 1.0f;
        float value = maxAngleChange * windController.windSpeed * Time.deltaTime;

        Vector3 rotationForce = new Vector3(0, 0, 1) * (value * sign);
        transform.eulerAngles = transform.eulerAngles + rotationForce;
    }


    /// <summary>
    /// When a ragdoll exists, the skis are spawned and the vertical speed is flipped and damped
    /// while the horizontal speed is raised. For example, (10, -5) becomes (11, 4) on the ragdoll
    /// root. The component is then disabled, so Update and FixedUpdate stop until ResetJumperState
    /// re-enables it. Subscribers to OnPlayerLanded are notified here as well.
    /// </summary>
    private void OnControllLost() 
    {

        SkeletonRagdoll2D ragdoll = GetComponent<SkeletonRagdoll2D>();
        if (ragdoll != null)
        {
            SpawnSkis();
            var vel = rgBody.velocity;
            vel.y = vel.y * -0.8f;
            vel.x = vel.x * 1.1f;
            rgBody.velocity = Vector2.zero;
            ragdoll.Apply();
            ragdoll.RootRigidbody.velocity = vel;
        }
        StopFlyQuality();
        rgBody.isKinematic = true;
        jumperState = JumperState.OnControllLost;
        landType = LandType.FallDown;
        this.enabled = false;

        ChangeCameraTargetOnControllLost();
        jumperPhysicOverride.enabled = false;
        if (OnPlayerLanded != null)
        {
            OnPlayerLanded();
        }

        jumperTrail.PauseParticles();

        audioController.StopSounds("flight");
    }

    /// <summary>
    /// If no child matches the bone name, the camera keeps its current target.
    /// </summary>
    protected void ChangeCameraTargetOnControllLost()
    {
        Transform target = transform.Find(boneToFollowOnRagdoll);
        if (target == null)
        {
            return;
        }

        cameraController.target = target.gameObject;
    }

    bool isControllLost()
    {
        return formatedEulerAngle() > maxAngleToLostControll;
    }

    private void AddEulerAngle(Vector3 angleToAdd) 
    {
        transform.eulerAngles = transform.eulerAngles + angleToAdd;
    }

    /// <summary>
    /// Editor gizmos: a green ray five units down, plus force and velocity rays once the body
    /// exists.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        DrawDownRay();

        DrawForces();

        DrawCarryForce();
    }

    private void DrawForces()
    {
        if (rgBody == null)
        {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, rgBody.velocity.x * Vector2.right);

        Gizmos.color = Color.blue;
        // Gravity's y is normally negative, so this ray points down with length mass × g.
        Gizmos.DrawRay(transform.position, rgBody.mass * Physics2D.gravity.y * Vector2.up);

        Gizmos.color = Color.black;
        Gizmos.DrawRay(transform.position, rgBody.velocity);
    }

    private void DrawDownRay()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(transform.position, Vector3.down * 5.0f);
    }

    private void DrawCarryForce()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawRay(transform.position, currentCarryForce.x * Vector2.right);
        Gizmos.DrawRay(transform.position, currentCarryForce.y * Vector2.up);
    }

    #endregion

    #region app helpers

    /// <summary>
    /// Returns early before Start has assigned jumperPhysicOverride. StopAllCoroutines runs before
    /// restoringPosition starts, so the reset coroutine is not cancelled with the sound, particle
    /// and quality coroutines.
    /// </summary>
    public void ResetJumperState()
    {
        if (jumperPhysicOverride == null)
        {
            return;
        }

        jumpQuality = 0;
        jumpDistance = 0;
        forceAdded = false;
        this.enabled = true;
        rgBody.isKinematic = true;
        rgBody.gravityScale = 1.0f;
        canLandSafe = true;
        canLand = false;
        rgBody.velocity = new Vector2(0.0f, 0.0f);
        onInroadSpeed = 0f;
        StopAllCoroutines();
        StartCoroutine(restoringPosition());
        jumperPhysicOverride.enabled = true;
        jumperRotationController.enabled = true;
        jumperState = JumperState.OnStartBeam;
        ResetSkis();

        landingParticleSystem.Stop();
    }

    /// <summary>
    /// If a ragdoll is active, it pins the root and moves the skeleton back to the jumper. It
    /// blends the ragdoll out over 0.01 s and removes it before restoring the start pose and the
    /// camera target.
    /// </summary>
    private IEnumerator restoringPosition()
    {
        SkeletonRagdoll2D ragdollController = GetComponent<SkeletonRagdoll2D>();
        if (ragdollController.IsActive)
        {
            ragdollController.RootRigidbody.isKinematic = true;
            ragdollController.SetSkeletonPosition(transform.position);
            yield return ragdollController.SmoothMix(0f, 0.01f);
            ragdollController.Remove();
        }
        SetStartPose();
        cameraController.target = gameObject;
    }

    public bool ControllLost()
    {
        return jumperState == JumperState.OnControllLost;
    }

    public Vector2 getVelocity()
    {
        return rgBody.velocity;
    }

    public Vector2 getPosition()
    {
        return transform.position;
    }

    public Vector2 getLandPosition()
    {
        return landPosition;
    }

    public bool IsFlying()
    {
        return jumperState == JumperState.OnAir;
    }

    /// <summary>
    /// True in every state other than OnStartBeam, including after a crash.
    /// </summary>
    public bool SkiStarted()
    {
        return jumperState != JumperState.OnStartBeam;
    }

    /// <summary>
    /// Called from outside for ground contacts; ignored on the beam, after a crash and after
    /// landing. A "Stok" contact in any other state except Landing, including on the inroad,
    /// crashes the run. A "Najazd" contact crashes only in flight or landing and only once canLand
    /// is set, so contact right after takeoff is ignored.
    /// </summary>
    public void OnGroundColliderEnter(Collider2D collider)
    {
        if (!OnGroundColliderEnterEnabled())
        {
            return;
        }

        if (collider.gameObject.layer == slopeLayer && jumperState != JumperState.Landing)
        {
            CalculateLandingDistance();
            // OnControllLost changes the state, so the second check below cannot fire again for
            // this same contact.
            OnControllLost();
            onLandingQualityPercent = 1f;
            gameController.OnPlayerLanded();
            if (SoundObject1 != null)
            {
                SoundObject1.GetComponent<AudioSource>().Stop();
            }
            audioController.Play("fail", null, true);
            StartCoroutine(PlaySoundOnPlayerLandedFail());

            Instantiate(Resources.Load<GameObject>("UI/UI_BadLandingPanel"));
        }

        if (jumperState == JumperState.OnAir || jumperState == JumperState.Landing)
        {
            if (collider.gameObject.layer == skiLayer && canLand)
            {
                OnControllLost();
                if (SoundObject1 != null)
                {
                    SoundObject1.GetComponent<AudioSource>().Stop();
                }
                audioController.Play("fail", null, true);
            }
        }
    }

    protected bool OnGroundColliderEnterEnabled()
    {
        return !(jumperState == JumperState.OnStartBeam || jumperState == JumperState.OnControllLost ||
                jumperState == JumperState.Landed);
    }

    #endregion

    #region app external functions

    /// <summary>
    /// Returns the takeoff strength, not the averaged jumpQuality.
    /// </summary>
    public float getJumpQuality()
    {
        return jumpStrength;
    }

    public void DisableJumper()
    {
        inputController.enabled = false;
        this.enabled = false;
    }

    public void EnableJumper()
    {
        inputController.enabled = true;
        inputController.SetWaitingForTouchesRelease();
        this.enabled = true;
    }

    /// <summary>
    /// Sets the standing pose, releases the physics override and notifies OnPlayerLanded
    /// subscribers.
    /// </summary>
    public void OnCrowdReach()
    {
        animationsController.PlayAnimation("stand_idle", true);
        jumperPhysicOverride.enabled = false;

        if (OnPlayerLanded != null)
        {
            OnPlayerLanded();
        }

        jumperTrail.PauseParticles();
    }

    /// <summary>
    /// Does nothing when no UserPreferences object exists in the scene.
    /// </summary>
    public void SetJumperStatisticsFromUserPreferences()
    {
        UserPreferences preferences = FindObjectOfType<UserPreferences>();
        if (preferences != null)
        {
            JumperData tempJumperData = preferences.playerData.jumperData;
            SetJumperStatisticsFromJumperData(tempJumperData);
        }
    }

    /// <summary>
    /// Each value is initial + min(cap, levels) × ratio. The caps are 20 for pairs of levels and 10
    /// for single levels. For example, initial 0.5, ratio 0.1, landing 8 plus boots 15 = 23 is
    /// capped to 20, giving 2.5. The landing thresholds must stay in increasing order for
    /// CalculateLandingType's bands to work.
    /// </summary>
    public void SetJumperStatisticsFromJumperData(JumperData jumperData)
    {
        JumperStatistic angleChange = JumperStatistics.GetStatistic("WindAngleChange");
        maxAngleChange = angleChange.initial + Mathf.Min(20, (jumperData.styleLevel + jumperData.skiSuitLevel)) * angleChange.ratio;

        JumperStatistic flightCarry = JumperStatistics.GetStatistic("CarryForce");
        carryForceScale = flightCarry.initial + Mathf.Min(10, (jumperData.flightLevel + 0)) * flightCarry.ratio;

        JumperStatistic maxJumpPower = JumperStatistics.GetStatistic("MaxJumpForce");
        onJumpMaxForceScale = maxJumpPower.initial + Mathf.Min(10, (jumperData.jumpLevel + 0)) * maxJumpPower.ratio;

        JumperStatistic airForce = JumperStatistics.GetStatistic("AirForce");
        airForceScale = airForce.initial + Mathf.Min(10, (jumperData.helmetLevel + 0)) * airForce.ratio;

        JumperStatistic airSlowingForce = JumperStatistics.GetStatistic("AirSlowingForce");
        airSlowingForceScale = airSlowingForce.initial + Mathf.Min(10, (jumperData.helmetLevel + 0)) * airSlowingForce.ratio;

        JumperStatistic onAirPhysicOverride = JumperStatistics.GetStatistic("PhysicsScale");
        // Written straight into the sibling JumperPhysicOverride, not into a field of this class.
        GetComponent<JumperPhysicOverride>().physicsScale = onAirPhysicOverride.initial + Mathf.Min(10, (jumperData.skiesLevel + 0)) * onAirPhysicOverride.ratio;

        JumperStatistic hardLandDistance = JumperStatistics.GetStatistic("MaxLandDistance");
        maxLandDistance = hardLandDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * hardLandDistance.ratio;

        JumperStatistic softLandDistance = JumperStatistics.GetStatistic("MaxTelemarkDistance");
        maxTelemarkDistance = softLandDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * softLandDistance.ratio;

        JumperStatistic weakTelemarkDistance = JumperStatistics.GetStatistic("MaxWeakTelemarkDistance");
        maxWeakTelemarDistance = weakTelemarkDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * weakTelemarkDistance.ratio;

        JumperStatistic maxLandFallDistance = JumperStatistics.GetStatistic("MaxLandfallDistance");
        maxLandfallDistance = maxLandFallDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * maxLandFallDistance.ratio;

        JumperStatistic maxWeakLandFallDistance = JumperStatistics.GetStatistic("MaxWeakLandfallDistance");
        maxWeakLandfallDistance = maxWeakLandFallDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * maxWeakLandFallDistance.ratio;

        JumperStatistic minLandDistance = JumperStatistics.GetStatistic("MinimalLandingDistance");
        minimalLandingDistance = minLandDistance.initial + Mathf.Min(20f, (jumperData.landingLevel + jumperData.bootsLevel)) * minLandDistance.ratio;

        JumperStatistic onLeaveVelocity = JumperStatistics.GetStatistic("OnLeaveBenchVelocity");
        onLeaveBenchInitialVelocity = onLeaveVelocity.initial + Mathf.Min(10, (jumperData.glovesLevel + 0)) * onLeaveVelocity.ratio;

        JumperStatistic cameraFov = JumperStatistics.GetStatistic("CameraFOV");
        // The goggles level sets the camera's flight field of view.
        cameraController.OnFlyCameraFOV = cameraFov.initial + Mathf.Min(10, jumperData.goggleLevel) * cameraFov.ratio;
    }


    /// <summary>
    /// Inspector context-menu entry; it needs a UserPreferences object in the scene.
    /// </summary>
    [ContextMenu("Reload Statistics")]
    void ReloadStatistics()
    {
        SetJumperStatisticsFromJumperData(FindObjectOfType<UserPreferences>().playerData.jumperData);
    }

    #endregion

    #region jumper elements

    /// <summary>
    /// Skipped when there is no skis controller.
    /// </summary>
    void SpawnSkis()
    {
        if (jumperSkisController != null)
        {
            jumperSkisController.SpawnSkis();
        }
    }

    void ResetSkis()
    {
        if (jumperSkisController != null)
        {
            jumperSkisController.ResetSkis();
        }
    }

    #endregion

    #region android save image from texture

    /// <summary>
    /// Android only. It converts the texture to a Bitmap, inserts it through
    /// MediaStore.Images.Media.insertImage using the activity's ContentResolver, and returns the
    /// Java call's string result unchanged.
    /// </summary>
    public static string SaveImageToGallery(Texture2D texture2D, string title, string description)
    {
        using (var mediaClass = new AndroidJavaClass(MediaStoreImagesMediaClass))
        {
            using (var contentResolver = Activity.Call<AndroidJavaObject>("getContentResolver"))
            {
                AndroidJavaObject image = Texture2DToAndroidBitmap(texture2D);

                string url = mediaClass.CallStatic<string>("insertImage", contentResolver, image, title, description);
                return url;
            }
        }
    }

    /// <summary>
    /// The texture must be readable for EncodeToPNG. The whole PNG byte array is decoded by
    /// BitmapFactory.decodeByteArray.
    /// </summary>
    public static AndroidJavaObject Texture2DToAndroidBitmap(Texture2D texture2D)
    {
        byte[] encoded = texture2D.EncodeToPNG();
        using (var bitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory"))
        {
            AndroidJavaObject bitmap = bitmapFactory.CallStatic<AndroidJavaObject>("decodeByteArray", encoded, 0, encoded.Length);

            return bitmap;
        }
    }

    /// <summary>
    /// Fetches UnityPlayer.currentActivity on first use and reuses the cached object afterwards.
    /// </summary>
    public static AndroidJavaObject Activity
    {
        get
        {
            if (_activity == null)
            {
                var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _activity;
        }
    }

    #endregion

    #region crowd master

    /// <summary>
    /// Invoked by OnControllLost as well as OnCrowdReach, so it fires on crashes too.
    /// </summary>
    public System.Action OnPlayerLanded;
    #endregion
}
