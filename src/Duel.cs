/// <summary>
/// Duel entry; BoardSaver stores it as D-index.json in the board folder.
/// </summary>
[System.Serializable]
public class Duel
{
    public int index;
    public string text;
}
