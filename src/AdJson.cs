/// <summary>
/// Serializable data for one ad: image path, name, show type, link, extra values and button
/// strings.
/// </summary>
[System.Serializable]
public class AdJson
{
    public string AdImagePath;
    public string AdName;
    public AdShowType ShowType;
    public string AddictionalText;
    public string AdditionalIntValue;
    public string AdUrl;
    public string ButtonPressed;
    public string ButtonReleased;
}
