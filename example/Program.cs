using System;

namespace Example
{
    /// <summary>
    /// The engine's part: loads the Start scene, then reads commands from standard input and prints
    /// the screen after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Shell.Launch();
            Console.WriteLine(Shell.Help);
            Console.WriteLine(Shell.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine($"> {line.Trim()}");
                var answer = Shell.Execute(line);
                if (answer != null) Console.WriteLine(answer);
                Console.WriteLine(Shell.Screen());
            }
        }
    }
}
