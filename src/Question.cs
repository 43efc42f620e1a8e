/// <summary>
/// Question and answer at a column and row, saved as Q-column-row.json.
/// </summary>
[System.Serializable]
public class Question
{
    public int collum;
    public int row;
    public string question;
    public string answer;
}
