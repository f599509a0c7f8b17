// The host's part: starts the game at MainMenu and runs its frames on the commands read from
// standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each input line goes to Run until input ends or Application.Quit sets Engine.quit; quit is
    /// checked before reading, so no line is read after it.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
    }

    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // LoadScene only records the scene name; this first frame is what builds MainMenu, since
        // Engine.Step loads a pending scene at its end.
        Engine.Step();
    }

    public static void Run(string line)
    {
        // At most three parts, so everything after the second word stays one argument, spaces
        // included: "call A.B x y" gives "call", "A.B", "x y".
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "click":
                // The press lasts just the frame stepped next, since Step clears Input.down at its
                // end.
                Input.Press(KeyCode.Mouse0);
                Engine.Step();
                break;
            case "esc":
                Input.Press(KeyCode.Escape);
                Engine.Step();
                break;
            case "wait":
                // Seconds become whole 0.02 s frames, rounded against float error: "wait 0.1" runs
                // 5 frames, "wait 3.5" runs 175; zero or less runs none, and quit stops the loop.
                for (int i = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime); i > 0 && !Engine.quit; i--) Engine.Step();
                break;
            case "load":
                SceneManager.LoadScene(words[1]);
                Engine.Step();
                break;
            case "call":
                Call(words);
                Engine.Step();
                break;
            case "set":
            case "get":
                Access(words);
                break;
            case "show":
                foreach (var slider in Engine.All().OfType<Slider>()) Console.WriteLine(slider.name + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
                break;
            case null:
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    // call TYPE.METHOD [ARG]: a button's OnClick on the live TYPE.
    private static void Call(string[] words)
    {
        string[] name = words[1].Split('.');
        var target = Live(name[0]);
        var method = target?.GetType().GetMethod(name[1]);
        if (method == null)
        {
            Console.WriteLine("no " + words[1]);
            return;
        }
        // Each parameter is converted from the same third word, e.g. "500" for ReloadNeedExp;
        // methods without parameters ignore it, and with parameters but no third word it throws
        // IndexOutOfRangeException.
        var args = method.GetParameters().Select(p => Convert.ChangeType(words[2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(target, args);
    }

    // set TYPE.FIELD VALUE and get TYPE.FIELD: a field or property of the live TYPE.
    private static void Access(string[] words)
    {
        string[] name = words[1].Split('.');
        var target = Live(name[0]);
        var field = target?.GetType().GetField(name[1], Scenes.Members);
        var property = target?.GetType().GetProperty(name[1], Scenes.Members);
        if (field == null && property == null)
        {
            Console.WriteLine("no " + words[1]);
            return;
        }
        if (words[0] == "get")
        {
            Console.WriteLine(words[1] + " = " + Convert.ToString(field != null ? field.GetValue(target) : property.GetValue(target), CultureInfo.InvariantCulture));
            return;
        }
        var value = Convert.ChangeType(words[2], field?.FieldType ?? property.PropertyType, CultureInfo.InvariantCulture);
        if (field != null) field.SetValue(target, value);
        else property.SetValue(target, value);
    }

    /// <summary>
    /// First component in world order whose runtime type's simple name matches; prefab templates
    /// are outside the world, and no match gives null, reported by Call and Access as "no ...".
    /// </summary>
    private static Component Live(string type) => Engine.All().FirstOrDefault(c => c.GetType().Name == type);
}
