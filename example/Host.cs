// Does the part of the voice-command host (VAJS), which is not to be had here: reads one call a
// line from standard input ("Initialize iDevice=1 buttons=a,b axis=x,y"), hands the plug-in one
// dynamic object with the line's values, and prints each call that the plug-in makes on it.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Plugin = VAJSOutput.VAJSOutput;

public class Host : DynamicObject
{
    // The output callback that the plug-in hands to create; the line "Output" calls it.
    private static Action output;

    private readonly Dictionary<string, object> members = new Dictionary<string, object>();

    public static void Main() => Run(Console.In);

    public static void Run(TextReader input)
    {
        for (string line; (line = input.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var host = new Host();
            var custom = new Host();
            custom.members["buttons"] = new List<string>();
            custom.members["axis"] = new List<string>();
            host.members["custom"] = custom;
            foreach (string[] pair in words.Skip(1).Select(word => word.Split('=', 2)))
            {
                if (pair[0] == "buttons" || pair[0] == "axis") custom.members[pair[0]] = pair[1].Split(',').ToList();
                else host.members[pair[0]] = int.TryParse(pair[1], out int number) ? number : pair[1];
            }
            switch (words[0])
            {
                case "Output": output(); break;
                case "ResetVJD": Plugin.ResetVJD((int)host.members["iDevice"]); break;
                case "InitializeTest": Console.WriteLine(Plugin.InitializeTest()); break;
                default: typeof(Plugin).GetMethod(words[0]).Invoke(null, new object[] { host }); break;
            }
        }
    }

    public override bool TryGetMember(GetMemberBinder binder, out object result) => members.TryGetValue(binder.Name, out result);

    public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
    {
        Console.WriteLine(binder.Name + "(" + string.Join(", ", args.Select(arg => arg is Exception ex ? ex.Message : arg)) + ")");
        if (binder.Name == "create") output = (Action)args[0];
        result = null;
        return true;
    }
}
