// The start: dotnet run --project example -- [testPowerString] [platform]
// Standard input holds a command a line: "<seconds> [key ...]", "hit <object> <object> <speed>"
// or "send <object> <method> [text]".
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

Scene scene = new Scene(args.Length > 0 ? args[0] : "1.0");
if (args.Length > 1)
    Application.platform = Enum.Parse<RuntimePlatform>(args[1]);

string line;
while (!scene.quit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (words[0] == "hit")
        scene.Hit(words[1], words[2], float.Parse(words[3], CultureInfo.InvariantCulture));
    else if (words[0] == "send")
        GameObject.Find(words[1]).SendMessage(words[2], words.Length > 3 ? words[3] : null);
    else
        scene.Run(float.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
}
