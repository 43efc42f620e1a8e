/// <summary>
/// Board header; BoardSaver stores it as Board.json in a folder named after name.
/// </summary>
[System.Serializable]
public class Board
{
    public string name;
    public bool finished;
    public string[] categorieNames;
    public int rows;
    public int duels;
}
