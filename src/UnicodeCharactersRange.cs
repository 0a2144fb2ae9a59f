using UnityEngine;


/// <summary>
/// Przedziały znaków Unicode potrzebne do poprawnego wczytywania fontów
/// </summary>
class UnicodeCharactersRange
{
    /// <summary>
    /// Both ends are stored as given, with no check on their order.
    /// </summary>
    public int startRange;
    public int endRange;

    public UnicodeCharactersRange(int startOfRange, int endOfRange)
    {
        startRange = startOfRange;
        endRange = endOfRange;
    }
}
