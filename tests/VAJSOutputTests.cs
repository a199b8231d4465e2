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

    // Runs the lines between an Initialize of device 1, with a and x configured, and its quit.
    private static string RunOnDevice1(params string[] lines)
    {
        // The closing quit relinquishes device 1, so the next test can acquire it again.
        return Run(["Initialize iDevice=1 buttons=a axis=x", .. lines, "MiscAction a=quit device=1"]);
    }

    [Fact]
    public void InitializeAcquiresTheDeviceAndCreatesTheOutput()
    {
        string printed = RunOnDevice1();
        Assert.Contains("vJoy device 1: acquired", printed);
        Assert.Contains("create(System.Action)", printed);
        Assert.DoesNotContain("warning(", printed);
    }

    [Fact]
    public void InitializeReportsAHeldOrMissingDevice()
    {
        string held;
        // Another program holds device 2.
        using (var other = new vJoyInterfaceWrap.vJoy())
        {
            other.AcquireVJD(2);
            // This runs inside the using block so that device 2 is still held by another instance;
            // Dispose relinquishes it afterwards.
            held = Run("Initialize iDevice=2 buttons=b axis=y");
        }
        string missing = Run("Initialize iDevice=17 buttons=a axis=x");
        Assert.Contains("error(-2)", held);
        Assert.Contains("warning(Unable to send inputs to games unless you configure A button.)", held);
        Assert.Contains("warning(Unable to send inputs to games unless you configure X axis.)", held);
        Assert.DoesNotContain("create(", held);
        Assert.Contains("error(Configured vJoy device (#17) doesn't exist or is in use.)", missing);
    }

    [Fact]
    public void OutputCallbackLogs()
    {
        // "Output" invokes the callback stored by create during the preceding Initialize; without
        // that Initialize it would be null.
        string printed = RunOnDevice1("Output");
        Assert.Contains("log(Hello, world!, 100)", printed);
    }

    [Fact]
    public void PressButtonPressesRegularButtonsAndPadsPovNames()
    {
        string printed = RunOnDevice1("PressButton s=a n=3 device=1", "PressButton s=POVU n=5 device=1",
            "PressButton s=POVU n=4 device=1", "PressButton s= n=3 device=1");
        Assert.Contains("button 3 = True\nvJoy device 1: button 3 = False", printed);
        Assert.Contains("discrete POV 1 = 5000\nvJoy device 1: discrete POV 1 = -1", printed);
        Assert.Contains("discrete POV 1 = 4\nvJoy device 1: discrete POV 1 = -1", printed);
        Assert.Contains("error(-3, ", printed);
    }

    [Fact]
    public void PressPovSetsThePositionThenCentresOrReportsError7()
    {
        string printed = RunOnDevice1("PressPOV n=2 device=1", "PressPOV n=abc device=1");
        Assert.Contains("discrete POV 1 = 2\nvJoy device 1: discrete POV 1 = -1", printed);
        Assert.Contains("error(-7, ", printed);
    }

    [Fact]
    public void SetAxisScalesThePercentageOntoTheAxisRange()
    {
        string printed = RunOnDevice1("SetAxis v=50 n=48 scale=1 device=1", "SetAxis v=-50 n=49 scale=1 device=1",
            "SetAxis v=150 n=51 scale=1 device=1", "SetAxis v=50 n=50 scale=0 device=1", "SetAxis v=50 n=3 scale=1 device=0");
        // The expected values are three quarters (24576) and one quarter (8192) of MAX_AXIS 0x8000
        // (32768) for v=50 and v=-50.
        Assert.Contains("vJoy device 1: axis 48 = 24576", printed);
        Assert.Contains("vJoy device 1: axis 49 = 8192", printed);
        Assert.DoesNotContain("axis 51", printed);
        Assert.Contains("error(-123, ", printed);
        Assert.Contains("BEWARE", printed);
        Assert.DoesNotContain("vJoy device 0", printed);
    }

    [Fact]
    public void MiscActionQuitFreesTheDeviceForANewInitialize()
    {
        Run("Initialize iDevice=1 buttons=a axis=x");
        // Device 1 is still held from the previous Run, so this action prints nothing at all.
        Assert.Equal("", Run("MiscAction a=other device=1"));
        string quit = Run("MiscAction a=quit device=1");
        Assert.Contains("vJoy device 1: relinquished", quit);
        Assert.Contains("destroy()", quit);
        Assert.Contains("vJoy device 1: acquired", RunOnDevice1());
    }

    [Fact]
    public void ResetVjdResetsTheDeviceWithoutAnAcquire()
    {
        Assert.Equal("vJoy device 1: reset\n", Run("ResetVJD iDevice=1"));
    }
}
