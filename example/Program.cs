// The short host that plays Unity's part: it launches the game on the stand-in engine in stubs/, then
// turns commands read from standard input, one a line, into keys, mouse, clicks, pointing, frames and
// a text view of the screen.
using System;
using System.Globalization;
using UnityEngine;

// Launches the game's assembly, runs one frame, then reads standard input a line at a time until
// it ends. The first word picks a command and the rest of the line is its one argument. Key,
// mouse, click and hover commands are followed by one frame at the loop's end so the game can
// react, while wait, screen and unknown commands skip that frame.
Engine.Launch(typeof(DefenseMap.GameBootstrap).Assembly);
Engine.Frame();
for (string line; (line = Console.ReadLine()) != null;)
{
    // Splitting into at most two parts keeps a many-word argument whole, so "click New game" gives
    // the argument "New game".
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string argument = words.Length > 1 ? words[1] : null;
    switch (words[0])
    {
        // The key is down for one frame, where GetKeyDown sees it, and is up again before the
        // loop's closing frame.
        case "press": if (Key(argument, out var pressed)) { Engine.KeyDown(pressed); Engine.Frame(); Engine.KeyUp(pressed); } break;
        case "hold": if (Key(argument, out var held)) Engine.KeyDown(held); break;
        case "release": if (Key(argument, out var released)) Engine.KeyUp(released); break;
        case "mouse":
            string[] xy = (argument ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) Engine.SetMouse(x, y);
            else Console.WriteLine("usage: mouse X Y");
            break;
        case "click": if (argument == null || !Engine.Click(argument)) Console.WriteLine("no button shows: " + argument); break;
        // A bare hover only leaves what was pointed at and prints nothing.
        case "hover": if (!Engine.Point(argument) && argument != null) Console.WriteLine("nothing to point at shows: " + argument); break;
        case "wait":
            if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Engine.Run(seconds);
            else Console.WriteLine("usage: wait SECONDS");
            // Run has already stepped its frames, so the closing frame is skipped.
            continue;
        case "screen":
            Console.WriteLine("---- screen ----");
            foreach (string text in Engine.ScreenTexts()) Console.WriteLine(text);
            Console.WriteLine("----------------");
            continue;
        default: Console.WriteLine("commands: press|hold|release KEY, mouse X Y, click TEXT, hover [TEXT], wait SECONDS, screen"); continue;
    }
    Engine.Frame();
}

static bool Key(string name, out KeyCode key)
{
    if (Enum.TryParse(name, true, out key) && key != KeyCode.None) return true;
    // The [1..] slice leaves None out of the listed names.
    Console.WriteLine("unknown key: " + name + " (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))[1..]) + ")");
    return false;
}
