// Start of Game.exe: registers the scene builders, builds the entry scene and reads typed commands from standard input.
using System;
using System.Globalization;

public static class Scenes
{
    /// <summary>
    /// Set on the first RegisterAll call, so later calls return at once and no builder is
    /// registered twice.
    /// </summary>
    static bool registered;

    public static void RegisterAll()
    {
        if (registered)
            return;
        // The flag is set before the Register calls, so if one of them throws, a later RegisterAll
        // does not try again.
        registered = true;
        MenuScenes.Register();
        GameplayScenes.Register();
        ShopScenes.Register();
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        var data = "data";
        // The loop stops one short of the end so args[i + 1] always exists; a trailing --data with
        // no value is ignored, and with several the last one wins.
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--data")
                data = args[i + 1];
        Host.Start(data);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // At most three parts, so the third keeps its inner spaces: "type name hello world"
            // gives type, name and "hello world".
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            string Arg(int i) => words.Length > i ? words[i] : null;
            // Num throws IndexOutOfRangeException for a missing word and FormatException for a
            // non-number; both are caught below and reported, and the loop goes on.
            float Num(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return 0;
                    case "wait":
                        Host.Wait(Num(1));
                        break;
                    case "look":
                        Console.Write(Host.Look(Arg(1)));
                        break;
                    case "tap":
                        // The count defaults to 1; since the third part is the rest of the line,
                        // "tap ok 2 3" fails to parse and is reported as a bad command.
                        if (!Host.Tap(Arg(1), words.Length > 2 ? int.Parse(words[2]) : 1))
                            Console.WriteLine($"no active interactable button {Arg(1)}");
                        break;
                    case "drag":
                        // Drag splits the line again without the three-part limit so DX and DY are
                        // separate words; any words after them are ignored.
                        var d = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Host.Drag(float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture));
                        break;
                    case "key":
                        Host.Key(Arg(1));
                        break;
                    case "type":
                        if (!Host.Type(Arg(1), Arg(2) ?? ""))
                            Console.WriteLine($"no active input field {Arg(1)}");
                        break;
                    case "toggle":
                        if (!Host.Toggle(Arg(1)))
                            Console.WriteLine($"no active toggle {Arg(1)}");
                        break;
                    default:
                        Console.WriteLine("commands: wait S, look [NAME], tap [NAME [N]], drag DX DY, key NAME, type NAME TEXT, toggle NAME, quit");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine($"bad command: {line} ({e.Message})");
            }
        }
        // End of input ends the program with the same exit code as quit.
        return 0;
    }
}
