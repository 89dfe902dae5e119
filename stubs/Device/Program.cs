// The start: the phone's stand-in console. Sets the phone up from its options, then reads commands from standard input
// and prints what the phone shows (see Console.Help).
using System;
using System.Linq;

namespace Phone
{
    public static class Program
    {
        const string Usage = "usage: Device [--data DIR] [--sdk LEVEL] [--deny PERMISSION[,...]] [--install PACKAGE[,...]] [--log] [COMMAND;...]";

        public static int Main(string[] args)
        {
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(arg + " needs a value");
                try
                {
                    switch (arg)
                    {
                        case "--data": Console.Setup.DataFolder = Next(); break;
                        case "--sdk": Console.Setup.SdkLevel = int.Parse(Next()); break;
                        case "--deny": Console.Setup.Denied.AddRange(Split(Next())); break;
                        case "--install": Console.Setup.Installed.AddRange(Split(Next())); break;
                        case "--log": Console.Setup.Log = true; break;
                        case "-h":
                        case "--help":
                            System.Console.WriteLine(Usage);
                            System.Console.WriteLine(Console.Help);
                            return 0;
                        default:
                            if (arg.StartsWith("--"))
                                throw new ArgumentException("unknown option " + arg);
                            script = script == null ? arg : script + ";" + arg;
                            break;
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    System.Console.Error.WriteLine(e.Message);
                    System.Console.Error.WriteLine(Usage);
                    return 2;
                }
            }

            Console.Setup.Apply();
            Console.Setup.Logger = line => System.Console.WriteLine("  . " + line);
            System.Console.WriteLine("Device: " + Console.Describe());

            bool failed = false;
            void Run(string line)
            {
                string output = Console.Execute(line, out bool ok);
                failed |= !ok;
                if (output.Length > 0)
                    System.Console.WriteLine(output.TrimEnd('\n'));
                System.Console.Out.Flush();
            }

            if (script != null)
            {
                foreach (var line in script.Split(';').Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    System.Console.WriteLine("> " + line);
                    Run(line);
                }
                return failed ? 1 : 0;
            }

            bool echo = System.Console.IsInputRedirected;
            while (true)
            {
                if (!echo)
                    System.Console.Write("> ");
                string line = System.Console.ReadLine();
                if (line == null)
                    break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit" || line == "exit")
                    break;
                if (echo)
                    System.Console.WriteLine("> " + line);
                Run(line);
            }
            return 0;
        }

        static string[] Split(string list) => list.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
    }
}
