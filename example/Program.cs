// The example: registers the two scenes, loads "MainMenu", then reads one command a line and runs a
// frame after each. See README for the commands.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string backend = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[++i]);
            else if (args[i] == "--backend") backend = args[++i];
            else if (args[i] == "--pref")
            {
                string[] pair = args[++i].Split('=', 2);
                PlayerPrefs.SetString(pair[0], pair[1]);
            }
            else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
        }
        Scenes.Register(backend);
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Host.Frame();

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "": case "#": continue;
                case "click": Screen.Click(rest); break;
                case "type":
                    string[] field = rest.Split(' ', 2);
                    Screen.Type(field[0], field.Length > 1 ? field[1] : "");
                    break;
                case "key": Host.Press(Input.Key(rest)); break;
                case "hold": Host.Hold(Input.Key(rest)); break;
                case "release": Host.Release(Input.Key(rest)); break;
                case "wait": Host.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": Console.Write(Screen.Show(rest)); break;
                case "quit": Host.Quit(); return 0;
                default: Console.WriteLine("unknown command " + words[0]); continue;
            }
            Host.Frame();
        }
        Host.Quit();
        return 0;
    }
}
