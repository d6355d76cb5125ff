using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Stylemeter.Core;
using Stylemeter.Game;
using Xunit;

namespace Stylemeter.Tests;

/// <summary>
/// The plug-in patches the process once, so every job test shares one game, started as the example
/// starts it, with the plug-in's console output and the engine's awards recorded.
/// </summary>
public sealed class GameFixture
{
    private readonly StringWriter console = new();
    private readonly List<string> awards = new();

    public string Root { get; } = Path.Combine(Path.GetTempPath(), "stylemeter-tests-" + Guid.NewGuid().ToString("N"));
    public string StartOutput { get; }

    public GameFixture()
    {
        Console.SetOut(TextWriter.Synchronized(console));
        Host.Start(Path.Combine(Root, "BepInEx"));
        StartOutput = console.ToString();
        EngineHost.Engine.Awarded += a => awards.Add(a.Name);
    }

    internal static StyleEngine Engine => EngineHost.Engine;

    public string ConfigText => File.ReadAllText(Host.Plugin.Config.ConfigFilePath);

    /// <summary>
    /// A fresh fight: back to the title, past every kill-streak window, and into a scene, the hero
    /// whole and on the ground.
    /// </summary>
    public void Fresh() => Play("scene Menu_Title", "wait 9", "scene Arena", "set data health 5",
        "set hero cState.onGround true", "set hero cState.dead false");

    /// <summary>Plays script lines; returns what the plug-in printed and the awards paid meanwhile.</summary>
    public (string Output, List<string> Awards) Play(params string[] lines)
    {
        int printed = console.ToString().Length, paid = awards.Count;
        Assert.Equal(0, Script.Run(lines));
        return (console.ToString()[printed..], awards.Skip(paid).ToList());
    }
}

[CollectionDefinition("game")]
public sealed class GameCollection : ICollectionFixture<GameFixture>
{
}
