using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: registers the scenes, loads the splash and runs the game on commands typed
/// one a line, printing the screen after each.
/// </summary>
public static class Player
{
    public static void Main()
    {
        Scenes.Register();
        Host.Start("splash");
        Print();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string error = Command(line);
            if (error != null) Console.WriteLine(error);
            else Print();
        }
    }

    static void Print() => Console.WriteLine("-- " + Host.scene + " --\n" + Host.ScreenText());

    /// <summary>Runs one command; returns null, or the line that says what is wrong with it.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = Screen.width / 2, y = Screen.height / 2;
        if (words.Length == 1 && int.TryParse(words[0], out int frames))
            for (int i = 0; i < frames; i++) Host.Frame();
        else if (words.Length == 1 && words[0] == "tap")
        {
            Press(true, false, x, y);
            Press(false, true, x, y);
        }
        else if (words.Length == 3 && words[0] == "swipe" && float.TryParse(words[1], out float dx) && float.TryParse(words[2], out float dy))
        {
            Press(true, false, x, y);
            Press(false, false, x + dx, y + dy);
            Press(false, true, x + dx, y + dy);
        }
        else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key))
        {
            Host.Key(key);
            Host.Frame();
        }
        else if (words.Length == 2 && words[0] == "click")
        {
            Button button = GameObject.Find(words[1])?.GetComponent<Button>();
            if (button == null) return "no active button " + words[1];
            Press(true, false, x, y);
            Host.Click(button);
            Press(false, true, x, y);
        }
        else return "unknown command: " + line;
        return null;
    }

    static void Press(bool down, bool up, float x, float y)
    {
        Host.Mouse(down, up, x, y);
        Host.Frame();
    }
}
