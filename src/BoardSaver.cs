/*
 * Stores each board item as JSON under the folder field: Board.json, Q-column-row.json and
 * D-index.json. Item loads and saves made before LoadBoard or SaveBoard pass a null folder to
 * Path.Combine, which throws.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// One board per folder, a JSON file per item. LoadBoard and SaveBoard choose the folder that the others use.
/// </summary>
public static class BoardSaver
{
    private static string folder;

    public static Board LoadBoard(string path)
    {
        // Set even when Board.json is missing, so later item loads still read from this folder.
        folder = path;
        return File.Exists(Path.Combine(path, "Board.json")) ? Load<Board>("Board") : null;
    }

    public static Question LoadQuestion(string key) => Load<Question>(key);

    public static Duel LoadDuel(int index) => Load<Duel>("D-" + index);

    public static void SaveBoard(Board board)
    {
        // Creating a folder that already exists succeeds, so a board saved under the same name
        // overwrites its files.
        folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Boards", board.name)).FullName;
        Save("Board", board);
    }

    public static void SaveQuestion(Question question) => Save("Q-" + question.collum + "-" + question.row, question);

    public static void SaveDuel(Duel duel) => Save("D-" + duel.index, duel);

    private static T Load<T>(string key) => JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(folder, key + ".json")));

    private static void Save(string key, object item) => File.WriteAllText(Path.Combine(folder, key + ".json"), JsonUtility.ToJson(item));
}
