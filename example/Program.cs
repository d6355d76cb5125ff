// The start: `dotnet run --project example -- [--root DIR] [SCRIPT | -]` loads the plug-in as BepInEx does and plays the script.
using System;
using System.IO;
using System.Linq;

namespace Example;

public static class Program {
    public static int Main(string[] args) {
        var list = args.ToList();
        int root = list.IndexOf("--root");
        string bepInEx = root >= 0 ? list[root + 1] : Path.Combine(Environment.CurrentDirectory, "BepInEx");
        if (root >= 0) list.RemoveRange(root, 2);
        string script = list.FirstOrDefault() ?? "-";
        var lines = script == "-" ? Console.In.ReadToEnd().Split('\n') : File.ReadAllLines(script);
        Host.Start(bepInEx);
        return Script.Run(lines) == 0 ? 0 : 1;
    }
}
