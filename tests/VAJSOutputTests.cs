using System;
using System.IO;
using Xunit;

// The plug-in's _joystick, the stand-in's devices and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class VAJSOutputTests
{
    // Runs the example's host on the given lines and returns what it printed.
    private static string Run(params string[] lines)
    {
        var printed = new StringWriter();
        Console.SetOut(printed);
        Host.Run(new StringReader(string.Join("\n", lines)));
        return printed.ToString();
    }

    [Fact]
    public void InitializeAcquiresTheDeviceAndCreatesTheOutput()
    {
        string printed = Run("Initialize iDevice=1 buttons=a axis=x", "MiscAction a=quit device=1");
        Assert.Contains("vJoy device 1: acquired", printed);
        Assert.Contains("create(System.Action)", printed);
        Assert.DoesNotContain("warning(", printed);
    }
}
