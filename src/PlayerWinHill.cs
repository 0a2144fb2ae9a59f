/// <summary>
/// Holds a name and an integer place, with no behaviour of its own.
/// </summary>
public class PlayerWinHill {

    public string name;
    public int place;
}
