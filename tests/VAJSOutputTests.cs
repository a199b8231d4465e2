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

    [Fact]
    public void PressButtonPressesRegularButtonsAndPadsPovNames()
    {
        string printed = Run("Initialize iDevice=1 buttons=a axis=x",
            "PressButton s=a n=3 device=1", "PressButton s=POVU n=5 device=1", "PressButton s= n=3 device=1",
            "MiscAction a=quit device=1");
        Assert.Contains("button 3 = True\nvJoy device 1: button 3 = False", printed);
        Assert.Contains("discrete POV 1 = 5000\nvJoy device 1: discrete POV 1 = 5005", printed);
        Assert.Contains("error(-3, ", printed);
    }

    [Fact]
    public void PressPovReportsABadPositionAsError7()
    {
        string printed = Run("Initialize iDevice=1 buttons=a axis=x", "PressPOV n=abc device=1", "MiscAction a=quit device=1");
        Assert.Contains("error(-7, ", printed);
    }
}
