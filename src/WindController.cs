/*
 * Simulates a drifting wind and shows it on the UI. A coroutine started in Start runs every
 * ActualizeTime seconds: it turns windDirection by a random angle, nudges windSpeed, and stores
 * the matching pointer angle. Update then eases the cursor toward that angle and rewrites the
 * speed text every frame. SetRandomDirection picks the starting direction, and the public setters
 * can override the direction or speed or freeze the random changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WindController : MonoBehaviour
{
    public Image windCursor;
    public Text windSpeedText;
    public Vector2 windDirection;
    protected float pointerAngle;
    [Range(0.5f, 2f)]
    public float windSpeed;

    public float maxWindChangeAngle = 45;
    public float maxAngleSpeed = 36;

    private string windFormat = "0.00";
    private string windOffset = " m/s";
    private LanguageController lang;

    [SerializeField] protected float ActualizeTime = 0.25f;
    private bool changeDirection = true;
    private bool changeSpeed = true;

    public float windChangesSpeed = 0.5f;

    void Start()
    {
        SetRandomDirection();
        windSpeed = UnityEngine.Random.Range(0.8f, 2f);
        lang = FindObjectOfType<LanguageController>();
        // Only the unit suffix is localized, and only for Russian.
        if (lang != null && lang.userLanguageString == "Russian")
            windOffset = " м/с";
        StartCoroutine(changeWindSpeedAndDirectionCorutine());
    }

    private void UpdateWindDirectionDataOnUI()
    {
        // Using deltaTime as the lerp factor moves the cursor a small share of the remaining gap
        // each frame, about 1.7% at 60 fps, taking the shorter way around 360 degrees.
        windCursor.transform.eulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(windCursor.transform.eulerAngles.z, pointerAngle, Time.deltaTime));
        windSpeedText.text = windSpeed.ToString(windFormat) + windOffset;
    }

    // Update is called once per frame
    protected void Update()
    {
        UpdateWindDirectionDataOnUI();
    }

    IEnumerator changeWindSpeedAndDirectionCorutine()
    {
        while (true)
        {
            ChangeWindSpeedAndDirection();
            pointerAngle = getAngleFromVector2(windDirection);
            yield return new WaitForSeconds(ActualizeTime);
        }
    }

    protected void ChangeWindSpeedAndDirection()
    {
        if (changeDirection) windDirection = GetNewWinDirection();
        if (changeSpeed) changeWindSpeed();
    }

    protected Vector2 GetNewWinDirection()
    {
        // Gives a turn between -maxAngleSpeed and +maxAngleSpeed degrees per tick, which is ±36
        // with the defaults.
        float newAngleOnWind = maxAngleSpeed * UnityEngine.Random.Range(-1f, 1f);
        float cosOfNewWind = Mathf.Cos(newAngleOnWind * Mathf.Deg2Rad);
        float sinOfNewWind = Mathf.Sin(newAngleOnWind * Mathf.Deg2Rad);
        // Applies the 2D rotation matrix, turning the vector counterclockwise by that angle
        // without changing its length.
        Vector2 tempWindVector = new Vector2(windDirection.x * cosOfNewWind - windDirection.y * sinOfNewWind,
                                             windDirection.x * sinOfNewWind + windDirection.y * cosOfNewWind);
        return tempWindVector;
    }

    protected void changeWindSpeed()
    {
        // Applies a random step of up to ±windChangesSpeed and clamps the result to 0.6–2, so 1.9
        // + 0.3 gives 2.
        windSpeed = Mathf.Clamp(windSpeed + UnityEngine.Random.Range(-windChangesSpeed, windChangesSpeed), 0.6f, 2f);
    }

    public float getAngleFromVector2(Vector2 direction)
    {
        // Vector2.Angle is unsigned (0–180) from straight up. Its sign comes from x, so (1,0)
        // gives 90 and (-1,0) gives -90.
        return Vector2.Angle(Vector2.up, direction) * Mathf.Sign(direction.x);
    }

    public void SetRandomDirection()
    {
        UserPreferences userPreferences = FindObjectOfType<UserPreferences>();
        if (userPreferences == null)
        {
            float tempRandomVectorX = UnityEngine.Random.Range(-1f, 1f);
            float tempRandomVectorY = UnityEngine.Random.Range(-1f, 1f);
            windDirection = new Vector2(tempRandomVectorX, tempRandomVectorY);
        }
        else
        {
            JumperStatistic luckyWind = JumperStatistics.GetStatistic("LuckyWind");
            // The integer Random.Range(0, 101) returns 0–100, so the left side acts as a percent
            // chance. For example, with initial 10, ratio 2 and level 20, the level is capped at
            // 15, giving 40.
            bool favorableWind = (luckyWind.initial + Mathf.Min(15, userPreferences.playerData.jumperData.luckyWindLevel) * luckyWind.ratio) > UnityEngine.Random.Range(0, 101);
            if (favorableWind)
            {
                // This branch always has x ≥ 0 and y ≥ 0.4.
                windDirection = new Vector2(UnityEngine.Random.Range(0, 0.9f), UnityEngine.Random.Range(0.4f, 1f));
            }

            else {
                float tempRandomVectorX = UnityEngine.Random.Range(-1f, 1f);
                float tempRandomVectorY;
                // With x negative, y spans -1 to 0.8. With x non-negative, y is forced between -1
                // and -0.5.
                if (tempRandomVectorX < 0f)
                {
                    tempRandomVectorY = UnityEngine.Random.Range(-1f, 0.8f);
                }
                else
                {
                    tempRandomVectorY = UnityEngine.Random.Range(-1f, -0.5f);
                }

                windDirection = new Vector2(tempRandomVectorX, tempRandomVectorY);
            }
        }
    }

    public void PreventChangingValues()
    {
        changeSpeed = false;
        changeDirection = false;
    }

    public void SetWindDirection(float angle)
    {
        Vector2 windDirection = CalculateNewWindDirection(angle);
        this.windDirection = windDirection;
        UpdateWindDirectionDataOnUI();
    }

    protected Vector2 CalculateNewWindDirection(float angle)
    {
        // Rotates the up vector clockwise by angle. For example, 90 becomes 270, which gives
        // (1,0), and getAngleFromVector2 maps that back to 90.
        float revertAngle = 360f - angle;
        float cosOfReverttedAngle = Mathf.Cos(revertAngle * Mathf.Deg2Rad);
        float sinOfReverttedAngle = Mathf.Sin(revertAngle * Mathf.Deg2Rad);
        Vector2 tempWindVector = new Vector2(0 * cosOfReverttedAngle - 1 * sinOfReverttedAngle,
                                             0 * sinOfReverttedAngle + 1 * cosOfReverttedAngle);
        return tempWindVector;
    }

    public void SetWindSpeed(float speed)
    {
        // Only speed drift stops here; direction keeps changing unless PreventChangingValues is
        // called.
        changeSpeed = false;
        this.windSpeed = speed;
        UpdateWindDirectionDataOnUI();
    }
}
